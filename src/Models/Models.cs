/*
 * Plain data holders for the payloads that the response types return: companies, pickups and their
 * volumes, shipping services, users and vehicles. They have only auto-properties and no behaviour,
 * so each value is whatever the filling code assigns, and the non-nullable dates default to
 * DateTime.MinValue when left unset.
 */
using Classes;
using System;

namespace Integration.WebService.Models
{
    public class Empresa
    {
        public string empresa { get; set; }
        public string nome { get; set; }

    }

    /// <summary>
    /// Full pickup record listed by RecolhasDadosReturn. Volumes holds RecolhaVolume lines
    /// alongside the pickup-level NCaixas, dimensions and Peso. The second requested window and the
    /// final dates are nullable and can stay empty, while Data, DataRecolhaPedida and
    /// DataUltimaAlteracao always carry a value.
    /// </summary>
    public class Recolha
    {
        public string recolha { get; set; }
        public string ClienteNome { get; set; }
        public DateTime Data { get; set; }
        public DateTime DataRecolhaPedida { get; set; }
        public string Referencia { get; set; }
        public string Observacoes { get; set; }
        public Morada MoradaRecolha { get; set; }
        public Morada MoradaEntrega { get; set; }
        public string Servico { get; set; }
        public string Empresa { get; set; }
        public string TipoPacote { get; set; }
        public string DescricaoVolumes { get; set; }
        public short NCaixas { get; set; }
        public decimal Comprimento { get; set; }
        public decimal Largura { get; set; }
        public decimal Altura { get; set; }
        public decimal Peso { get; set; }
        public decimal M3 { get; set; }
        public string Estafeta { get; set; }
        public DateTime? DataRecolhaPedidaFinal { get; set; }
        public DateTime? DataRecolhaPedidaInicial2 { get; set; }
        public DateTime? DataRecolhaPedidaFinal2 { get; set; }
        public string Filial { get; set; }
        public bool EstafetaLeitura { get; set; }
        public DateTime DataUltimaAlteracao { get; set; }
        public System.Collections.Generic.List<RecolhaVolume> Volumes { get; set; }
    }

    /// <summary>
    /// Subset of Recolha with only its recolha identifier and DataUltimaAlteracao.
    /// </summary>
    public class RecolhaSimples
    {
        public string recolha { get; set; }
        public DateTime DataUltimaAlteracao { get; set; }
    }

    /// <summary>
    /// Each line points back to its pickup through the Recolha string, not through an object
    /// reference.
    /// </summary>
    public class RecolhaVolume
    {
        public string Recolha { get; set; }
        public string Descricao { get; set; }
        public string TipoPacoteDescricao { get; set; }
        public short Volumes { get; set; }
        public decimal Peso { get; set; }
        public decimal Comprimento { get; set; }
        public decimal Largura { get; set; }
        public decimal Altura { get; set; }
    }

    public class Servico
    {
        public string servico { get; set; }
        public string nome { get; set; }
    }

    /// <summary>
    /// Profile returned in LoginReturn.User. DataLogin is non-nullable, so it is always present in
    /// the reply.
    /// </summary>
    public class Utilizador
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
        public DateTime DataLogin { get; set; }
        public bool FilialExterna { get; set; }
    }

    /// <summary>
    /// Vehicle entry listed by ListaViaturasReturn. KMs is a whole-number odometer count.
    /// </summary>
    public class Viatura
    {
        public string Matricula { get; set; }
        public string Descricao { get; set; }
        public int KMs { get; set; }
    }
}
