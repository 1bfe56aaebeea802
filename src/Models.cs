/*
 * Defines the request and response shapes that the web service methods exchange. Every type named
 * with Return, except LabelReturn, derives from Return, so each carries a State and a Message next
 * to its own payload. The shown service methods set State to NOK and put the exception text in
 * Message whenever a step throws. Request types bundle the data to act on with a User whose
 * credentials are validated before work begins, as MarcarRecolha and the tracking update methods
 * do. The types hold no logic, so all behaviour lives in the services that fill and read them.
 */
using Classes;
using E1.Classes;
using System;
using System.Collections.Generic;
using System.Web.Http;
using System.Web.Http.Results;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Net.Http.Extensions.Compression.Core.Compressors;

namespace Integration.WebService
{
    /// <summary>
    /// Input to Recolhas.MarcarRecolha, which rejects the request when either field is null and
    /// records Utilizador.Username as the client of the stored pickup.
    /// </summary>
    public class PedidoRecolhaRequest
    {
        /// <summary>
        /// Recolha a ser adicionada
        /// </summary>
        public PedidoRecolha Recolha;
        /// <summary>
        /// Utilizador que adiciona a recolha
        /// </summary>
        public User Utilizador;
    }

    public class FechoDiaReturn : Return
    {
        public LabelReturn Report;
    }

    public class PicagensReturn : Return
    {
        public List<Classes.ErroPicagem> Erros;
    }

    public class ServicosExpedicaoReturn : Return
    {
        public List<Models.Servico> Servicos { get; set; }
    }

    public class PedidosExpedicaoReturn : Return
    {
        
    }

    /// <summary>
    /// Reply to a shipment creation: Etiqueta holds a single label for the pickup, and Etiquetas
    /// holds one LabelReturn per volume.
    /// </summary>
    public class PedidoExpedicaoReturn: Return
    {
        /// <summary>
        /// ID da recolha gerado
        /// </summary>
        public Guid ID;

        /// <summary>
        /// Número da recolha gerado
        /// </summary>
        public string Numero;

        /// <summary>
        /// Etiqueta da recolha em PDF e base64
        /// </summary>
        public LabelReturn Etiqueta;

        /// <summary>
        /// Etiquetas dos volumes da recolha em PDF e base64
        /// </summary>
        public List<LabelReturn> Etiquetas;
    }

    public class PedidoRecolhaReturn : Return
    {
        /// <summary>
        /// Número da recolha gerada
        /// </summary>
        public string PedidoRecolhaNumero;
    }

    public class PicagensRequest
    {
        /// <summary>
        /// Picagens a ser registadas
        /// </summary>
        public IEnumerable<Classes.Picagem> Picagens { get; set; }
    }

    public class PicagensCartasPorteReturn : Return
    {
        public List<CartaPorte> cartasporte;
    }

    public class RecolhasDadosReturn : Return
    {
        /// <summary>
        /// Dados das recolhas
        /// </summary>
        public List<Models.Recolha> recolhas;
    }

    public class RegistarCaixaReturn : Return
    {
        public Classes.Logistica.clsCaixa Caixa { get; set; }
    }

    /// <summary>
    /// Base of every response. Callers should test State before reading any payload, because
    /// payload lists can be left null even when the call succeeded.
    /// </summary>
    public class Return
    {
        public States State { get; set; }
        public string Message { get; set; }
    }

    public class SessoesPicagemRequest
    {
        /// <summary>
        /// Código da empresa
        /// </summary>
        public string Empresa;
        /// <summary>
        /// Utilizador que pretende obter as sessões de picagem
        /// </summary>
        public User Utilizador;
    }

    public class AgenciasReturn : Return
    {
        /// <summary>
        /// Dados das agências
        /// </summary>
        public List<Agencia> Agencias { get; set; }
    }

    public class RotasReturn : Return
    {
        /// <summary>
        /// Dados das rotas
        /// </summary>
        public List<Rota> Rotas { get; set; }
    }

    /// <summary>
    /// Estados stays null when the lookup finds nothing, because the tracking methods return before
    /// they create the list.
    /// </summary>
    public class TrackingReturn : Return
    {
        public List<TrackingState> Estados { get; set; }
    }

