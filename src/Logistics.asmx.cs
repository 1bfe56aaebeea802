using BLL;
using BLL.Logistica;
using Classes;
using Classes.Logistica;
using Integration.WebService.DataMapper;
using Integration.WebService.Models;
using System;
using System.Collections.Generic;
using System.Web.Services;
using Integration.Fornecedores.UPS;
using Integration.WebService.Returns;

namespace Integration.WebService
{
    /// <summary>
    /// Summary description for Logistics
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class Logistics : System.Web.Services.WebService
    {
        /// <summary>
        /// Every method below validates credentials first, does its work, then turns any exception
        /// into State NOK with the exception message. Failures therefore reach callers as data, not
        /// as SOAP faults.
        /// </summary>
        [WebMethod]
        /// <summary>
        /// Efetua o Login do utilizador, caso seja possível valida a sua password e username na BD, se tudo correr bem o utilizador fica armazenado em cache
        /// </summary>
        /// <param name="Utilizador">Objecto User</param>
        /// <returns>LoginReturn</returns>
        public LoginReturn Login(User Utilizador)
        {
            LoginReturn result = new LoginReturn();
            try
            {
                // The returned user is not used. Success means the credentials matched either the
                // database or a cached login less than five minutes old.
                clsUtilizadores user = gestUsers.Validate(Utilizador);
                result.State = States.Ok;
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }
            return result;
        }

        [WebMethod]
        /// <summary>
        /// Finalizar um pedido de expedição previamente dado entrada
        /// </summary>
        /// <param name="Utilizador">Objecto User</param>
        /// <param name="PedidoExpedicao">Número do Pedido de Expedição a finalizar</param>
        /// <returns>Return</returns>
        public Return FinalizarPedidoExpedicao(User Utilizador, long PedidoExpedicao)
        {
            Return result = new Return();
            try
            {
                clsUtilizadores user = gestUsers.Validate(Utilizador);

                throw new NotSupportedException();
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }

            return result;
        }

        [WebMethod]
        /// <summary>
        /// Devolve um pedido de expedição, caso já tenha carta de porte criada ou não necessite de expedição
        /// </summary>
        /// <param name="Utilizador">Objecto User</param>
        /// <param name="PedidoExpedicao">Número do Pedido de Expedição</param>
        /// <returns>getPedidoExpedicaoReturn</returns>
        public getPedidoExpedicaoReturn getPedidoExpedicao(User Utilizador, long PedidoExpedicao)
        {
            getPedidoExpedicaoReturn result = new getPedidoExpedicaoReturn();
            try
            {
                // Any call here needs valid credentials before the order is read.
                clsUtilizadores user = gestUsers.Validate(Utilizador);
                result.Pedido = bllPedidos_Expedicao.Ficha(PedidoExpedicao);
                // A found order must have a waybill or be flagged as needing no shipment. If Ficha
                // returns null, the call still returns Ok with Pedido null.
                if (result.Pedido != null && (!result.Pedido.Carta_Porte.HasValue && !result.Pedido.SemExpedicao))
                    throw new Exception("O pedido ainda não tem carta de porte criada!");
                else
                    result.State = States.Ok;
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }

            return result;
        }

        [WebMethod]
        /// <summary>
        /// Devolve a lista de posições logísticas
        /// </summary>
        /// <param name="Utilizador">Objecto User</param>
        /// <returns>getPosicoesLogisticasReturn</returns>
        public getPosicoesLogisticasReturn getPosicoesLogisticas(User Utilizador)
        {
            getPosicoesLogisticasReturn result = new getPosicoesLogisticasReturn();
            try
            {
                clsUtilizadores user = gestUsers.Validate(Utilizador);
                // Returns the full position list, not filtered by the caller.
                result.Posicoes = bllPosicoes_Logisticas.Lista();
                result.State = States.Ok;
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }

            return result;
        }

        [WebMethod]
        /// <summary>
        /// Assoca uma caixa pedida no pedido de expedição, caso exista.
        /// </summary>
        /// <param name="Utilizador">Objecto User</param>
        /// <param name="PedidoExpedicao">Guid com Pedido de Expedição</param>
        /// <param name="Barcode">String com a Barcode de quem fez a leitura da etiqueta da caixa</param>
        /// <param name="Carta_Porte">String com o número da Carta de Porte</param>
        /// <returns>RegistarCaixaReturn</returns>
        public RegistarCaixaReturn RegistarCaixa(User Utilizador, Guid PedidoExpedicao, string Barcode, string Carta_Porte)
        {
            RegistarCaixaReturn result = new RegistarCaixaReturn();
            try
            {
                // Only the credentials gate this call. The validated user is not passed to
                // RegistarCaixa.
                clsUtilizadores user = gestUsers.Validate(Utilizador);

                // The order is identified by Guid here, while getPedidoExpedicao takes a long
                // number.
                result.Caixa = bllPedidos_Expedicao.RegistarCaixa(PedidoExpedicao, Barcode, Carta_Porte);
                result.State = States.Ok;
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }
            return result;
        }

        [WebMethod]
        /// <summary>
        /// Regista a posição logística de uma caixa na zona logística.
        /// </summary>
        /// <param name="Utilizador">Objecto User</param>
        /// <param name="Barcode">String com a Barcode de quem fez a leitura da etiqueta da caixa</param>
        /// <param name="PosicaoLogistica">String com o código da posição logística no formato A-1-4-C-1-2</param>
        /// <returns>Return</returns>
        public Return RegistarCaixaPosicao(User Utilizador, string Barcode, string PosicaoLogistica)
        {
            Return result = new Return();
            try
            {
                clsUtilizadores user = gestUsers.Validate(Utilizador);
                // The position string goes through untouched. Any format checking happens in
                // RegistarPosicaoLogistica.
                bllCaixas.RegistarPosicaoLogistica(Barcode, PosicaoLogistica);
                result.State = States.Ok;
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }

            return result;
        }

        [WebMethod]
        /// <summary>
        /// Altera o estado da caixa para Picada, remove a sua ligação à linha do pedido de expedição para puder ser "reutilizada"
        /// </summary>
        /// <param name="Utilizador">Objecto User</param>
        /// <param name="Barcode">String com a Barcode de quem fez a leitura da etiqueta da caixa</param>
        /// <returns>Return</returns>
        public Return PicarCaixa(User Utilizador, string Barcode)
        {
            Return result = new Return();

            try
            {
                clsUtilizadores user = gestUsers.Validate(Utilizador);
                // Only the barcode identifies the box. The validated user is not passed on.
                bllCaixas.PicarCaixa(Barcode);
                result.State = States.Ok;
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }
            return result;
        }

        [WebMethod]
        /// <summary>
        /// Registo de entrada logistica de uma caixa, passando o estado a Disponivel, dando-lhe uma posição logística pré-definida e associando as suas linhas de picagem
        /// </summary>
        /// <param name="Utilizador">Objecto User</param>
        /// <param name="PackingList">Packing List sem string de traço, exemplo: 1596356250</param>
        /// <param name="PosicaoLogistica">String com o código da posição logística no formato A14C12</param>
        /// <param name="Barcode">String com a Barcode de quem fez a leitura da etiqueta da caixa exemplo: 3650010966715RQ0000</param>
        /// <returns>Return</returns>
        public Return InserirCaixaBarcode(User Utilizador, string PackingList, string PosicaoLogistica, string Barcode)
        {
            Return result = new Return();

            try
            {
                clsUtilizadores user = gestUsers.Validate(Utilizador);
                // Arguments go through in the same order as this method's parameters. All three
                // are strings, so a swapped order would still compile.
                bllCaixas.InserirCaixaBarcode(PackingList, PosicaoLogistica, Barcode);
                result.State = States.Ok;
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }

            return result;
        }

        [WebMethod]
        /// <summary>
        /// Finalizar uma packing list, caso o ultimo barcode seja colocado muda automaticamente a razão estado caso todas as caixas estejam num estado favorável para o fazer
        /// </summary>
        /// <param name="Utilizador">Objecto User</param>
        /// <param name="PackingList">Packing List sem string de traço, exemplo: 1596356250</param>
        /// <param name="Barcode">String com a Barcode de quem fez a leitura da etiqueta da caixa exemplo: 3650010966715RQ0000</param>
        /// <returns>Return</returns>
        public Return FinalizarPackingList(User Utilizador, string PackingList, string Barcode)
        {
            Return result = new Return();
            try
            {
                clsUtilizadores user = gestUsers.Validate(Utilizador);
                // Any change to the packing list's state happens inside FinalizarPackingList. This
                // method only reports Ok or NOK.
                bllCaixas.FinalizarPackingList(PackingList, Barcode);
                result.State = States.Ok;
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }

            return result;
        }

        [WebMethod]
        /// <summary>
        /// Devolve as posições de uma localizador em especifico
        /// </summary>
        /// <param name="Utilizador">Objecto User</param>
        /// <param name="Cliente">Cliente cujo o localizador pertence</param>
        /// <param name="Localizador">Localizador que a ser consultado, exemplo, F162117006</param>
        /// <returns>getPosicoesLogisticasReturn</returns>
        public getPosicoesLogisticasReturn LocalizadorPosicoes(User Utilizador, string Cliente, string Localizador)
        {
            getPosicoesLogisticasReturn result = new getPosicoesLogisticasReturn();
            try
            {
                clsUtilizadores user = gestUsers.Validate(Utilizador);
                // Cliente comes from the request, not from the validated user record.
                result.Posicoes = bllCaixas.LocalizadorPosicoes(Cliente, Localizador);
                result.State = States.Ok;
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }
            return result;
        }

        [WebMethod]
        /// <summary>
        /// Devolve as posições de uma localizador em qual uma caixa está associada
        /// </summary>
        /// <param name="Utilizador">Objecto User</param>
        /// <param name="BarCode">BarCode a ser consultada, exemplo: 3650010CC13408RQ0000</param>
        /// <returns>getPosicoesLogisticasReturn</returns>
        public getPosicoesLogisticasReturn CaixaLocalizadorPosicoes(User Utilizador, string BarCode)
        {
            getPosicoesLogisticasReturn result = new getPosicoesLogisticasReturn();
            try
            {
                clsUtilizadores user = gestUsers.Validate(Utilizador);
                // The box's locator is resolved from the barcode alone.
                result.Posicoes = bllCaixas.CaixaLocalizadorPosicoes(BarCode);
                result.State = States.Ok;
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }
            return result;
        }

        [WebMethod]
        /// <summary>
        /// Devolve as Empresas Ativas
        /// </summary>
        /// <param name="Utilizador">Objecto User</param>
        /// <returns>EmpresasReturn</returns>
        public EmpresasReturn ListaEmpresas(User Utilizador)
        {
            // State starts as Ok and is overwritten only when an exception is caught.
            EmpresasReturn result = new EmpresasReturn { State = States.Ok };
            try
            {
                clsUtilizadores user = gestUsers.Validate(Utilizador);
                // Only active companies, mapped to the service's own Empresa type.
                result.empresas = EmpresasHelper.ListaclsEmpresasToListaEmpresa(bllEmpresas.ListaAtivas());
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }
            return result;
        }

        [WebMethod]
        /// <summary>
        /// Devolve as Sessoes de picagem de uma determinada empresa ATENÇÃO a chave utilizador.filial
        /// </summary>
        /// <param name="Utilizador">Objecto User</param>
        /// <param name="empresa">código de uma empresa</param>
        /// <returns>ListaSessaoPicagemReturn</returns>
        public ListaSessaoPicagemReturn ListaSessaoPicagem(User Utilizador, string empresa)
        {
            ListaSessaoPicagemReturn result = new ListaSessaoPicagemReturn { State = States.Ok };
            try
            {
                clsUtilizadores user = gestUsers.Validate(Utilizador);
                // The branch comes from the validated user record, not from the request, so the
                // listed sessions always belong to the caller's branch.
                result.sessoes = SessoesPicagem.Lista(empresa, user.Filial);
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }
            return result;
        }

        [WebMethod]
        /// <summary>
        /// Inserir uma sessão de picagem
        /// </summary>
        /// <param name="Utilizador">Objecto User</param>
        /// <param name="Empresa">código de uma empresa</param>
        /// <returns>SessaoPicagemReturn</returns>
        public SessaoPicagemReturn InserirSessaoPicagem(User Utilizador, string Empresa)
        {
            SessaoPicagemReturn result = new SessaoPicagemReturn { State = States.Ok };
            try
            {
                clsUtilizadores user = gestUsers.Validate(Utilizador);

                // Checked after Validate, so bad credentials are reported before a missing
                // company.
                if (string.IsNullOrEmpty(Empresa))
                    throw new Exception("Empresa Inválida");

                // Operador is the username exactly as sent. The cache lookup ignores case, but
                // this value keeps the caller's casing.
                var session = new SessaoPicagem
                {
                    Empresa = Empresa
                    ,Operador = Utilizador.Username
                };

                SessoesPicagem.Inserir(session);

                result.sessao = session;
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }
            return result;
        }


        [WebMethod]
        /// <summary>
        /// Inserir uma leitura a uma sessão de picagem
        /// </summary>
        /// <param name="Utilizador">Objecto User</param>
        /// <param name="picagens">lista de picagens com referencia de sessão de picagens</param>
        /// <returns>SessaoPicagemLeiturasReturn</returns>
        public SessaoPicagemLeiturasReturn InserirPicagem(User Utilizador, List<Picagem> picagens)
        {
            SessaoPicagemLeiturasReturn result = new SessaoPicagemLeiturasReturn { State = States.Ok };
            try
            {
                clsUtilizadores user = gestUsers.Validate(Utilizador);

                // Only a null list is rejected. An empty list still goes to InserirLeituras.
                if (picagens == null)
                    throw new Exception("Picagens Inválidas");
                
                // Per-reading failures come back in Erros while State stays Ok. Only an exception
                // makes the call NOK.
                result.Erros = SessoesPicagem.InserirLeituras(picagens);

            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }
            return result;
        }

        [WebMethod]
        /// <summary>
        /// Devolve as cartas de porte em falta verificar
        /// </summary>
        /// <param name="Utilizador">Objecto User</param>
        /// <param name="Empresa">Empresa das cartas de porte a serem devolvidas</param>
        /// <returns>ListaEmFaltaVerificarReturn</returns>
        public ListaEmFaltaVerificarReturn ListaEmFaltaVerificar(User Utilizador, string Empresa)
        {
            ListaEmFaltaVerificarReturn result = new ListaEmFaltaVerificarReturn { State = States.Ok };
            try
            {
                clsUtilizadores user = gestUsers.Validate(Utilizador);

                // Both null and empty company codes are rejected before the query.
                if (string.IsNullOrEmpty(Empresa))
                    throw new Exception("Empresa Inváida");

                // The day is always the server's current date and the branch is the caller's. The
                // client chooses neither.
                result.CartasPorte = bllCartas_Porte.Lista_Em_Falta_Verificar_2(Empresa, user.Filial, DateTime.Now);
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }
            return result;
        }

        [WebMethod]
        /// <summary>
        /// Regista as dimensões das encomendas nas cartas de porte
        /// </summary>
        /// <param name="pedido">AuditoriaVolumeRequest</param>
        /// <returns>Return</returns>
        public Return AuditarVolume(AuditoriaVolumeRequest pedido)
        {
            Return result = new Return { State = States.Ok };
            try
            {
                // Checked before Validate because the credentials live inside the request itself.
                if (pedido == null)
                    throw new Exception("Pedido inválido");
                clsUtilizadores user = gestUsers.Validate(pedido.Utilizador);

                // Weight and dimensions pass through with no range check here, so zero or negative
                // values reach AuditarVolume unchanged.
                AuditoriaVolume auditoria = new AuditoriaVolume
                {
                    Altura = pedido.Altura,
                    Largura = pedido.Largura,
                    Comprimento = pedido.Comprimento,
                    Peso = pedido.Peso,
                    Barcode = pedido.Barcode,
                    Operador = pedido.Utilizador.Username
                };
                bllCartas_Porte.AuditarVolume(auditoria);
                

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
