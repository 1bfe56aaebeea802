/*
 * Plain data holders with public members and no behaviour, except clsCartas_Porte, whose
 * constructor starts with an empty package list. Users, services, postcodes and entities are
 * filled from database rows by the BLL mappers; the other types carry addresses, waybills,
 * packages, statuses, requests and label formats between layers. Nested lists link the objects,
 * such as a waybill's packages and a user's active services.
 */
using System;
using System.Collections.Generic;

namespace Classes
{
    /// <summary>
    /// Address block; RecolhasHelper.ParaMorada copies each of its ten fields one to one into the
    /// web model Morada.
    /// </summary>
    public class clsMorada
    {
        public string Nome { get; set; }
        public string Contacto { get; set; }
        public string Telefone { get; set; }
        public string Morada1 { get; set; }
        public string Morada2 { get; set; }
        public string Pais { get; set; }
        public string CodigoPostal { get; set; }
        public string Cidade { get; set; }
        public string Estado { get; set; }
        public string Email { get; set; }
    }

    /// <summary>
    /// Code and name pair; ListaSimplesCargo puts the username in Codigo.
    /// </summary>
    public class clsSimples
    {
        public string Codigo { get; set; }
        public string Nome { get; set; }
    }

    /// <summary>
    /// Built by bllUtilizadores.Ler from one users row; Password holds the stored value that
    /// LoginExterno compares against a hash.
    /// </summary>
    public class clsUtilizadores
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Nome { get; set; }
        public string Cargo { get; set; }
        public string Email { get; set; }
        public string Contacto { get; set; }
        public string Telefone { get; set; }
        public string Morada { get; set; }
        public string Codigo_Postal { get; set; }
        public string Localidade { get; set; }
        public string Pais { get; set; }
        /// <summary>
        /// Set to DateTime.MinValue when the row has no login date yet.
        /// </summary>
        public DateTime DataLogin { get; set; }
        public bool FilialExterna { get; set; }
        public string Filial { get; set; }
        /// <summary>
        /// Null when the entidade column is NULL.
        /// </summary>
        public Guid? Entidade { get; set; }
        /// <summary>
        /// Ler leaves this null; FichaCompleta fills it with the user's active services.
        /// </summary>
        public List<clsServicos> Servicos { get; set; }
        /// <summary>
        /// Both flags must be true, among other tests, for ServicosPaisCodigoPostal to offer
        /// FEMAINT services.
        /// </summary>
        public bool ConverterInterno { get; set; }
        public bool RecolhaBrarotra { get; set; }
    }

    public class Entidade
    {
        public string Codigo { get; set; }
    }

    /// <summary>
    /// Servico is the key the queries match case-insensitively; Conversao is read as a non-null
    /// decimal.
    /// </summary>
    public class clsServicos
    {
        public string Servico { get; set; }
        public string Nome { get; set; }
        public string Empresa_Servico { get; set; }
        public decimal Conversao { get; set; }
        public string ServicoInterno { get; set; }
    }

    public class clsServico_Pacotes
    {
        public string Pacotes { get; set; }
    }

    public class clsVolumetriaServico
    {
        public decimal Valor { get; set; }
    }

    /// <summary>
    /// One row of codigos_postais_internos; the list it belongs to is only a query filter and is
    /// not kept here.
    /// </summary>
    public class CodigoPostalInterno
    {
        public string CodigoPostal { get; set; }
        public bool Exclusao { get; set; }
        public string Filial { get; set; }
    }

    /// <summary>
    /// Has a single value, PDF.
    /// </summary>
    public enum TipoEtiqueta { PDF }

    public class Label
    {
        public TipoEtiqueta Formato;
    }

    public class clsCartas_Porte
    {
        /// <summary>
        /// Starts Pacotes as an empty list so packages can be added without a null check; assigning
        /// null later still leaves it null.
        /// </summary>
        public clsCartas_Porte()
        {
            Pacotes = new List<clsCP_Pacotes>();
        }

        public string ID { get; set; }
        /// <summary>
        /// Serie together with Carta_Porte identifies a waybill; the BLL updates look it up by
        /// series plus number.
        /// </summary>
        public string Serie { get; set; }
        public int Carta_Porte { get; set; }
        public string NomeRemetente { get; set; }
        public string De { get; set; }
        public string TelefoneRemetente { get; set; }
        public string Morada1Remetente { get; set; }
        public string Morada2Remetente { get; set; }
        public string PaisRemetente { get; set; }
        public string CodigoPostalRemetente { get; set; }
        public string CidadeRemetente { get; set; }
        public string USA_EstadoRemetente { get; set; }
        public string EmailRemetente { get; set; }
        public string NomeDestinatario { get; set; }
        public string Para { get; set; }
        public string TelefoneDestinatario { get; set; }
        public string Morada1Destinatario { get; set; }
        public string Morada2Destinatario { get; set; }
        public string PaisDestinatario { get; set; }
        public string CodigoPostalDestinatario { get; set; }
        public string CidadeDestinatario { get; set; }
        public string USA_EstadoDestinatario { get; set; }
        public string EmailDestinatario { get; set; }
        public string Servico { get; set; }
        public string ServicoFaturacao { get; set; }
        public string FilialDestino { get; set; }
        public string Utilizador { get; set; }
        public string Cliente { get; set; }
        public bool Contra_Reembolso { get; set; }
        public decimal Valor { get; set; }
        public bool Pedido_Documento { get; set; }
        public string Pedido_Documento_Observacoes { get; set; }
        public string ReferenciaCliente { get; set; }
        public string Tipo_Pacote { get; set; }
        public List<clsCP_Pacotes> Pacotes { get; set; }
    }

    public class clsCP_Pacotes
    {
        public decimal Altura { get; set; }
        public decimal Comprimento { get; set; }
        public decimal Largura { get; set; }
        public string Descricao { get; set; }
        /// <summary>
        /// UpdateValorPesoCPPacotes stores an even share of the waybill weight as each package's
        /// weight.
        /// </summary>
        public decimal Peso { get; set; }
    }

    public class clsCP_Estados
    {
        public string Serie { get; set; }
        public int Carta_Porte { get; set; }
        public string Estado { get; set; }
        public string Observacoes { get; set; }
        public DateTime Data { get; set; }
        public string Prova_Entrega { get; set; }
    }

    public class ItemURL
    {
        public string CartaPorte { get; set; }
        public string URL { get; set; }
        public DateTime Data { get; set; }
    }

    /// <summary>
    /// A request carries one set of totals (box count, total weight, dimensions) rather than a
    /// package list.
    /// </summary>
    public class PedidoCartaPorte
    {
        public string Cliente { get; set; }
        public string CartaPorte { get; set; }
        public string Referencia { get; set; }
        public string Servico { get; set; }
        public clsMorada MoradaRemetente { get; set; }
        public clsMorada MoradaDestinatario { get; set; }
        public decimal COD { get; set; }
        public bool DAC { get; set; }
        public string Observacoes { get; set; }
        public string TipoPacote { get; set; }
        public string DescricaoVolumes { get; set; }
        /// <summary>
        /// A short, so the box count cannot exceed 32767.
        /// </summary>
        public short NCaixas { get; set; }
        public decimal PesoTotal { get; set; }
        public decimal Comprimento { get; set; }
        public decimal Largura { get; set; }
        public decimal Altura { get; set; }
    }

    /// <summary>
    /// Routing code for a country and postcode, with a date.
    /// </summary>
    public class TransportaRouting
    {
        public string Pais { get; set; }
        public string CodigoPostal { get; set; }
        public string RouteCode { get; set; }
        public DateTime Data { get; set; }
    }

    public class EnvialiaAgencia
    {
        public string Agencia { get; set; }
        public string Nome { get; set; }
        public string Rota { get; set; }
        public DateTime Data { get; set; }
    }

    public class EnvialiaCodigoPostalAgencia
    {
        public string CodigoPostal { get; set; }
        public string Agencia { get; set; }
        public DateTime Data { get; set; }
    }

    public class clsEtiqueta
    {
        public TipoEtiqueta Format { get; set; }
        public string File { get; set; }
    }
}
