/*
 * A Web API authentication filter that reads an HTTP Basic Authorization header, decodes it into a
 * user:password pair and checks it with gestUsers.Validate. On success it puts a ClaimsPrincipal
 * on the context. A request with no Basic header is left unauthenticated and carries no error, so
 * later authorization decides what happens to it. Undecodable credentials, or an exception from
 * Validate, set an AuthenticationFailureResult instead. ChallengeAsync wraps whatever result the
 * pipeline produced in AddChallengeOnUnauthorizedResult, passing it a Basic header value.
 */
using System;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Filters;
using Classes;
using Integration.WebService.Returns;

namespace Integration.WebService.Filters
{
    /// <summary>
    /// Autenticação HTTP Basic contra os utilizadores (gestUsers.Validate): nome, Cargo como papel e Filial em UserData.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class IdentityBasicAuthenticationAttribute : Attribute, IAuthenticationFilter
    {
        /// <summary>
        /// With false, Web API applies at most one instance of this filter to an action.
        /// </summary>
        public bool AllowMultiple => false;

        public Task AuthenticateAsync(HttpAuthenticationContext context, CancellationToken cancellationToken)
        {
            AuthenticationHeaderValue authorization = context.Request.Headers.Authorization;
            // The scheme comparison is ordinal and case-sensitive, so a header using "basic" is
            // treated as carrying no credentials, not as a failed login.
            if (authorization == null || authorization.Scheme != "Basic")
                return Task.FromResult(0);

            string[] credenciais = null;
            try
            {
                // The limit of 2 lets the password contain ':': "ana:a:b" gives ["ana", "a:b"].
                // Invalid base64 throws FormatException, which is caught and leaves credenciais
                // null. A missing parameter decodes to "", which splits into one element and so
                // fails the length check below.
                credenciais = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Parameter ?? "")).Split(new[] { ':' }, 2);
            }
            catch (FormatException) { }

            if (credenciais == null || credenciais.Length != 2)
            {
                context.ErrorResult = new AuthenticationFailureResult("Credenciais inválidas", context.Request);
                return Task.FromResult(0);
            }

            clsUtilizadores utilizador;
            try
            {
                // An exception from Validate becomes a failure result whose text is the
                // exception's message.
                utilizador = gestUsers.Validate(new User { Username = credenciais[0], Password = credenciais[1] });
            }
            catch (Exception ex)
            {
                context.ErrorResult = new AuthenticationFailureResult(ex.Message, context.Request);
                return Task.FromResult(0);
            }

            // Cargo and Filial may be null. They are replaced with "" because the Claim
            // constructor rejects a null value.
            ClaimsIdentity identity = new ClaimsIdentity(new[]
            {
                new Claim(ClaimTypes.Name, utilizador.Username),
                new Claim(ClaimTypes.Role, utilizador.Cargo ?? ""),
                new Claim(ClaimTypes.UserData, utilizador.Filial ?? "")
            }, "Basic");
            context.Principal = new ClaimsPrincipal(identity);
            return Task.FromResult(0);
        }

        public Task ChallengeAsync(HttpAuthenticationChallengeContext context, CancellationToken cancellationToken)
        {
            context.Result = new AddChallengeOnUnauthorizedResult(new AuthenticationHeaderValue("Basic"), context.Result);
            return Task.FromResult(0);
        }
    }
}
