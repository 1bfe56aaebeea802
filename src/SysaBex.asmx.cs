/*
 * Exposes SOAP methods for a client system: Criar submits shipment orders, and the others return
 * changes for a given date, namely waybill states, proof-of-delivery and delivery confirmation
 * URLs, routes, agencies and postcode-to-agency pairs. Each method follows the same path: it
 * builds a result with State Ok, validates the caller through gestUsers.Validate, calls a BLL
 * query, and copies each returned row into this service's own types. Any exception, from
 * validation or the query, is caught and turned into State NOK with the exception's message, so
 * failures reach the caller as a NOK result rather than a SOAP fault.
 */
using BLL;
using Classes;
using Integration.WebService.DataMapper;
using Integration.WebService.Models;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using Integration.WebService.Returns;
using Transportes.Global.Common;

namespace Integration.WebService
{
    /// <summary>
    /// Descrição resumida de SysaBex
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SysaBex : System.Web.Services.WebService
    {
        [WebMethod]
        public PedidosExpedicaoReturn Criar(PedidosExpedicaoRequest Pedido)
        {
            PedidosExpedicaoReturn result = new PedidosExpedicaoReturn();
            result.State = States.Ok;
            try
            {
                // The null check comes before Validate because Validate reads Pedido.Utilizador.
                if (Pedido == null)
                    throw new Exception("Pedido Inválido");

                // A failed login throws here, so the reply is NOK and no orders are mapped or
                // inserted.
                clsUtilizadores user = gestUsers.Validate(Pedido.Utilizador);

                if (Pedido.Utilizador == null)
                    throw new Exception("Utilizador Inválido");
                // An empty or missing list is rejected before anything is mapped or inserted.
                if (Pedido.Expedicoes == null || Pedido.Expedicoes.Count == 0)
                    throw new Exception("Pedidos Expedição Inválidos");

                //Mapeamento dos Pedidos de Expedição
                List<PedidoCartaPorte> pedidos = new List<PedidoCartaPorte>();
                // Each order is copied field by field into a PedidoCartaPorte; Cliente comes from
                // the request's username rather than from any order field, so one call always
                // files all its orders under the caller.
                Pedido.Expedicoes.ForEach(umPedido =>
                {
                    PedidoCartaPorte lista = new PedidoCartaPorte
                    {
                        Cliente = Pedido.Utilizador.Username,
                        CartaPorte = umPedido.CartaPorte,
                        Referencia = umPedido.Referencia,
                        Servico = umPedido.Servico,
                        MoradaRemetente = umPedido.MoradaRemetente,
                        MoradaDestinatario = umPedido.MoradaDestinatario,
                        COD = umPedido.COD,
                        DAC = umPedido.DAC,
                        Observacoes = umPedido.Observacoes,
                        TipoPacote = umPedido.TipoPacote,
                        DescricaoVolumes = umPedido.DescricaoVolumes,
                        NCaixas = umPedido.NCaixas,
                        PesoTotal = umPedido.PesoTotal,
                        Comprimento = umPedido.Comprimento,
                        Largura = umPedido.Largura,
                        Altura = umPedido.Altura,
                    };
                    pedidos.Add(lista);
                });
                // All mapped orders go to the BLL in one call after the loop, so nothing is
                // inserted unless every order was mapped; the result carries only State and
                // Message.
                PedidosCartaPorte.Inserir(pedidos);

            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }
            return result;
        }


        [WebMethod]
        public CartasPorteEstadosReturn CartasPorteEstados(AtualizacoesRequest Pedido)
        {
            CartasPorteEstadosReturn result = new CartasPorteEstadosReturn();
            // Each update method sets Ok up front; only the catch block changes it.
            result.State = States.Ok;
            try
            {
                clsUtilizadores user = gestUsers.Validate(Pedido.Utilizador);
                // Only the caller's username and Pedido.Data are passed, so the BLL query decides
                // which state changes belong to this client and date.
                List<clsCP_Estados> estados = bllCartas_Porte.ListaAtualizacaoEstados(Pedido.Utilizador.Username, Pedido.Data);
                
                // Estados stays null, not empty, when the query returns null or no rows, while
                // State remains Ok.
                if (estados != null && estados.Count > 0)
                {
                    result.Estados = new List<CartaPorteEstado>();
                    estados.ForEach(estado => {
                        // The waybill identifier is built by appending Carta_Porte directly to
                        // Serie, with no separator.
                        result.Estados.Add(new CartaPorteEstado {
                            cartaporte = estado.Serie + estado.Carta_Porte,
                            observacoes = estado.Observacoes,
                            estado = estado.Estado,
                            data = estado.Data
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }
            return result;
        }

        [WebMethod]
        public CartasPortePODsReturn CartasPortePODs(AtualizacoesRequest Pedido)
        {
            CartasPortePODsReturn result = new CartasPortePODsReturn();
            result.State = States.Ok;
            try { 
                clsUtilizadores user = gestUsers.Validate(Pedido.Utilizador);
                // Same pattern as CartasPorteEstados: the username and date select the rows, and
                // PODs stays null when there are none.
                List<ItemURL> PODs = bllCartas_Porte.ListaAtualizacaoPODs(Pedido.Utilizador.Username, Pedido.Data);
                if (PODs != null && PODs.Count > 0)
                {
                    result.PODs = new List<CartaPortePOD>();
                    PODs.ForEach(pod =>
                    {
                        // Each ItemURL maps one to one, keeping its URL value as given.
                        result.PODs.Add(new CartaPortePOD
                        {
                            cartaporte = pod.CartaPorte,
                            url = pod.URL,
                            data = pod.Data
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }
            return result;
        }

        [WebMethod]
        public CartasPorteDACsReturn CartasPorteDACs(AtualizacoesRequest Pedido)
        {
            CartasPorteDACsReturn result = new CartasPorteDACsReturn();
            result.State = States.Ok;
            try
            {
                clsUtilizadores user = gestUsers.Validate(Pedido.Utilizador);
                // DAC rows come back as the same ItemURL type as PODs and are copied with the same
                // three fields.
                List<ItemURL> DACs = bllCartas_Porte.ListaAtualizacaoDACs(Pedido.Utilizador.Username, Pedido.Data);
                if (DACs != null && DACs.Count > 0)
                {
                    result.DACs = new List<CartaPorteDAC>();
                    DACs.ForEach(pod =>
                    {
                        result.DACs.Add(new CartaPorteDAC
                        {
                            cartaporte = pod.CartaPorte,
                            url = pod.URL,
                            data = pod.Data
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }
            return result;
        }

        [WebMethod]
        public RotasReturn Rotas(AtualizacoesRequest Pedido)
        {
            RotasReturn result = new RotasReturn();
            result.State = States.Ok;
            try
            {
                clsUtilizadores user = gestUsers.Validate(Pedido.Utilizador);

                // Routing data is selected by date only; the validated user gates access but does
                // not filter the rows.
                List<TransportaRouting> rotas = BLL.Routing.ListaAtualizacaoRouting(Pedido.Data);
                if (rotas != null && rotas.Count > 0)
                {
                    result.Rotas = new List<Rota>();
                    rotas.ForEach(rota =>
                    {
                        // RouteCode becomes rota; no length or format check is applied to any
                        // field here.
                        result.Rotas.Add(new Rota { pais = rota.Pais, codigopostal = rota.CodigoPostal, rota = rota.RouteCode, data = rota.Data });
                    });
                }
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }
            return result;
        }

        [WebMethod]
        public AgenciasReturn Agencias(AtualizacoesRequest Pedido)
        {
            AgenciasReturn result = new AgenciasReturn();
            result.State = States.Ok;
            try
            {
                clsUtilizadores user = gestUsers.Validate(Pedido.Utilizador);

                // Agency data is selected by date only, like Rotas, and Agencias stays null when
                // empty.
                List<EnvialiaAgencia> Agencias = BLL.Routing.ListaAtualizacaoEnvialiaAgencias(Pedido.Data);
                if (Agencias != null && Agencias.Count > 0)
                {
                    result.Agencias = new List<Agencia>();
                    Agencias.ForEach(agencia =>
                    {
                        // Each EnvialiaAgencia maps Agencia to codigo, Nome to nome, Rota to rota
                        // and Data to data.
                        result.Agencias.Add(new Agencia { codigo = agencia.Agencia, nome = agencia.Nome, rota = agencia.Rota, data = agencia.Data });
                    });
                }
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }
            return result;
        }

        [WebMethod]
        public CodigosPostaisAgenciasReturn CodigosPostaisAgencias(AtualizacoesRequest Pedido)
        {
            CodigosPostaisAgenciasReturn result = new CodigosPostaisAgenciasReturn();
            result.State = States.Ok;
            try
            {
                clsUtilizadores user = gestUsers.Validate(Pedido.Utilizador);
                // Postcode-to-agency rows are also selected by date only.
                List<EnvialiaCodigoPostalAgencia> Agencias = BLL.Routing.ListaAtualizacaoEnvialiaCodigosPostaisAgencias(Pedido.Data);
                if (Agencias != null && Agencias.Count > 0)
                {
                    result.CodigosPostaisAgencias = new List<CodigoPostalAgencia>();
                    Agencias.ForEach(cp =>
                    {
                        // Only four-character postcodes are kept: "2040" passes, while "2040001"
                        // or "2040-001" are dropped from the reply.
                        if (cp.CodigoPostal.Length == 4)
                            result.CodigosPostaisAgencias.Add(new CodigoPostalAgencia { codigopostal = cp.CodigoPostal, agencia = cp.Agencia, data = cp.Data });
                    });
                }
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }
            return result;
        }
    }
}
