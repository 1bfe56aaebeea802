/*
 * Exposes SOAP operations for creating, cancelling and labelling shipment waybills (cartas de
 * porte), for listing the services available between two postal codes and for closing the day.
 * Each web method follows the same pattern: it checks the request for nulls, authenticates the
 * user through gestUsers, delegates to the BLL classes and turns any exception into a reply with
 * State NOK and the exception message. Criar and CriarMassivo share one chain of steps. They check
 * that the service and package type are allowed, use the static checkIntern helpers to decide
 * whether the shipment is internal, insert the waybill and then rewrite its weight with a
 * volumetric figure. MultiplasEtiquetas goes through a fixed temporary folder on disk and merges
 * several label PDFs into one.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Results;
using System.Web.Services;
using System.Net.Http;
using BLL;
using Classes;
using Integration.WebService.Models;
using Integration.WebService.Returns;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Integration.WebService
{
    /// <summary>
    /// Descrição resumida de Expedicoes
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class Expedicoes : System.Web.Services.WebService
    {
        public System.Web.Http.IHttpActionResult InnerResult { get; private set; }

        /// <summary>
        /// Returns true when codigo is in the internal postal-code list and that entry is not
        /// excluded. It tries the exact code first and then the first four characters. For
        /// "4700-123" it first looks for an entry equal to "4700-123" and only then for one equal
        /// to "4700".
        /// </summary>
        public static bool checkIntern(string codigo)
        {
            // The list is fetched on every call, and Criar calls these helpers several times per
            // request.
            List<CodigoPostalInterno> internos = bllCodigos_Postais.ListaInternosSemRotaESCach();

            // codigo must be non-null and at least four characters long; otherwise Substring
            // throws, and a web method catches that and returns NOK.
            string codigo_postal = codigo.Substring(0, 4);

            // The exact pass runs first, so an entry for the full code wins over an entry for its
            // four-character prefix. The first matching entry decides the result, and later
            // duplicates are never looked at.
            for (int i = 0; i <= internos.Count - 1; i++)
            {
                if (string.Compare(codigo, internos[i].CodigoPostal) == 0)
                {
                    // An entry marked Exclusao makes the code count as not internal, even when an
                    // entry for its prefix would allow it.
                    if (!internos[i].Exclusao)
                        return true;
                    else
                        return false;
                }
            }

            // This pass is reached only when no entry equals the full code. It matches the entry
            // equal to the four-character prefix.
            for (int g = 0; g <= internos.Count - 1; g++)
            {
                if (string.Compare(codigo_postal, internos[g].CodigoPostal) == 0)
                {
                    if (!internos[g].Exclusao)
                        return true;
                    else
                        return false;
                }
            }

            // A code with no matching entry, by full code or by prefix, is not internal.
            return false;
        }

        /// <summary>
        /// Uses the same two-pass exact-then-prefix lookup as checkIntern, against the list
        /// returned by ListaInternosCachGeralSede.
        /// </summary>
        public static bool checkInternOrigemGeralSede(string codigo)
        {
            List<CodigoPostalInterno> internos = bllCodigos_Postais.ListaInternosCachGeralSede();

            string codigo_postal = codigo.Substring(0, 4);

            for (int i = 0; i <= internos.Count - 1; i++)
            {
                if (string.Compare(codigo, internos[i].CodigoPostal) == 0)
                {
                    if (!internos[i].Exclusao)
                        return true;
                    else
                        return false;
                }
            }

            for (int g = 0; g <= internos.Count - 1; g++)
            {
                if (string.Compare(codigo_postal, internos[g].CodigoPostal) == 0)
                {
                    if (!internos[g].Exclusao)
                        return true;
                    else
                        return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same two-pass lookup as checkIntern, against the RotaES list. Criar and
        /// CriarMassivo apply it to the destination code when the origin is internal and the
        /// destination is on that route.
        /// </summary>
        public static bool checkInternRotaES(string codigo)
        {
            List<CodigoPostalInterno> internos = bllCodigos_Postais.ListaInternosCachRotaES();

            string codigo_postal = codigo.Substring(0, 4);

            for (int i = 0; i <= internos.Count - 1; i++)
            {
                if (string.Compare(codigo, internos[i].CodigoPostal) == 0)
                {
                    if (!internos[i].Exclusao)
                        return true;
                    else
                        return false;
                }
            }

            for (int g = 0; g <= internos.Count - 1; g++)
            {
                if (string.Compare(codigo_postal, internos[g].CodigoPostal) == 0)
                {
                    if (!internos[g].Exclusao)
                        return true;
                    else
                        return false;
                }
            }

            return false;
        }

        #region WebMethods

        /// <summary>
        /// Creates one waybill whose packages all share the same dimensions, one package per box.
        /// It validates the request and the user's rights to the service and package type, limits
        /// services starting with "FEMAINT" to internal routes, and on internal routes converts the
        /// service to its internal code and records a billing service. It then inserts the waybill,
        /// fixes its weight to the larger of the declared and volumetric weight, and returns the
        /// ID, the number and, if asked, the labels.
        /// </summary>
        [WebMethod]
        public PedidoExpedicaoReturn Criar(PedidoExpedicaoRequest Pedido)
        {
            // State starts as Ok and is changed only by the catch block, so any exception anywhere
            // below becomes a NOK reply carrying its message.
            PedidoExpedicaoReturn ret = new PedidoExpedicaoReturn() { State = States.Ok };
            try
            {
                // These checks run in this order because each later step dereferences these
                // objects. The first null found decides the message.
                if (Pedido == null) throw new Exception("Pedido Inválido");
                if (Pedido.Utilizador == null) throw new Exception("Utilizador Inválido");
                if (Pedido.Expedicao == null) throw new Exception("Expedicao Inválida");
                if (Pedido.Expedicao.MoradaRemetente == null) throw new Exception("Morada do remetente inválida");
                if (Pedido.Expedicao.MoradaDestinatario == null) throw new Exception("Morada do destinatário inválida");
                
                // Authentication runs before any lookup that uses the username.
                gestUsers.Validate(Pedido.Utilizador);

                #region Inserir Carta Porte

                // Contra_Reembolso is derived from COD: it is true only when COD is above zero,
                // and COD is copied into Valor either way. The username fills both Utilizador and
                // Cliente.
                var item = new clsCartas_Porte()
                {
                    NomeRemetente = Pedido.Expedicao.MoradaRemetente.Nome,
                    De = Pedido.Expedicao.MoradaRemetente.Contacto,
                    TelefoneRemetente = Pedido.Expedicao.MoradaRemetente.Telefone,
                    Morada1Remetente = Pedido.Expedicao.MoradaRemetente.Morada1,
                    Morada2Remetente = Pedido.Expedicao.MoradaRemetente.Morada2,
                    PaisRemetente = Pedido.Expedicao.MoradaRemetente.Pais,
                    CodigoPostalRemetente = Pedido.Expedicao.MoradaRemetente.CodigoPostal,
                    CidadeRemetente = Pedido.Expedicao.MoradaRemetente.Cidade,
                    USA_EstadoRemetente = Pedido.Expedicao.MoradaRemetente.Estado,
                    EmailRemetente = Pedido.Expedicao.MoradaRemetente.Email,
                    NomeDestinatario = Pedido.Expedicao.MoradaDestinatario.Nome,
                    Para = Pedido.Expedicao.MoradaDestinatario.Contacto,
                    TelefoneDestinatario = Pedido.Expedicao.MoradaDestinatario.Telefone,
                    Morada1Destinatario = Pedido.Expedicao.MoradaDestinatario.Morada1,
                    Morada2Destinatario = Pedido.Expedicao.MoradaDestinatario.Morada2,
                    PaisDestinatario = Pedido.Expedicao.MoradaDestinatario.Pais,
                    CodigoPostalDestinatario = Pedido.Expedicao.MoradaDestinatario.CodigoPostal,
                    CidadeDestinatario = Pedido.Expedicao.MoradaDestinatario.Cidade,
                    USA_EstadoDestinatario = Pedido.Expedicao.MoradaDestinatario.Estado,
                    EmailDestinatario = Pedido.Expedicao.MoradaDestinatario.Email,
                    Servico = Pedido.Expedicao.Servico,
                    Utilizador = Pedido.Utilizador.Username,
                    Cliente = Pedido.Utilizador.Username,
                    Contra_Reembolso = Pedido.Expedicao.COD > decimal.Zero,
                    Valor = Pedido.Expedicao.COD,
                    Pedido_Documento = Pedido.Expedicao.DAC,
                    Pedido_Documento_Observacoes = Pedido.Expedicao.Observacoes,
                    ReferenciaCliente = Pedido.Expedicao.Referencia,
                    Tipo_Pacote = Pedido.Expedicao.TipoPacote,
                };

                // Creates NCaixas identical packages, each carrying an equal share of PesoTotal.
                // For example, PesoTotal 12 with NCaixas 3 gives 4 per package. The division only
                // runs inside the loop, where NCaixas is at least 1, and a zero or negative
                // NCaixas adds no packages.
                for (int i = 0; i < Pedido.Expedicao.NCaixas; i++)
                {
                    item.Pacotes.Add(new clsCP_Pacotes()
                    {
                        Altura = Pedido.Expedicao.Altura,
                        Comprimento = Pedido.Expedicao.Comprimento,
                        Largura = Pedido.Expedicao.Largura,
                        Descricao = Pedido.Expedicao.DescricaoVolumes,
                        Peso = Pedido.Expedicao.PesoTotal == 0 ? 0 : Pedido.Expedicao.PesoTotal / Pedido.Expedicao.NCaixas
                    });
                }

                /*Validação de Campos*/
                string CodigoPostaldestinatario = Pedido.Expedicao.MoradaDestinatario.CodigoPostal;
                string CodigoPostalRemetente = Pedido.Expedicao.MoradaRemetente.CodigoPostal;

                string PaisDestino = Pedido.Expedicao.MoradaDestinatario.Pais;
                string PaisOrigem = Pedido.Expedicao.MoradaRemetente.Pais;
                string Servico = Pedido.Expedicao.Servico;

                bool ExisteServicoVolumetria = false;

                List<clsVolumetriaServico> lstvol = new List<clsVolumetriaServico>();
                decimal valorVolume = 0;

                // Entidade is nullable; reading .Value throws InvalidOperationException when the
                // user has no entity, which ends the request as NOK.
                var utilizador = bllUtilizadores.FichaCompleta(item.Utilizador);
                Guid entidadeid = utilizador.Entidade.Value;
                Entidade entidade = Entidades.Ficha(entidadeid);
                string codigoentidade = entidade.Codigo;

                // The service record for the requested code. Its Empresa_Servico gates both
                // volumetric blocks below.
                clsServicos servico = bllServicos.Ficha(Servico);

                bool Servicoutilizador = false;
                // Compares service codes case-insensitively and stops at the first match. A user
                // with no services fails the check.
                for (int i = 0; i < utilizador.Servicos.Count; i++)
                {
                    if (utilizador.Servicos[i].Servico.ToLower() == Pedido.Expedicao.Servico.ToLower())
                    {
                        Servicoutilizador = true;
                        break;
                    }
                    Servicoutilizador = false;
                }
                if (Servicoutilizador == false)
                    throw new Exception("Não tem o serviço ativo!");

                bool ServicoPacote = false;
                // The package type must be listed for the requested service, also compared
                // case-insensitively. An empty list rejects every type.
                List<clsServico_Pacotes> ServicoPacotesCount = bllServico_Pacotes.ListaCompleta(Pedido.Expedicao.Servico);
                for (int i = 0; i < ServicoPacotesCount.Count; i++)
                {
                    if (ServicoPacotesCount[i].Pacotes.ToLower() == Pedido.Expedicao.TipoPacote.ToLower())
                    {
                        ServicoPacote = true;
                        break;
                    }
                    ServicoPacote = false;
                }
                if (ServicoPacote == false)
                    throw new Exception("O tipo de pacote não é válido para o serviço selecionado!");

                // Services whose code starts with "FEMAINT" (in any case) are accepted only on the
                // same two routes that the volumetric blocks below handle. The first is PT to PT
                // with both codes internal. The second is an internal PT origin to a RotaES
                // destination for a user whose Filial is "sede". Both also need the
                // ConverterInterno and RecolhaBrarotra flags. Any other route throws.
                if (Servico.ToUpper().StartsWith("FEMAINT"))
                {
                    if (PaisDestino == "PT" && PaisOrigem == "PT" && checkIntern(CodigoPostaldestinatario) && checkIntern(CodigoPostalRemetente) && utilizador.ConverterInterno && utilizador.RecolhaBrarotra)
                    {
                        Servico = Pedido.Expedicao.Servico;
                    }
                    else
                    {
                        if (PaisOrigem == "PT" && checkIntern(CodigoPostalRemetente) && checkInternRotaES(CodigoPostaldestinatario) && utilizador.ConverterInterno && utilizador.RecolhaBrarotra && utilizador.Filial == "sede")
                        {
                            Servico = Pedido.Expedicao.Servico;
                        }
                        else
                        {
                            throw new Exception("O serviço selecionado não é válido entre a origem o destino.");
                        }
                    }
                }

                // First volumetric route: both countries are "PT", both postal codes are internal,
                // the user has both flags and the service's Empresa_Servico is not "RED".
                if (PaisDestino == "PT" && PaisOrigem == "PT" && checkIntern(CodigoPostaldestinatario) && checkIntern(CodigoPostalRemetente) && utilizador.ConverterInterno && utilizador.RecolhaBrarotra && servico.Empresa_Servico != "RED")
                {
                    ExisteServicoVolumetria = true;

                    // Loads the user record again to get the billing entity code that
                    // VolumetriaServicos is keyed on.
                    var utilizador_faturacao = bllUtilizadores.FichaCompleta(item.Utilizador);
                    Guid entidadeid_faturacao = utilizador_faturacao.Entidade.Value;
                    Entidade entidade_faturacao = Entidades.Ficha(entidadeid_faturacao);
                    string codigoentidade_faturacao = entidade_faturacao.Codigo;
                    // The conversion factor comes from the first entity-specific volumetry entry.
                    // When that list is null or empty, it falls back to the service's own
                    // Conversao.
                    lstvol = bllServicos.VolumetriaServicos(codigoentidade_faturacao, Servico);
                    if (lstvol != null && lstvol.Count > 0)
                    {
                        valorVolume = lstvol[0].Valor;
                    }
                    else
                    {
                        clsServicos servicoVol1 = bllServicos.Ficha(Servico);
                        valorVolume = servicoVol1.Conversao;
                    }

                    // The original service is kept as the billing service, and the waybill itself
                    // is switched to the service's internal code.
                    item.ServicoFaturacao = item.Servico;
                    clsServicos servico2 = bllServicos.Ficha(Servico);
                    item.Servico = servico2.ServicoInterno;

                    var internos = bllCodigos_Postais.ListaInternosSemRotaESCach();

                    // The loop does not break, so FilialDestino ends up as the Filial of the last
                    // entry that matches the destination, by full code or by four-character
                    // prefix. It stays unset when nothing matches.
                    for (int i = 0; i <= internos.Count - 1; i++)
                    {
                        if (string.Compare(internos[i].CodigoPostal, item.CodigoPostalDestinatario) == 0)
                            item.FilialDestino = internos[i].Filial;
                        else if (string.Compare(internos[i].CodigoPostal, item.CodigoPostalDestinatario.Substring(0, 4)) == 0)
                            item.FilialDestino = internos[i].Filial;
                    }
                }

                // Second volumetric route: an internal PT origin to a destination in the RotaES
                // list, for a "sede" user. Its conditions can hold together with the first
                // block's, and then this block runs after it and overwrites valorVolume and
                // FilialDestino.
                if (PaisOrigem == "PT" && checkIntern(CodigoPostalRemetente) && checkInternRotaES(CodigoPostaldestinatario) && utilizador.ConverterInterno && utilizador.RecolhaBrarotra && utilizador.Filial == "sede" && servico.Empresa_Servico != "RED")
                {
                    ExisteServicoVolumetria = true;

                    var utilizador_faturacao = bllUtilizadores.FichaCompleta(item.Utilizador);
                    Guid entidadeid_faturacao = utilizador_faturacao.Entidade.Value;
                    Entidade entidade_faturacao = Entidades.Ficha(entidadeid_faturacao);
                    string codigoentidade_faturacao = entidade_faturacao.Codigo;
                    lstvol = bllServicos.VolumetriaServicos(codigoentidade_faturacao, Servico);
                    if (lstvol != null && lstvol.Count > 0)
                    {
                        valorVolume = lstvol[0].Valor;
                    }
                    else
                    {
                        clsServicos servicoVol1 = bllServicos.Ficha(Servico);
                        valorVolume = servicoVol1.Conversao;
                    }

                    // If the previous block already ran, item.Servico holds the internal code at
                    // this point, and that value is what gets copied into ServicoFaturacao.
                    item.ServicoFaturacao = item.Servico;
                    clsServicos servico2 = bllServicos.Ficha(Servico);
                    item.Servico = servico2.ServicoInterno;

                    var internos = bllCodigos_Postais.ListaInternosCachRotaES();

                    for (int i = 0; i <= internos.Count - 1; i++)
                    {
                        if (string.Compare(internos[i].CodigoPostal, item.CodigoPostalDestinatario) == 0)
                            item.FilialDestino = internos[i].Filial;
                        else if (string.Compare(internos[i].CodigoPostal, item.CodigoPostalDestinatario.Substring(0, 4)) == 0)
                            item.FilialDestino = internos[i].Filial;
                    }
                }

                // A non-null result blocks the shipment until the client accepts the pending
                // alerts. Because this check runs before Inserir, a blocked request stores
                // nothing.
                var termos = bllUtilizadores.ValidarTermosAlertasAtivosClienteAceites(Pedido.Utilizador.Username);
                if (termos!=null)
                {
                    throw new Exception("Estimado cliente, existem novos alertas por ler na sua área reservada. Aceda a portal.brarotra.example para validar as novas informações em vigor.");
                }

                // The waybill is inserted here. Serie, Carta_Porte and ID are read from item only
                // after this call, so the steps below depend on it.
                bllCartas_Porte.Inserir(item, TipoEtiqueta.PDF);

                // Runs only when one of the volumetric route blocks matched.
                if (ExisteServicoVolumetria == true)
                {
                    decimal peso_volumetrico = 0;
                    // Volumetric weight is Altura×Largura×Comprimento×factor×NCaixas, and the
                    // larger of it and PesoTotal is kept. For example, 30×20×10 = 6000, with
                    // factor 0.0002 and 2 boxes, gives 2.4; against a PesoTotal of 5, the value
                    // stored is 5.
                    decimal peso_volumetrico_calculo = Pedido.Expedicao.Altura * Pedido.Expedicao.Largura * Pedido.Expedicao.Comprimento;
                    decimal peso_volumetrico_temp = peso_volumetrico_calculo * valorVolume * Pedido.Expedicao.NCaixas;

                    if (peso_volumetrico_temp > Pedido.Expedicao.PesoTotal)
                       peso_volumetrico =  peso_volumetrico_temp;
                    else
                       peso_volumetrico = Pedido.Expedicao.PesoTotal;

                    /*******************************/
                    /*Atualizar Peso em CP*/
                    /*******************************/
                    string NumeroCartaPorte = string.Format("{0}{1}", item.Serie, item.Carta_Porte);
                    // The number is Serie followed by Carta_Porte. The package update splits it
                    // into the first 3 characters and the next 5, so "ABC12345" becomes "ABC" and
                    // "12345". A number shorter than 8 characters makes Substring throw after the
                    // waybill has already been inserted.
                    bllServicos.UpdateValorVolumetria(valorVolume, NumeroCartaPorte, peso_volumetrico);
                    /*******************************/
                    /*Atualizar Peso em Pacotes*/
                    /*******************************/
                    bllServicos.UpdateValorPesoCPPacotes(NumeroCartaPorte.Substring(0, 3), NumeroCartaPorte.Substring(3, 5), peso_volumetrico);
                    /*******************************/
                }

                // item.ID is parsed as a Guid, and a string that is not a GUID throws
                // FormatException. Any exception from here on still yields NOK, even though the
                // waybill already exists.
                ret.ID = new Guid(item.ID);
                ret.Numero = string.Format("{0}{1}", item.Serie, item.Carta_Porte);
                // Labels are fetched only when the request names a format. The first label is also
                // exposed on its own as ret.Etiqueta.
                if (Pedido.Etiqueta != null)
                {
                    var etiqueta = bllCartas_Porte.Carta_Porte_Etiqueta_ID(item.ID, Pedido.Etiqueta.Formato, 0);
                    ret.Etiquetas = etiqueta.Select(x => new LabelReturn() { Formato = x.Format, base64Label = x.File }).ToList();
                    if (ret.Etiquetas != null && ret.Etiquetas.Count > 0) ret.Etiqueta = ret.Etiquetas[0];
                } 
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown, so SOAP callers must check State rather than expect
                // a fault.
                ret.State = States.NOK;
                ret.Message = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Works like Criar, with three differences. It authenticates with ValidateMassivo. It
        /// builds packages from the Pacote list, so dimensions can differ between entries. It sums
        /// volumetric and declared weights across all entries. It also skips the unread-alerts
        /// check.
        /// </summary>
        [WebMethod]
        public PedidoExpedicaoReturn CriarMassivo(PedidoExpedicaoRequest Pedido)
        {
            PedidoExpedicaoReturn ret = new PedidoExpedicaoReturn() { State = States.Ok };
            try
            {
                if (Pedido == null) throw new Exception("Pedido Inválido");
                if (Pedido.Utilizador == null) throw new Exception("Utilizador Inválido");
                if (Pedido.Expedicao == null) throw new Exception("Expedicao Inválida");
                if (Pedido.Expedicao.MoradaRemetente == null) throw new Exception("Morada do remetente inválida");
                if (Pedido.Expedicao.MoradaDestinatario == null) throw new Exception("Morada do destinatário inválida");

                // The mass-upload validation path. Etiqueta and MultiplasEtiquetas select it when
                // the username carries the "UserMassivo" prefix.
                gestUsers.ValidateMassivo(Pedido.Utilizador);

                #region Inserir Carta Porte

                var item = new clsCartas_Porte()
                {
                    NomeRemetente = Pedido.Expedicao.MoradaRemetente.Nome,
                    De = Pedido.Expedicao.MoradaRemetente.Contacto,
                    TelefoneRemetente = Pedido.Expedicao.MoradaRemetente.Telefone,
                    Morada1Remetente = Pedido.Expedicao.MoradaRemetente.Morada1,
                    Morada2Remetente = Pedido.Expedicao.MoradaRemetente.Morada2,
                    PaisRemetente = Pedido.Expedicao.MoradaRemetente.Pais,
                    CodigoPostalRemetente = Pedido.Expedicao.MoradaRemetente.CodigoPostal,
                    CidadeRemetente = Pedido.Expedicao.MoradaRemetente.Cidade,
                    USA_EstadoRemetente = Pedido.Expedicao.MoradaRemetente.Estado,
                    EmailRemetente = Pedido.Expedicao.MoradaRemetente.Email,
                    NomeDestinatario = Pedido.Expedicao.MoradaDestinatario.Nome,
                    Para = Pedido.Expedicao.MoradaDestinatario.Contacto,
                    TelefoneDestinatario = Pedido.Expedicao.MoradaDestinatario.Telefone,
                    Morada1Destinatario = Pedido.Expedicao.MoradaDestinatario.Morada1,
                    Morada2Destinatario = Pedido.Expedicao.MoradaDestinatario.Morada2,
                    PaisDestinatario = Pedido.Expedicao.MoradaDestinatario.Pais,
                    CodigoPostalDestinatario = Pedido.Expedicao.MoradaDestinatario.CodigoPostal,
                    CidadeDestinatario = Pedido.Expedicao.MoradaDestinatario.Cidade,
                    USA_EstadoDestinatario = Pedido.Expedicao.MoradaDestinatario.Estado,
                    EmailDestinatario = Pedido.Expedicao.MoradaDestinatario.Email,
                    Servico = Pedido.Expedicao.Servico,
                    Utilizador = Pedido.Utilizador.Username,
                    Cliente = Pedido.Utilizador.Username,
                    Contra_Reembolso = Pedido.Expedicao.COD > decimal.Zero,
                    Valor = Pedido.Expedicao.COD,
                    Pedido_Documento = Pedido.Expedicao.DAC,
                    Pedido_Documento_Observacoes = Pedido.Expedicao.Observacoes,
                    ReferenciaCliente = Pedido.Expedicao.Referencia,
                    Tipo_Pacote = Pedido.Expedicao.TipoPacote,
                };

                // Adds one package record per Pacote entry, not per box. Its weight is that
                // entry's PesoTotal divided by its NCaixas, so PesoTotal 10 with NCaixas 2 gives
                // 5.
                for (int i = 0; i < Pedido.Expedicao.Pacote.Count(); i++)
                {
                    item.Pacotes.Add(new clsCP_Pacotes()
                    {
                        Altura = Pedido.Expedicao.Pacote[i].Altura,
                        Comprimento = Pedido.Expedicao.Pacote[i].Comprimento,
                        Largura = Pedido.Expedicao.Pacote[i].Largura,
                        Descricao = Pedido.Expedicao.Pacote[i].DescricaoVolumes,
                        Peso = Pedido.Expedicao.Pacote[i].PesoTotal == 0 ? 0 : Pedido.Expedicao.Pacote[i].PesoTotal / Pedido.Expedicao.Pacote[i].NCaixas
                    });
                }

                /*Validação de Campos*/
                string CodigoPostaldestinatario = Pedido.Expedicao.MoradaDestinatario.CodigoPostal;
                string CodigoPostalRemetente = Pedido.Expedicao.MoradaRemetente.CodigoPostal;

                string PaisDestino = Pedido.Expedicao.MoradaDestinatario.Pais;
                string PaisOrigem = Pedido.Expedicao.MoradaRemetente.Pais;
                string Servico = Pedido.Expedicao.Servico;

                bool ExisteServicoVolumetria = false;

                List<clsVolumetriaServico> lstvol = new List<clsVolumetriaServico>();
                decimal valorVolume = 0;

                var utilizador = bllUtilizadores.FichaCompleta(item.Utilizador);
                Guid entidadeid = utilizador.Entidade.Value;
                Entidade entidade = Entidades.Ficha(entidadeid);
                string codigoentidade = entidade.Codigo;

                clsServicos servico = bllServicos.Ficha(Servico);

                bool Servicoutilizador = false;
                for (int i = 0; i < utilizador.Servicos.Count; i++)
                {
                    if (utilizador.Servicos[i].Servico.ToLower() == Pedido.Expedicao.Servico.ToLower())
                    {
                        Servicoutilizador = true;
                        break;
                    }
                    Servicoutilizador = false;
                }
                if (Servicoutilizador == false)
                    throw new Exception("Não tem o serviço ativo!");

                bool ServicoPacote = false;
                List<clsServico_Pacotes> ServicoPacotesCount = bllServico_Pacotes.ListaCompleta(Pedido.Expedicao.Servico);
                for (int i = 0; i < ServicoPacotesCount.Count; i++)
                {
                    if (ServicoPacotesCount[i].Pacotes.ToLower() == Pedido.Expedicao.TipoPacote.ToLower())
                    {
                        ServicoPacote = true;
                        break;
                    }
                    ServicoPacote = false;
                }
                if (ServicoPacote == false)
                    throw new Exception("O tipo de pacote não é válido para o serviço selecionado!");



                // Applies the same "FEMAINT" route restriction as Criar, with the same two
                // accepted routes.
                if (Servico.ToUpper().StartsWith("FEMAINT"))
                {
                    if (PaisDestino == "PT" && PaisOrigem == "PT" && checkIntern(CodigoPostaldestinatario) && checkIntern(CodigoPostalRemetente) && utilizador.ConverterInterno && utilizador.RecolhaBrarotra)
                    {
                        Servico = Pedido.Expedicao.Servico;
                    }
                    else
                    {
                        if (PaisOrigem == "PT" && checkIntern(CodigoPostalRemetente) && checkInternRotaES(CodigoPostaldestinatario) && utilizador.ConverterInterno && utilizador.RecolhaBrarotra && utilizador.Filial == "sede")
                        {
                            Servico = Pedido.Expedicao.Servico;
                        }
                        else
                        {
                            throw new Exception("O serviço selecionado não é válido entre a origem o destino.");
                        }
                    }
                }
                
                
                // Uses the same route, factor and service-swap logic as the first volumetric block
                // in Criar.
                if (PaisDestino == "PT" && PaisOrigem == "PT" && checkIntern(CodigoPostaldestinatario) && checkIntern(CodigoPostalRemetente) && utilizador.ConverterInterno && utilizador.RecolhaBrarotra && servico.Empresa_Servico != "RED")
                {
                    ExisteServicoVolumetria = true;

                    var utilizador_faturacao = bllUtilizadores.FichaCompleta(item.Utilizador);
                    Guid entidadeid_faturacao = utilizador_faturacao.Entidade.Value;
                    Entidade entidade_faturacao = Entidades.Ficha(entidadeid_faturacao);
                    string codigoentidade_faturacao = entidade_faturacao.Codigo;
                    lstvol = bllServicos.VolumetriaServicos(codigoentidade_faturacao, Servico);
                    if (lstvol != null && lstvol.Count > 0)
                    {
                        valorVolume = lstvol[0].Valor;
                    }
                    else
                    {
                        clsServicos servicoVol1 = bllServicos.Ficha(Servico);
                        valorVolume = servicoVol1.Conversao;
                    }

                    item.ServicoFaturacao = item.Servico;
                    clsServicos servico2 = bllServicos.Ficha(Servico);
                    item.Servico = servico2.ServicoInterno;

                    var internos = bllCodigos_Postais.ListaInternosSemRotaESCach();

                    for (int i = 0; i <= internos.Count - 1; i++)
                    {
                        if (string.Compare(internos[i].CodigoPostal, item.CodigoPostalDestinatario) == 0)
                            item.FilialDestino = internos[i].Filial;
                        else if (string.Compare(internos[i].CodigoPostal, item.CodigoPostalDestinatario.Substring(0, 4)) == 0)
                            item.FilialDestino = internos[i].Filial;
                    }
                }

                // The same as Criar's RotaES block. It can also run after the block above and
                // overwrite valorVolume and FilialDestino.
                if (PaisOrigem == "PT" && checkIntern(CodigoPostalRemetente) && checkInternRotaES(CodigoPostaldestinatario) && utilizador.ConverterInterno && utilizador.RecolhaBrarotra && utilizador.Filial == "sede" && servico.Empresa_Servico != "RED")
                {
                    ExisteServicoVolumetria = true;

                    var utilizador_faturacao = bllUtilizadores.FichaCompleta(item.Utilizador);
                    Guid entidadeid_faturacao = utilizador_faturacao.Entidade.Value;
                    Entidade entidade_faturacao = Entidades.Ficha(entidadeid_faturacao);
                    string codigoentidade_faturacao = entidade_faturacao.Codigo;
                    lstvol = bllServicos.VolumetriaServicos(codigoentidade_faturacao, Servico);
                    if (lstvol != null && lstvol.Count > 0)
                    {
                        valorVolume = lstvol[0].Valor;
                    }
                    else
                    {
                        clsServicos servicoVol1 = bllServicos.Ficha(Servico);
                        valorVolume = servicoVol1.Conversao;
                    }

                    item.ServicoFaturacao = item.Servico;
                    clsServicos servico2 = bllServicos.Ficha(Servico);
                    item.Servico = servico2.ServicoInterno;

                    var internos = bllCodigos_Postais.ListaInternosCachRotaES();

                    for (int i = 0; i <= internos.Count - 1; i++)
                    {
                        if (string.Compare(internos[i].CodigoPostal, item.CodigoPostalDestinatario) == 0)
                            item.FilialDestino = internos[i].Filial;
                        else if (string.Compare(internos[i].CodigoPostal, item.CodigoPostalDestinatario.Substring(0, 4)) == 0)
                            item.FilialDestino = internos[i].Filial;
                    }
                }

                // The waybill is inserted here, and Serie, Carta_Porte and ID are read from item
                // only after this call.
                bllCartas_Porte.Inserir(item, TipoEtiqueta.PDF);

                if (ExisteServicoVolumetria == true)
                {
                    decimal peso_volumetrico = 0;
                    // Sums Altura×Largura×Comprimento×NCaixas over the entries and then applies
                    // the factor once. Entries 10×10×10×2 and 20×10×10×1 give 2000 + 2000 = 4000.
                    // With factor 0.0002 that is 0.8, which is compared with the summed PesoTotal,
                    // and the larger value is stored.
                    decimal peso_volumetrico_calculo = Pedido.Expedicao.Pacote.Sum(x => x.Altura * x.Largura * x.Comprimento * x.NCaixas);
                    decimal peso_volumetrico_temp = peso_volumetrico_calculo * valorVolume;
                    decimal peso_total = Pedido.Expedicao.Pacote.Sum(x => x.PesoTotal);

                    if (peso_volumetrico_temp > peso_total)
                        peso_volumetrico = peso_volumetrico_temp;
                    else
                        peso_volumetrico = peso_total;

                    /*******************************/
                    /*Atualizar Peso em CP*/
                    /*******************************/
                    string NumeroCartaPorte = string.Format("{0}{1}", item.Serie, item.Carta_Porte);
                    // Uses the same 3 + 5 character split of the waybill number as Criar.
                    bllServicos.UpdateValorVolumetria(valorVolume, NumeroCartaPorte, peso_volumetrico);
                    /*******************************/
                    /*Atualizar Peso em Pacotes*/
                    /*******************************/
                    bllServicos.UpdateValorPesoCPPacotes(NumeroCartaPorte.Substring(0, 3), NumeroCartaPorte.Substring(3, 5), peso_volumetrico);
                    /*******************************/
                }

                ret.ID = new Guid(item.ID);
                ret.Numero = string.Format("{0}{1}", item.Serie, item.Carta_Porte);
                if (Pedido.Etiqueta != null)
                {
                    var etiqueta = bllCartas_Porte.Carta_Porte_Etiqueta_ID(item.ID, Pedido.Etiqueta.Formato, 0);
                    ret.Etiquetas = etiqueta.Select(x => new LabelReturn() { Formato = x.Format, base64Label = x.File }).ToList();
                    if (ret.Etiquetas != null && ret.Etiquetas.Count > 0) ret.Etiqueta = ret.Etiquetas[0];
                }
                #endregion
            }
            catch (Exception ex)
            {
                ret.State = States.NOK;
                ret.Message = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Cancels a client's waybill, identified by ID or by number. Both values are passed
        /// through, and BLL decides which one to use.
        /// </summary>
        [WebMethod]
        public Return Anular(PedidoAnulacaoRequest Pedido)
        {
            Return ret = new Return() { State = States.Ok };
            try
            {
                if (Pedido == null) throw new Exception("Pedido Inválido");
                if (Pedido.Utilizador == null) throw new Exception("Utilizador Inválido");
                // At least one identifier is required: a non-empty ID or a non-empty Numero.
                if ((!Pedido.ID.HasValue || Pedido.ID == Guid.Empty) && string.IsNullOrEmpty(Pedido.Numero)) throw new Exception("Carta de Porte Inválida");

                gestUsers.Validate(Pedido.Utilizador);
                bllCartas_Porte.AnularCPCliente(Pedido.ID, Pedido.Numero, Pedido.Utilizador.Username);
            }
            catch (Exception ex)
            {
                ret.State = States.NOK;
                ret.Message = ex.Message;
            }

            return ret;
        }

        /// <summary>
        /// Returns the labels of one existing waybill in the requested format. It looks the waybill
        /// up by ID when one is given, and otherwise by the number together with the caller's
        /// username.
        /// </summary>
        [WebMethod]
        public PedidoExpedicaoReturn Etiqueta(EtiquetaExpedicaoRequest Etiqueta)
        {
            PedidoExpedicaoReturn ret = new PedidoExpedicaoReturn() { State = States.Ok };
            try
            {
                if (Etiqueta == null) throw new Exception("Pedido Inválido");
                if (Etiqueta.Utilizador == null) throw new Exception("Utilizador Inválido");
                if (Etiqueta.Etiqueta == null) throw new Exception("Tipo de Etiqueta Inválida");
                if ((!Etiqueta.ID.HasValue || Etiqueta.ID == Guid.Empty) && string.IsNullOrEmpty(Etiqueta.Numero)) throw new Exception("Carta de Porte Inválida");

                var user = Etiqueta.Utilizador.Username;

                // Usernames longer than 10 characters may carry the 11-character prefix
                // "UserMassivo". The length test means Substring(0, 11) is only attempted on
                // strings that have at least 11 characters.
                if (user.Length > 10)
                {
                    if (user.Substring(0, 11) == "UserMassivo")
                    {
                        // Strips the prefix in the request object itself, so "UserMassivoabc"
                        // becomes "abc". The shortened name is what the lookup by number uses
                        // below.
                        Etiqueta.Utilizador.Username = user.Substring(11);
                        gestUsers.ValidateMassivo(Etiqueta.Utilizador);
                    }
                    else
                    {
                        gestUsers.Validate(Etiqueta.Utilizador);
                    }
                }
                else
                {
                    gestUsers.Validate(Etiqueta.Utilizador);
                }

                // Without an ID, Numero is split into a 3-character series and a 5-character
                // number parsed with Convert.ToInt32. "ABC00042" gives "ABC" and 42. A shorter or
                // non-numeric Numero throws and returns NOK.
                var etiqueta = Etiqueta.ID.HasValue && Etiqueta.ID != Guid.Empty ?
                    bllCartas_Porte.Carta_Porte_Etiqueta_ID(Etiqueta.ID.ToString(), Etiqueta.Etiqueta.Formato, 0)
                    : bllCartas_Porte.Carta_Porte_Etiqueta(Etiqueta.Utilizador.Username, Convert.ToInt32(Etiqueta.Numero.Substring(3, 5)), Etiqueta.Numero.Substring(0, 3), Etiqueta.Etiqueta.Formato, 0);
                if (etiqueta == null) throw new Exception("A carta de porte não foi encontrada!");

                ret.Numero = Etiqueta.Numero;
                // The reply echoes the request's identifiers. ID is Guid.Empty when none was sent.
                ret.ID = !Etiqueta.ID.HasValue ? Guid.Empty : Etiqueta.ID.Value;
                ret.Etiquetas = etiqueta.Select(x => new LabelReturn() { Formato = x.Format, base64Label = x.File }).ToList();
                if (ret.Etiquetas != null && ret.Etiquetas.Count > 0) ret.Etiqueta = ret.Etiquetas[0];
            }
            catch (Exception ex)
            {
                ret.State = States.NOK;
                ret.Message = ex.Message;
            }

            return ret;
        }

        /// <summary>
        /// Fetches the label of every waybill number in the list and writes each one as a PDF in a
        /// fixed temporary folder. It then merges their pages in list order into one PDF, returns
        /// that PDF as base64 and deletes the files. Each label is assumed to be PDF content,
        /// because it is saved and reopened as .pdf.
        /// </summary>
        [WebMethod]
        public MultiplasEtiquetasReturn MultiplasEtiquetas(EtiquetaMultiplasExpedicaoRequest Etiqueta)
        {
            
            // Used only as a scratch holder for each number's labels inside the loop. The reply
            // the method actually returns is returnfinal.
            PedidoExpedicaoReturn ret = new PedidoExpedicaoReturn() { State = States.Ok };
            string localAddress = "C:\\MySites\\services.brarotra.example\\wwwroot\\PDF_tmp\\";
            MultiplasEtiquetasReturn returnfinal = new MultiplasEtiquetasReturn();

            try
            {
                if (Etiqueta == null) throw new Exception("Pedido Inválido");
                if (Etiqueta.Utilizador == null) throw new Exception("Utilizador Inválido");
                if (Etiqueta.Etiqueta == null) throw new Exception("Tipo de Etiqueta Inválida");
                // Unlike Etiqueta, an ID is optional here, but an ID that is sent must not be
                // Guid.Empty.
                if (Etiqueta.ID.HasValue && Etiqueta.ID == Guid.Empty) throw new Exception("ID Inválido");
                // A null Numero list throws NullReferenceException here, which also ends as NOK.
                if (Etiqueta.Numero.Count < 1) throw new Exception("Carta de Porte Inválida");

                var user = Etiqueta.Utilizador.Username;

                if (user.Length > 10)
                {
                    if(user.Substring(0, 11) == "UserMassivo")
                    {
                        Etiqueta.Utilizador.Username = user.Substring(11);
                        gestUsers.ValidateMassivo(Etiqueta.Utilizador);
                    }
                    else
                    {
                        gestUsers.Validate(Etiqueta.Utilizador);
                    }
                }
                else
                {
                    gestUsers.Validate(Etiqueta.Utilizador);
                }

                // Each number is processed in order, and any failure aborts the whole request.
                // Files already written by earlier iterations are then left in the folder, because
                // the deletes happen only at the end of the success path.
                for (int i = 0; i < Etiqueta.Numero.Count; i++)
                {
                    var numero = Etiqueta.Numero[i];
                    // When an ID is given, every iteration fetches by that same ID whatever the
                    // numero is. Otherwise each number is split into a 3-character series and a
                    // 5-digit number, as in Etiqueta.
                    var etiqueta = Etiqueta.ID.HasValue && Etiqueta.ID != Guid.Empty ?
                        bllCartas_Porte.Carta_Porte_Etiqueta_ID(Etiqueta.ID.ToString(), Etiqueta.Etiqueta.Formato, 0)
                        : bllCartas_Porte.Carta_Porte_Etiqueta(Etiqueta.Utilizador.Username, Convert.ToInt32(numero.Substring(3, 5)), numero.Substring(0, 3), Etiqueta.Etiqueta.Formato, 0);
                    if (etiqueta == null) throw new Exception("A carta de porte não foi encontrada!");
                    ret.Etiquetas = etiqueta.Select(x => new LabelReturn() { Formato = x.Format, base64Label = x.File }).ToList();
                    ret.Numero = Etiqueta.Numero[i];
                    ret.ID = !Etiqueta.ID.HasValue ? Guid.Empty : Etiqueta.ID.Value;
                    if (ret.Etiquetas != null && ret.Etiquetas.Count > 0) ret.Etiqueta = ret.Etiquetas[0];
                    
                    try
                    {
                        // Only the first label of each waybill is saved. Path.GetFileName drops
                        // any directory part that the number contains, so the file always lands in
                        // localAddress. A null Etiqueta or invalid base64 throws, and the error is
                        // wrapped with a PDF-creation message.
                        File.WriteAllBytes(localAddress + Path.GetFileName(Etiqueta.Numero[i] + ".pdf"), System.Convert.FromBase64String(ret.Etiqueta.base64Label));
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Erro ao criar PDF carta de porte: " + ex.Message);
                    }

                }
                
                //caminhos a enviar dos pdfs
                List<string> caminhos = new List<string>();
                // Rebuilds the paths in the same order and with the same naming as the write loop,
                // so the merge order follows the request. A repeated number appears twice, and its
                // pages are merged twice.
                for (int i = 0; i < Etiqueta.Numero.Count; i++)
                {
                    string nomeficheiro = Path.GetFileName(Etiqueta.Numero[i] + ".pdf");
                    caminhos.Add(localAddress + nomeficheiro);
                }

                string[] inputPdfPath = caminhos.ToArray();
                // The merged file is named after the first and last numbers, for example
                // "A..._B....pdf".
                string outputPdfPath = Path.GetFileName(Etiqueta.Numero[0] + "_" + Etiqueta.Numero[Etiqueta.Numero.Count-1] + ".pdf");

                PdfDocument outPdf = new PdfDocument();

                try
                {
                    // Iterate files
                    foreach (string file in inputPdfPath)
                    {
                        // Import mode is what lets PdfSharp copy these pages into another
                        // document.
                        PdfDocument inputPdf = PdfReader.Open(file, PdfDocumentOpenMode.Import);

                        int pageCount = inputPdf.PageCount;

                        // Iterate pages
                        for (int idx = 0; idx < pageCount; idx++)
                        {
                            PdfPage page = inputPdf.Pages[idx];
                            outPdf.AddPage(page);
                        }

                    }

                    // The merged file is written to disk only so that it can be read back as bytes
                    // below.
                    outPdf.Save(localAddress + outputPdfPath);
                }
                catch (Exception ex)
                {
                    throw new Exception("Error merging PDF: " + ex.Message);
                }
                finally
                {
                    // Close runs whether or not the merge succeeded. Errors are rethrown with a
                    // merge message and become NOK in the outer catch.
                    outPdf.Close();
                }

                // Read back after Save so the reply carries the complete saved file.
                string base64 = Convert.ToBase64String(File.ReadAllBytes(localAddress + outputPdfPath));
                returnfinal.pdf_base64 = base64;

                // Removes the per-waybill files and then the merged file. This cleanup runs only
                // when every earlier step succeeded.
                for (int i = 0; i < inputPdfPath.Length; i++)
                {
                    File.Delete(inputPdfPath[i]);
                }

                File.Delete(localAddress + outputPdfPath);
                
            }
            catch (Exception ex)
            {
                // Only the failure path sets State here. On success the reply keeps the State that
                // MultiplasEtiquetasReturn starts with.
                returnfinal.State = States.NOK;
                returnfinal.Message = ex.Message;
            }

            return returnfinal;
        }

        /// <summary>
        /// Maps the client's own references to waybill numbers for the authenticated user. At least
        /// one reference is required.
        /// </summary>
        [WebMethod]
        public Integration.WebService.Returns.NumeroCartaPorteReferenciaReturn NumerosCartaPorteReferencias(NumeroCartaPorteReferenciaRequest Referencias)
        {
            Integration.WebService.Returns.NumeroCartaPorteReferenciaReturn ret = new Integration.WebService.Returns.NumeroCartaPorteReferenciaReturn() { State = States.Ok };
            try
            {
                if (Referencias == null) throw new Exception("Pedido Inválido");
                if (Referencias.Utilizador == null) throw new Exception("Utilizador Inválido");
                if (Referencias.Referencias == null || Referencias.Referencias.Count == 0) throw new Exception("Referências Inválidas");

                gestUsers.Validate(Referencias.Utilizador);
                // The username is passed so the lookup is scoped to that client's waybills.
                ret.Numeros = bllCartas_Porte.getClienteReferenciaCartasPorte(Referencias.Utilizador.Username, Referencias.Referencias);
            }
            catch (Exception ex)
            {
                ret.State = States.NOK;
                ret.Message = ex.Message;
            }

            return ret;
        }

        /// <summary>
        /// Lists the services the user can use between an origin and a destination, each given by
        /// country and postal code. All four fields must be non-empty.
        /// </summary>
        [WebMethod]
        public ServicosExpedicaoReturn Servicos(ServicosExpedicaoRequest request)
        {
            ServicosExpedicaoReturn ret = new ServicosExpedicaoReturn() { State = States.Ok };
            try
            {
                if (request == null) throw new Exception("Pedido Inválido");
                if (request.Utilizador == null) throw new Exception("Utilizador Inválido");
                if (string.IsNullOrEmpty(request.CodigoPostalOrigem)) throw new Exception("Código Postal de Origem Inválido");
                if (string.IsNullOrEmpty(request.PaisOrigem)) throw new Exception("País de Origem Inválido");
                if (string.IsNullOrEmpty(request.CodigoPostalDestino)) throw new Exception("Código Postal de Destino Inválido");
                if (string.IsNullOrEmpty(request.PaisDestino)) throw new Exception("País de Destino Inválido");

                gestUsers.Validate(request.Utilizador);
                // The last argument is passed as an empty string.
                var servicos = bllServicos.ServicosPaisCodigoPostal(request.PaisOrigem,
                    request.PaisDestino, request.Utilizador.Username, request.CodigoPostalOrigem, request.CodigoPostalDestino, "");
                // A null result leaves ret.Servicos unset while State stays Ok. Each service is
                // reduced to its code and name.
                if (servicos != null)
                    ret.Servicos = servicos.Select(x => new Integration.WebService.Models.Servico { servico = x.Servico, nome = x.Nome }).ToList();

            }
            catch (Exception ex)
            {
                ret.State = States.NOK;
                ret.Message = ex.Message;
            }

            return ret;
        }

        /// <summary>
        /// Closes the day for the authenticated user and returns that day's closing report. The
        /// report is taken for DateTime.Now on the server.
        /// </summary>
        [WebMethod]
        public FechoDiaReturn FecharDia(FechoDiaRequest Pedido)
        {
            FechoDiaReturn ret = new FechoDiaReturn() { State = States.Ok };
            try
            {
                if (Pedido == null) throw new Exception("Pedido Inválido");
                if (Pedido.Utilizador == null) throw new Exception("Utilizador Inválido");

                var user = gestUsers.Validate(Pedido.Utilizador);
                // The username is passed for both parameters of Fechar_Dia. The report must come
                // after this call so that it covers the day just closed.
                bllCartas_Porte.Fechar_Dia(Pedido.Utilizador.Username, Pedido.Utilizador.Username);
                var report = bllCartas_Porte.FechoDiaReport(DateTime.Now, user);
                ret.Report = new LabelReturn() { Formato = report.Format, base64Label = report.File };

            }
            catch (Exception ex)
            {
                ret.State = States.NOK;
                ret.Message = ex.Message;
            }

            return ret;
        }

        /// <summary>
        /// Returns the closing report for a given day without closing anything. Dia is required.
        /// </summary>
        [WebMethod]
        public FechoDiaReturn FechoDiaReport(FechoDiaRequest Pedido)
        {
            FechoDiaReturn ret = new FechoDiaReturn() { State = States.Ok };
            try
            {
                if (Pedido == null) throw new Exception("Pedido Inválido");
                if (Pedido.Utilizador == null) throw new Exception("Utilizador Inválido");
                if (!Pedido.Dia.HasValue) throw new Exception("Dia de fecho inválido");

                var user = gestUsers.Validate(Pedido.Utilizador);
                // Uses the user object returned by Validate, the same way FecharDia does.
                var report = bllCartas_Porte.FechoDiaReport(Pedido.Dia.Value, user);
                ret.Report = new LabelReturn() { Formato = report.Format, base64Label = report.File };

            }
            catch (Exception ex)
            {
                ret.State = States.NOK;
                ret.Message = ex.Message;
            }

            return ret;
        }

        #endregion

    }
}
