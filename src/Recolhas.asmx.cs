/*
 * Exposes an ASMX operation that registers a pickup request. MarcarRecolha checks the request for
 * missing parts, validates the user through gestUsers.Validate, and copies the request into a
 * Classes.Recolha with one volume line. It then stores the pickup with BLL.Recolhas.Inserir and
 * returns the pickup number. Any failure, whether from the checks, validation or storage, is
 * reported through State NOK and the exception message rather than as a SOAP fault.
 */
using Classes;
using E1.Classes;
using Integration.WebService.Returns;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using System.Web.Script.Serialization;
using System.Web.Services;

namespace Integration.WebService
{
    /// <summary>
    /// Summary description for Recolhas
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class Recolhas : System.Web.Services.WebService
    {
        /// <summary>
        /// The null checks run in this order because each one dereferences what the previous check
        /// proved present. A missing part therefore yields a specific message instead of
        /// NullReferenceException text.
        /// </summary>
        [WebMethod]
        public PedidoRecolhaReturn MarcarRecolha(PedidoRecolhaRequest Pedido)
        {
            // Starts as Ok, and only the catch block changes State, so reaching the return without
            // an exception means success.
            PedidoRecolhaReturn Devolve = new PedidoRecolhaReturn()
            {
                State = States.Ok
            };

            try
            {
                // Verificar se o objeto do pedido está preenchido
                if (Pedido == null) throw new Exception("Pedido Inválido");
                // Verificar se o utilizador está preenchido
                if (Pedido.Utilizador == null) throw new Exception("Utilizador Inválido");
                // Verificar se recebemos uma recolha
                if (Pedido.Recolha == null) throw new Exception("Recolha Inválida");
                // Verificar se enviaram a morada de entrega
                if (Pedido.Recolha.MoradaEntrega == null) throw new Exception("Morada de entrega inválida");
                // Verificar se enviaram a morada de recolha
                if (Pedido.Recolha.MoradaRecolha == null) throw new Exception("Morada de recolha inválida");

                // Runs after the shape checks and before anything is built, so a rejected user
                // stops the call with nothing stored.
                gestUsers.Validate(Pedido.Utilizador);

                // Cliente comes from the validated username, not from the pickup data. When
                // DataRecolha is null, the requested date becomes now plus one day at the same
                // time of day; a request at 15:30 on a Monday asks for 15:30 on Tuesday.
                Classes.Recolha r = new Classes.Recolha
                {
                    Cliente = Pedido.Utilizador.Username,
                    Referencia = Pedido.Recolha.Referencia,
                    DataRecolhaPedida = Pedido.Recolha.DataRecolha != null ? (DateTime)Pedido.Recolha.DataRecolha : DateTime.Now.AddDays(1),
                    Servico = Pedido.Recolha.Servico,
                    TipoPacote = Pedido.Recolha.TipoPacote,
                    DescricaoVolumes = Pedido.Recolha.DescricaoVolumes,
                    NCaixas = Pedido.Recolha.NCaixas,
                    Comprimento = Pedido.Recolha.Comprimento,
                    Largura = Pedido.Recolha.Largura,
                    Altura = Pedido.Recolha.Altura,
                    Peso = Pedido.Recolha.PesoTotal,
                    Observacoes = Pedido.Recolha.Observacoes,
                    MoradaEntrega = Pedido.Recolha.MoradaEntrega,
                    MoradaRecolha = Pedido.Recolha.MoradaRecolha,
                    Tipo = RecolhaTipos.Normal
                };

                // A single volume line is built from the pickup-level fields, so NCaixas, the
                // dimensions and PesoTotal appear both on the pickup and on this line.
                r.Volumes = new List<RecolhaVolume>
                {
                    new RecolhaVolume
                    {
                        Tipo = 1,
                        Tipo_Pacote = Pedido.Recolha.TipoPacote,
                        Volumes = Pedido.Recolha.NCaixas,
                        Comprimento = Pedido.Recolha.Comprimento,
                        Largura = Pedido.Recolha.Largura,
                        Altura = Pedido.Recolha.Altura,
                        Peso = Pedido.Recolha.PesoTotal
                    }
                };
                BLL.Recolhas.Inserir(r);

                // Read from r after Inserir returns, so the reply carries whatever r.Recolha holds
                // at that point.
                Devolve.PedidoRecolhaNumero = r.Recolha;
            }
            catch (Exception E)
            {
                // Exceptions from the checks, Validate or Inserir all land here. The caller sees
                // NOK with E.Message, and PedidoRecolhaNumero stays null.
                Devolve.State = States.NOK;
                Devolve.Message = E.Message;
            }

            return Devolve;
        }
    }
}
