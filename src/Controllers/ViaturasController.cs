/*
 * Serves vehicle data to authenticated staff: it lists vehicles and fuel stations, and records
 * refuelling and vehicle-use entries through the static Viaturas business layer. Each action
 * starts its response as Ok and switches it to NOK with the exception message only when something
 * throws. Request bodies are checked only for null here; further validation is left to the
 * business layer.
 */
using BLL;
using Classes;
using Integration.WebService.Filters;
using Integration.WebService.Models;
using Integration.WebService.Returns;
using System;
using System.Linq;
using System.Security.Claims;
using System.Web.Http;

namespace Integration.WebService.Controllers
{
    /// <summary>
    /// Class-level authentication and authorization apply to every action; each action then narrows
    /// access to the three listed roles.
    /// </summary>
    [IdentityBasicAuthentication]
    [Authorize]
    public class ViaturasController : ApiController
    {
        [Authorize(Roles = "Operador, Administrador, Estafeta")]
        public ListaViaturasReturn Get()
        {
            // State is preset to Ok, so a null vehicle list still yields success with no vehicles.
            ListaViaturasReturn response = new ListaViaturasReturn() { State = States.Ok };

            try
            {
                var viaturas = Viaturas.Lista(true);
                
                if (viaturas != null)
                {
                    // Only plate, description and kilometres are copied into the API model.
                    response.viaturas = viaturas.Select(viatura => new Models.Viatura
                    {
                        Matricula = viatura.Matricula,
                        Descricao = viatura.Descricao,
                        KMs = viatura.KMs
                    }).ToList();
                }
            }
            catch (Exception exc)
            {
                response.State = States.NOK;
                response.Message = exc.Message;
            }

            return response;
        }

        [Authorize(Roles = "Operador, Administrador, Estafeta")]
        [Route("api/Viaturas/GetPostos")]
        public ListaPostosAbastecimentoReturn GetPostos()
        {
            ListaPostosAbastecimentoReturn response = new ListaPostosAbastecimentoReturn() { State = States.Ok };

            try
            {
                // The business-layer result is returned as is, without mapping.
                response.postos = Viaturas.ListaPostosAbastecimento();
            }
            catch (Exception exc)
            {
                response.State = States.NOK;
                response.Message = exc.Message;
            }

            return response;
        }

        [Authorize(Roles = "Operador, Administrador, Estafeta")]
        public Return Post([FromBody] RegistoAbastecimentoRequest registo)
        {
            Return response = new Return { State = States.Ok };

            try
            {
                if (registo == null)
                    throw new Exception("Registo do abastecimento Inválido");

                // The operator comes from the authenticated identity rather than the request body,
                // so the client cannot set it.
                var abast = new Classes.Abastecimento
                {
                    Viatura = registo.Viatura,
                    KMs = registo.KMs,
                    Valor = registo.Valor,
                    Litros = registo.Litros,
                    ValorAdBlue = registo.ValorAdBlue,
                    LitrosAdBlue = registo.LitrosAdBlue,
                    Posto = registo.Posto,
                    Operador = User.Identity.Name
                };

                // Any failure here is reported as NOK; whatever the business layer does before
                // throwing is not undone by this method.
                Viaturas.RegistarAbastecimento(abast);
            }
            catch (Exception exc)
            {
                response.State = States.NOK;
                response.Message = exc.Message;
            }

            return response;
        }

        [Authorize(Roles = "Operador, Administrador, Estafeta")]
        public Return Put([FromBody] RegistoAbastecimentosRequest lista)
        {
            Return response = new Return { State = States.Ok };

            try
            {
                if (lista == null)
                    throw new Exception("Lista de registos inválida");

                // The whole batch goes to the business layer in a single call, and a null
                // Abastecimentos collection is not rejected here.
                Viaturas.RegistarAbastecimentos(lista.Abastecimentos);
            }
            catch (Exception exc)
            {
                response.State = States.NOK;
                response.Message = exc.Message;
            }

            return response;
        }

        /// <summary>
        /// An explicit route, so this POST does not clash with Post on the default controller
        /// route.
        /// </summary>
        [Authorize(Roles = "Operador, Administrador, Estafeta")]
        [Route("api/Viaturas/RegistoUsoViaturas")]
        [HttpPost]
        public Return RegistoUsoViaturas([FromBody] RegistoUsoViaturasRequest lista)
        {
            Return response = new Return { State = States.Ok };

            try
            {
                if (lista == null)
                    throw new Exception("Lista de registos inválida");

                // Like Put, this forwards the batch unchanged; only a null body is rejected.
                Viaturas.RegistarUsoViaturas(lista.registos);
            }
            catch (Exception exc)
            {
                response.State = States.NOK;
                response.Message = exc.Message;
            }

            return response;
        }
    }
}
