/*
 * Covers user authentication in three places. Logistics.Login is checked first against the
 * database and then against the in-memory list on gestUsers until an entry ages out. The PDA login
 * endpoint is checked for its clock and role rules. Basic authentication is checked on the
 * branch-couriers endpoint. Accounts are created through BaseDados with a role and optionally a
 * branch, and HTTP calls go through its client helper.
 */
using System;
using System.Net;
using System.Net.Http;
using Integration.WebService.Controllers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Integration.WebService.Tests
{
    public class UtilizadoresTests
    {
        [Fact]
        public void Login_ValidaNaBaseDadosEDepoisNaCacheAteExpirar()
        {
            User user = BaseDados.Utilizador("t_login");
            var servico = new Logistics();

            // The username is given in capitals and still logs in, so the database check ignores
            // case.
            Assert.Equal(States.Ok, servico.Login(new User { Username = "T_LOGIN", Password = BaseDados.Password }).State);
            BaseDados.Executar("DELETE FROM utilizadores WHERE username = 't_login'");
            // The account row was just deleted, so this login can only succeed from the cached
            // entry.
            Assert.Equal(States.Ok, servico.Login(user).State);
            // Ageing every cached login by six minutes makes the next attempt fall outside the
            // cache. With the row gone, it fails.
            gestUsers.ListaUtilizadores.ForEach(x => x.DataLogin = DateTime.Now.AddMinutes(-6));
            Assert.Equal("Utilizador inválido", servico.Login(user).Message);

            var errada = servico.Login(new User { Username = "t_login", Password = "outra" });
            Assert.Equal(States.NOK, errada.State);
            Assert.Equal("Utilizador inválido", errada.Message);
            // A missing password gives a different message from a wrong one.
            Assert.Equal("Dados indicados inválidos", servico.Login(new User { Username = "t_login" }).Message);
        }

        private static JObject PostUser(string username, DateTime dataHoraPDA)
        {
            var body = new { Username = username, Password = BaseDados.Password, DataHoraPDA = dataHoraPDA };
            return JObject.Parse(BaseDados.Cliente().PostAsJsonAsync("api/Users", body).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void PostUsers_DevolveOUtilizadorComRelogioCertoEPerfilValido()
        {
            BaseDados.Utilizador("t_pda", "Operador");
            BaseDados.Utilizador("t_cliente", "cliente");

            var ok = PostUser("t_pda", DateTime.Now);
            Assert.Equal((int)States.Ok, (int)ok["State"]);
            Assert.Equal("Operador", (string)ok["User"]["Cargo"]);
            Assert.Equal("Nome t_pda", (string)ok["User"]["Nome"]);

            // A device clock six minutes fast or slow is rejected while the current time passes,
            // so the allowed drift is under six minutes.
            foreach (var minutos in new[] { -6, 6 })
            {
                var relogio = PostUser("t_pda", DateTime.Now.AddMinutes(minutos));
                Assert.Equal((int)States.NOK, (int)relogio["State"]);
                Assert.Equal("Antes de utilizar o PickingBrarotra tem de acertar o relógio do PDA", (string)relogio["Message"]);
            }

            var cliente = PostUser("t_cliente", DateTime.Now);
            // A client-role account is refused, and User comes back as JSON null.
            Assert.Equal("Não tem perfil para entrar na aplicação!", (string)cliente["Message"]);
            Assert.Equal(JTokenType.Null, cliente["User"].Type);
        }

        [Fact]
        public void GetFilialEstafetas_EstafetasDaFilialSemOProprio()
        {
            BaseDados.Utilizador("t_est1", "Estafeta", "t_filial");
            BaseDados.Utilizador("t_est2", "Estafeta", "t_filial");
            BaseDados.Utilizador("t_est3", "Estafeta", "outra");

            var resposta = BaseDados.Cliente("t_est1").GetAsync("api/Users/GetFilialEstafetas").Result;
            var json = JObject.Parse(resposta.Content.ReadAsStringAsync().Result);
            // Only t_est2 is expected: t_est3 belongs to another branch, and the caller t_est1 is
            // left out of its own list.
            Assert.Equal("[{\"estafeta\":\"t_est2\",\"nome\":\"Nome t_est2\"}]", json["estafetas"].ToString(Newtonsoft.Json.Formatting.None));

            var semCredenciais = BaseDados.Cliente().GetAsync("api/Users/GetFilialEstafetas").Result;
            Assert.Equal(HttpStatusCode.Unauthorized, semCredenciais.StatusCode);
            Assert.Equal("Basic", semCredenciais.Headers.WwwAuthenticate.ToString());

            var cliente = BaseDados.Cliente();
            // A Basic header with the wrong password is also answered with 401.
            cliente.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("t_est1:errada")));
            Assert.Equal(HttpStatusCode.Unauthorized, cliente.GetAsync("api/Users/GetFilialEstafetas").Result.StatusCode);
        }
    }
}
