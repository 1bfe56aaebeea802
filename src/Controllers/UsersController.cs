/*
 * Exposes two HTTP endpoints for a mobile device. One lists the caller's fellow couriers, using a
 * user-data claim from the authenticated identity. The other logs a user in after checking the
 * device clock and the user's role. Both catch every exception and return it as a NOK state with
 * the message text, instead of letting an HTTP error escape.
 */
using BLL;
using Classes;
using Integration.WebService.DataMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Web.Http;

namespace Integration.WebService.Controllers
{
    public class UsersController : ApiController
    {
        [Filters.IdentityBasicAuthentication]
        [Authorize(Roles = "Operador, Administrador, Estafeta")]
		[Route("api/Users/GetFilialEstafetas")]
        public FilialEstafetasReturn GetFilialEstafetas()
        {
            FilialEstafetasReturn response = new FilialEstafetasReturn();

            try
            {
                // The claim whose type contains "userdata" supplies the second argument; if no
                // such claim exists, the null Value access throws and the call returns NOK.
                List<clsSimples> estafetas = bllUtilizadores.ListaSimplesCargo("Estafeta", ((ClaimsIdentity)User.Identity).Claims.FirstOrDefault(x => x.Type.Contains("userdata")).Value);
                
                if(estafetas != null)
                    response.estafetas = estafetas.Where(x=>x.Codigo.ToLower() != User.Identity.Name.ToLower()).Select(x => new Estafeta() { estafeta = x.Codigo, nome = x.Nome }).ToList();

                response.State = States.Ok;
            }
            catch (Exception exc)
            {
                response.State = States.NOK;
                response.Message = exc.Message;
            }

            return response;
        }

        // POST api/<controller>
        [HttpPost]
        public LoginReturn Post([FromBody] User umUser)
        {
            LoginReturn response = new LoginReturn();

            try
            {

                if (umUser == null)
                    throw new Exception("Dados de login inválidos!");

                // Server local time is compared against a ±5 minute window; with the server at
                // 10:00, 09:54 or 10:06 is rejected.
                if (umUser.DataHoraPDA < DateTime.Now.AddMinutes(-5) || umUser.DataHoraPDA > DateTime.Now.AddMinutes(5))
                    throw new Exception("Antes de utilizar o PickingBrarotra tem de acertar o relógio do PDA");

                response.User = gestUsers.Validate(umUser).clsUtilizadoresToUtilizador();

                if (response.User == null)
                    throw new Exception("Utilizador inválido!");

                // The role is compared case-insensitively, so "Cliente" is blocked too.
                if (response.User.Cargo.ToLower() == "cliente")
                    throw new Exception("Não tem perfil para entrar na aplicação!");

                response.State = States.Ok;
            }
            catch (Exception exc)
            {
                // Cleared because the role check throws after User is already set, and user data
                // must not be returned with NOK.
                response.User = null;
                response.State = States.NOK;
                response.Message = exc.Message;
            }

            return response;
        }
    }
}
