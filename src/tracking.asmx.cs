/*
 * Exposes shipment tracking and change-feed operations as ASMX web methods. Tracking and
 * TrackingAWB look up a consignment's status history by client plus either a reference or an AWB.
 * For delivered events they download the proof-of-delivery image and embed it as base64. Their
 * attributes allow calls over HTTP GET with JSON replies. CartasPorteEstados, CartasPortePODs and
 * CartasPorteDACs validate the caller, then list status, POD or DAC entries for that user and the
 * request's Data, passing URLs through without downloading them. Every method reports failures
 * through State NOK and the exception message.
 */
using Classes;
using E1.Classes;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Script.Serialization;
using System.Web.Services;

namespace Integration.WebService
{
    /// <summary>
    /// Summary description for tracking
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class tracking : System.Web.Services.WebService
    {
        /// <summary>
        /// No user is validated here; only Cliente and Referencia reach the lookup.
        /// </summary>
        [WebMethod]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public TrackingReturn Tracking(string Cliente, string Referencia)
        {
            TrackingReturn Devolve = new TrackingReturn();

            try
            {
                List<clsCP_Estados> Estados = BLL.bllCartas_Porte.TrackingClienteReferencia(Cliente, Referencia);

                // A null or empty result ends the call early with NOK and a not-found message,
                // leaving Estados null.
                if (Estados == null || Estados.Count == 0)
                {
                    Devolve.State = States.NOK;
                    Devolve.Message = "Carta de porte não encontrada";
                    return Devolve;
                }

                Devolve.Estados = new List<TrackingState>();
                // One HttpClient serves every download in the loop and is disposed when the loop
                // ends.
                using (HttpClient httpClient = new HttpClient())
                {
                    foreach (clsCP_Estados estado in Estados)
                    {
                        TrackingState trackingstate = new TrackingState();
                        // Events are copied in the order the lookup returns them. A delivered
                        // event gets Observacoes and, when Prova_Entrega holds a URL, a POD. The
                        // two states tested further down keep Observacoes without a POD, and every
                        // other state keeps only Estado and Data.
                        if (estado.Estado == "Entregue")
                        {
                            if (!string.IsNullOrEmpty(estado.Prova_Entrega))
                            {
                                try
                                {
                                    // Blocks the request until the image bytes arrive. The base64
                                    // text is about a third larger than the image, so 30,000 bytes
                                    // become 40,000 characters.
                                    byte[] image =
                                    httpClient.GetByteArrayAsync(estado.Prova_Entrega).ConfigureAwait(false).GetAwaiter().GetResult();
                                    Devolve.Estados.Add(new TrackingState()
                                    {
                                        Estado = estado.Estado,
                                        Data = estado.Data,
                                        Observacoes = estado.Observacoes,
                                        POD = Convert.ToBase64String(image)
                                    });
                                }
                                catch
                                {
                                    // A failed download does not fail the call. The event is still
                                    // added, with POD set to a fixed error text instead of image
                                    // data, so POD is not always valid base64.
                                    trackingstate.Estado = estado.Estado;
                                    trackingstate.Data = estado.Data;
                                    trackingstate.Observacoes = estado.Observacoes;
                                    trackingstate.POD = "Erro ao obter imagem POD";
                                    Devolve.Estados.Add(trackingstate);
                                }
                            }
                            else Devolve.Estados.Add(new TrackingState()
                            {
                                Estado = estado.Estado,
                                Data = estado.Data,
                                Observacoes = estado.Observacoes
                            });

                        }
                        else if (estado.Estado == "Pronta Para Levantamento Em Posto" || estado.Estado == "Entrega Não Conseguida")
                        {
                            // These states carry Observacoes but never a POD, even if
                            // Prova_Entrega is set.
                            Devolve.Estados.Add(new TrackingState()
                            {
                                Estado = estado.Estado,
                                Data = estado.Data,
                                Observacoes = estado.Observacoes
                            });
                        }
                        else
                        {
                            // Observacoes is deliberately left out for all remaining states, so
                            // callers get only the state name and its date.
                            Devolve.Estados.Add(new TrackingState()
                            {
                                Estado = estado.Estado,
                                Data = estado.Data
                            });
                        }

                    }
                }
            }
            catch (Exception E)
            {
                Devolve.State = States.NOK;
                Devolve.Message = E.Message;
            }

            return Devolve;
        }

        /// <summary>
        /// Applies the same per-state rules as Tracking, but the lookup goes through
        /// TrackingClienteAWB using Cliente and AWB.
        /// </summary>
        [WebMethod]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public TrackingReturn TrackingAWB(string Cliente, string AWB)
        {
            TrackingReturn Devolve = new TrackingReturn();

            try
            {
                List<clsCP_Estados> Estados = BLL.bllCartas_Porte.TrackingClienteAWB(Cliente, AWB);

                // A null or empty result returns at once with NOK, and Estados stays null.
                if (Estados == null || Estados.Count == 0)
                {
                    Devolve.State = States.NOK;
                    Devolve.Message = "Carta de porte não encontrada";
                    return Devolve;
                }

                Devolve.Estados = new List<TrackingState>();
                using (HttpClient httpClient = new HttpClient())
                {
                    foreach (clsCP_Estados estado in Estados)
                    {
                        TrackingState trackingstate = new TrackingState();
                        if (estado.Estado == "Entregue")
                        {
                            if (!string.IsNullOrEmpty(estado.Prova_Entrega))
                            {
                                try
                                {
                                    // Blocks until the image arrives, and any exception from the
                                    // download falls to the catch below instead of the outer
                                    // handler.
                                    byte[] image =
                                    httpClient.GetByteArrayAsync(estado.Prova_Entrega).ConfigureAwait(false).GetAwaiter().GetResult();
                                    Devolve.Estados.Add(new TrackingState()
                                    {
                                        Estado = estado.Estado,
                                        Data = estado.Data,
                                        Observacoes = estado.Observacoes,
                                        POD = Convert.ToBase64String(image)
                                    });
                                }
                                catch
                                {
                                    // The event is kept even when its image cannot be fetched, and
                                    // only POD signals the failure.
                                    trackingstate.Estado = estado.Estado;
                                    trackingstate.Data = estado.Data;
                                    trackingstate.Observacoes = estado.Observacoes;
                                    trackingstate.POD = "Erro ao obter imagem POD";
                                    Devolve.Estados.Add(trackingstate);
                                }
                            }
                            else Devolve.Estados.Add(new TrackingState()
                            {
                                Estado = estado.Estado,
                                Data = estado.Data,
                                Observacoes = estado.Observacoes
                            });

                        }
                        else if (estado.Estado == "Pronta Para Levantamento Em Posto" || estado.Estado == "Entrega Não Conseguida")
                        {
                            Devolve.Estados.Add(new TrackingState()
                            {
                                Estado = estado.Estado,
                                Data = estado.Data,
                                Observacoes = estado.Observacoes
                            });
                        }
                        else
                        {
                            // Every state other than the three named above drops Observacoes.
                            Devolve.Estados.Add(new TrackingState()
                            {
                                Estado = estado.Estado,
                                Data = estado.Data
                            });
                        }

                    }
                }
            }
            catch (Exception E)
            {
                Devolve.State = States.NOK;
                Devolve.Message = E.Message;
            }

            return Devolve;
        }

        /// <summary>
        /// Pedido.Utilizador is validated before any lookup, so an invalid user means no data is
        /// read. A null Pedido or Utilizador raises NullReferenceException, which the catch turns
        /// into NOK.
        /// </summary>
        [WebMethod]
        public CartasPorteEstadosReturn CartasPorteEstados(AtualizacoesRequest Pedido)
        {
            CartasPorteEstadosReturn result = new CartasPorteEstadosReturn
            {
                State = States.Ok
            };

            try
            {
                // Valida o utilizador
                gestUsers.Validate(Pedido.Utilizador);

                // Obtém os estados
                List<clsCP_Estados> estados = BLL.bllCartas_Porte.ListaAtualizacaoEstados(Pedido.Utilizador.Username, Pedido.Data);

                // With no updates the call still succeeds: State stays Ok and Estados stays null
                // rather than empty.
                if (estados != null && estados.Count > 0)
                {
                    result.Estados = new List<CartaPorteEstado>();
                    estados.ForEach(estado => 
                    {
                        // cartaporte joins Serie and the number as text; a Serie of "A" with
                        // Carta_Porte 123 gives "A123".
                        result.Estados.Add(new CartaPorteEstado()
                        {
                            cartaporte = estado.Serie + estado.Carta_Porte.ToString(),
                            observacoes = estado.Observacoes,
                            estado = estado.Estado,
                            data = estado.Data
                        });
                    });
                }
                
            }
            catch (Exception E)
            {
                // Any exception from validation, the lookup or the mapping ends up here. A partly
                // filled Estados list may remain on the reply alongside NOK.
                result.State = States.NOK;
                result.Message = E.Message;
            }

            return result;
        }

        /// <summary>
        /// Returns POD URLs as stored, without downloading them, unlike Tracking, which embeds the
        /// image bytes.
        /// </summary>
        [WebMethod]
        public CartasPortePODsReturn CartasPortePODs(AtualizacoesRequest Pedido)
        {
            CartasPortePODsReturn result = new CartasPortePODsReturn
            {
                State = States.Ok
            };

            try
            {
                // Valida o utilizador
                gestUsers.Validate(Pedido.Utilizador);

                // Obtém os PODs
                List<ItemURL> pods = BLL.bllCartas_Porte.ListaAtualizacaoPODs(Pedido.Utilizador.Username, Pedido.Data);

                // No entries leaves PODs null while State stays Ok.
                if (pods != null && pods.Count > 0)
                {
                    result.PODs = new List<CartaPortePOD>();
                    pods.ForEach(pod =>
                    {
                        result.PODs.Add(new CartaPortePOD()
                        {
                            cartaporte = pod.CartaPorte,
                            url = pod.URL,
                            data = pod.Data
                        });
                    });
                }

            }
            catch (Exception E)
            {
                result.State = States.NOK;
                result.Message = E.Message;
            }

            return result;
        }

        /// <summary>
        /// Same flow as CartasPortePODs, but the entries come from ListaAtualizacaoDACs and land in
        /// DACs.
        /// </summary>
        [WebMethod]
        public CartasPorteDACsReturn CartasPorteDACs(AtualizacoesRequest Pedido)
        {
            CartasPorteDACsReturn result = new CartasPorteDACsReturn
            {
                State = States.Ok
            };

            try
            {
                // Valida o utilizador
                gestUsers.Validate(Pedido.Utilizador);

                // Obtém os DACs
                List<ItemURL> pods = BLL.bllCartas_Porte.ListaAtualizacaoDACs(Pedido.Utilizador.Username, Pedido.Data);

                // No entries leaves DACs null while State stays Ok.
                if (pods != null && pods.Count > 0)
                {
                    result.DACs = new List<CartaPorteDAC>();
                    pods.ForEach(pod =>
                    {
                        result.DACs.Add(new CartaPorteDAC()
                        {
                            cartaporte = pod.CartaPorte,
                            url = pod.URL,
                            data = pod.Data
                        });
                    });
                }

            }
            catch (Exception E)
            {
                // Failures from validation or the DAC lookup are reported here as NOK with the
                // exception text.
                result.State = States.NOK;
                result.Message = E.Message;
            }

            return result;
        }
    }
}