    /// <summary>
    /// One tracking event. Observacoes is filled only for a few specific states, and POD only for
    /// delivered events that have a proof URL. POD then holds either base64 image bytes or a fixed
    /// error text if the download threw.
    /// </summary>
    public class TrackingState
    {
        public string Estado { get; set; }
        public DateTime Data { get; set; }
        public string Observacoes { get; set; }
        public string POD { get; set; }
    }

    /// <summary>
    /// Credentials passed to gestUsers.Validate. DataHoraPDA is nullable, so a caller may omit it.
    /// </summary>
    public class User
    {
        public string Username;
        public string Password;
        public DateTime? DataHoraPDA;
    }

    public class LoginReturn : Return
    {
        public Models.Utilizador User;
    }

    /// <summary>
    /// Does not derive from Return despite its name. It holds one label as a format tag plus base64
    /// text and is nested inside other replies such as FechoDiaReturn and PedidoExpedicaoReturn.
    /// </summary>
    public class LabelReturn
    {
        public TipoEtiqueta Formato;
        public string base64Label;
    }

    public class EmpresasReturn : Return
    {
        public List<Models.Empresa> empresas;
    }

    /// <summary>
    /// Estados, like PODs and DACs in the next two types, is left null rather than empty when there
    /// are no updates, even though State is Ok.
    /// </summary>
    public class CartasPorteEstadosReturn : Return
    {
        public List<CartaPorteEstado> Estados;
    }

    public class CartasPortePODsReturn : Return
    {
        public List<CartaPortePOD> PODs;
    }

    public class CartasPorteDACsReturn : Return
    {
        public List<CartaPorteDAC> DACs;
    }

    public class CodigosPostaisAgenciasReturn : Return
    {
        public List<CodigoPostalAgencia> CodigosPostaisAgencias;
    }

    /// <summary>
    /// Bundles the shipment to create, the requested label format and the user that must be
    /// validated.
    /// </summary>
    public class PedidoExpedicaoRequest
    {
        public PedidoExpedicao Expedicao;
        public Label Etiqueta;
        public User Utilizador;
    }

    /// <summary>
    /// ID is nullable, so a request can carry only Numero.
    /// </summary>
    public class EtiquetaExpedicaoRequest
    {
        public Guid? ID;
        public string Numero;
        public Label Etiqueta;
        public User Utilizador;
    }

    /// <summary>
    /// The shipment-level fields and each entry of Pacote share the same description, box count,
    /// weight and dimension fields, so a shipment can be described as a whole, per package, or
    /// both.
    /// </summary>
    public class PedidoExpedicao
    {
        public string CartaPorte;
        public string Referencia;
        public string Servico;
        public Morada MoradaRemetente;
        public Morada MoradaDestinatario;
        public decimal COD;
        public bool DAC;
        public string Observacoes;
        public string TipoPacote;
        public string DescricaoVolumes;
        public short NCaixas;
        public decimal PesoTotal;
        public decimal Comprimento;
        public decimal Largura;
        public decimal Altura;
        public List<Pacote> Pacote;
    }

    /// <summary>
    /// Registado is a per-package flag that sits beside the same volume fields as PedidoExpedicao.
    /// </summary>
    public class Pacote
    {
        public bool Registado;
        public string DescricaoVolumes;
        public short NCaixas;
        public decimal PesoTotal;
        public decimal Comprimento;
        public decimal Largura;
        public decimal Altura;
    }

    /// <summary>
    /// Describes a single refuelling, with separate amount and litre fields for fuel and for
    /// AdBlue.
    /// </summary>
    public class RegistoAbastecimentoRequest
    {
        public string Viatura;
        public int KMs;
        public decimal Valor;
        public decimal Litros;
        public decimal ValorAdBlue;
        public decimal LitrosAdBlue;
        public string Posto;
    }

    /// <summary>
    /// Carries a list of the Abastecimento type from Classes, not a list of
    /// RegistoAbastecimentoRequest.
    /// </summary>
    public class RegistoAbastecimentosRequest
    {
        public List<Abastecimento> Abastecimentos;
    }
}
