/*
 * Exposes HTTP endpoints over the BLL.Recolhas layer for the signed-in user. Each action starts
 * its return object as Ok and delegates to the business layer. Any exception, including the null
 * checks on request bodies, is caught and turned into State NOK with the exception message.
 * Failures therefore reach the client as a normal response body, not as an HTTP error status. The
 * two read actions run the same per-user query and differ only in how they map the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using Classes;
using Integration.WebService.Filters;
using Integration.WebService.Requests;
using Integration.WebService.Returns;
using Integration.WebService.DataMapper;

namespace Integration.WebService
{
    /// <summary>
    /// These attributes cover every action, and only the three listed roles pass authorization.
    /// Several actions read User.Identity.Name, so they depend on an authenticated principal being
    /// present.
    /// </summary>
    [Filters.IdentityBasicAuthentication]
    [Authorize(Roles = "Operador, Administrador, Estafeta")]
    public class RecolhasController : ApiController
    {
        public PedidoEstafetaRecolhasReturn Get()
        {
            PedidoEstafetaRecolhasReturn toReturn = new PedidoEstafetaRecolhasReturn();
            // State is set to Ok up front and only overwritten in the catch, so any run that
            // finishes the try reports Ok.
            toReturn.State = States.Ok;
            try
            {
                var db = BLL.Recolhas.getEstafetaRecolhas(this.User.Identity.Name);
                // Only the Recolha of each item returned for this user's name is sent back.
                toReturn.Recolhas = db.Select(r => r.Recolha).ToList();
            }
            catch (Exception e)
            {
                // Catching Exception here means business-layer errors are reported in the body
                // with their message, not as a failed request.
                toReturn.State = States.NOK;
                toReturn.Message = e.Message;
            }

            return toReturn;
        }

        /// <summary>
        /// This path is reachable only because WebApiConfig maps attribute routes. It runs the same
        /// query as Get but returns the RecolhasHelper simplified mapping instead of the raw
        /// Recolha objects.
        /// </summary>
        [Route("api/Recolhas/NovaseAlteradas")]
        public PedidoEstafetaRecolhasDataAlteracaoReturn GetAlteradas()
        {
            PedidoEstafetaRecolhasDataAlteracaoReturn toReturn = new PedidoEstafetaRecolhasDataAlteracaoReturn();
            toReturn.State = States.Ok;
            try
            {
                var db = BLL.Recolhas.getEstafetaRecolhas(this.User.Identity.Name);
                toReturn.Recolhas = RecolhasHelper.ListaRecolhaBaseToListaRecolhaSimples(db);
            }
            catch (Exception e)
            {
                toReturn.State = States.NOK;
                toReturn.Message = e.Message;
            }

            return toReturn;
        }

        public RecolhasDadosReturn Post([FromBody]RecolhasDadosRequest recolhas)
        {
            RecolhasDadosReturn toReturn = new RecolhasDadosReturn();
            toReturn.State = States.Ok;
            try
            {
                // A missing or unbindable body arrives as null. Throwing sends control to the
                // catch, so the client gets NOK with this message.
                if (recolhas == null)
                    throw new Exception("Dados inválidos");

                if (recolhas.recolhas == null)
                    throw new Exception("Recolhas Inválidas");

                // The submitted list and the caller's name go to the business layer together, and
                // its result is mapped back with RecolhasHelper.
                toReturn.recolhas = RecolhasHelper.ListaRecolhaBaseToListaRecolha(BLL.Recolhas.Lista(recolhas.recolhas, User.Identity.Name));

            }
            catch (Exception e)
            {
                toReturn.State = States.NOK;
                toReturn.Message = e.Message;
            }

            return toReturn;
        }
        [HttpPut]
        public Return Put([FromBody]RegistoRecolhaRequest recolhas)
        {
            Return toReturn = new Return();
            toReturn.State = States.Ok;
            try
            {
                if (recolhas == null)
                    throw new Exception("Dados inválidos");

                if (recolhas.Recolhas == null)
                    throw new Exception("Recolhas inválidas");

                // Unlike Post, no user name is passed here; only the list is handed over.
                BLL.Recolhas.RegistarRecolhas(recolhas.Recolhas);
            }
            catch (Exception e)
            {
                toReturn.State = States.NOK;
                toReturn.Message = e.Message;
            }

            return toReturn;
        }

        [Route("api/Recolhas/RegistarTransferenciasEstafeta")]
        [HttpPut]
        public Return RegistarTransferenciasEstafeta([FromBody]RegistarTransferenciasEstafeta transferencias)
        {
            Return toReturn = new Return();
            toReturn.State = States.Ok;
            try
            {
                if (transferencias == null)
                    throw new Exception("Dados inválidos");

                if (transferencias.transferencias == null)
                    throw new Exception("Recolhas inválidas");

                // Only null is rejected here; an empty transferencias list is passed on unchanged.
                BLL.Recolhas.TransferirRecolhas(transferencias.transferencias);
            }
            catch (Exception e)
            {
                toReturn.State = States.NOK;
                toReturn.Message = e.Message;
            }

            return toReturn;
        }

        [Route("api/Recolhas/RegistarLeituras")]
        [HttpPut]
        public Return RegistarLeituras([FromBody]List<string> recolhas)
        {
            Return toReturn = new Return();
            toReturn.State = States.Ok;
            try
            {
                if (recolhas == null)
                    throw new Exception("Dados inválidos");

                // The strings are passed as received, and an empty list is not rejected at this
                // level.
                BLL.Recolhas.RegistarLeitura(recolhas);
            }
            catch (Exception e)
            {

                toReturn.State = States.NOK;
                toReturn.Message = e.Message;
            }

            return toReturn;
        }
    }
}
