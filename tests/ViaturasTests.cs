/*
 * Tests the vehicle endpoints over HTTP as accounts of different roles. It covers listing active
 * vehicles and fuel stations, recording single and batch refuels, logging vehicle use, and
 * refusing callers without a suitable role or credentials. Each test deletes and reseeds rows
 * whose keys start with T, so its checks do not depend on other data. Writes are then verified
 * with queries through BaseDados.
 */
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Integration.WebService.Tests
{
    public class ViaturasTests
    {
        private static JObject Json(HttpResponseMessage resposta)
        {
            return JObject.Parse(resposta.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void Get_ViaturasAtivasEPostos()
        {
            BaseDados.Utilizador("t_via_op", "Operador");
            BaseDados.Executar("DELETE FROM viaturas WHERE matricula LIKE 'T-%'; DELETE FROM postos_abastecimento WHERE codigo LIKE 'T%'");
            // T-02 is seeded with its last column false and is expected to be missing from the
            // vehicle list, while T-01 with true appears.
            BaseDados.Executar("INSERT INTO viaturas VALUES ('T-01', 'Carrinha', 1200, true), ('T-02', 'Abatida', 5, false); " +
                "INSERT INTO postos_abastecimento VALUES ('T1', 'Posto Norte'), ('T2', 'Posto Sul')");
            var cliente = BaseDados.Cliente("t_via_op");

            var viaturas = Json(cliente.GetAsync("api/Viaturas").Result)["viaturas"];
            Assert.Contains(viaturas, v => (string)v["Matricula"] == "T-01" && (string)v["Descricao"] == "Carrinha" && (int)v["KMs"] == 1200);
            Assert.DoesNotContain(viaturas, v => (string)v["Matricula"] == "T-02");

            var postos = Json(cliente.GetAsync("api/Viaturas/GetPostos").Result)["postos"];
            Assert.Contains(postos, p => (string)p["Codigo"] == "T1" && (string)p["Nome"] == "Posto Norte");
            Assert.Contains(postos, p => (string)p["Codigo"] == "T2");
        }

        [Fact]
        public void PostEPut_GuardamOsAbastecimentos()
        {
            BaseDados.Utilizador("t_via_est", "Estafeta");
            BaseDados.Executar("DELETE FROM abastecimentos WHERE viatura LIKE 'TA-%'");
            var cliente = BaseDados.Cliente("t_via_est");

            var um = new { Viatura = "TA-01", KMs = 100, Valor = 50.5m, Litros = 30m, ValorAdBlue = 5m, LitrosAdBlue = 4m, Posto = "T1" };
            // The body has no Operador, and the stored row is expected to carry the authenticated
            // username instead.
            Assert.Equal(0, (int)Json(cliente.PostAsJsonAsync("api/Viaturas", um).Result)["State"]);
            Assert.Equal("t_via_est", BaseDados.Valor("SELECT operador FROM abastecimentos WHERE viatura = 'TA-01' AND valor = 50.5 AND litrosadblue = 4"));

            // An empty body is answered with State 1 and a message rather than an HTTP error.
            var vazio = Json(cliente.PostAsync("api/Viaturas", new StringContent("", Encoding.UTF8, "application/json")).Result);
            Assert.Equal(1, (int)vazio["State"]);
            Assert.Equal("Registo do abastecimento Inválido", (string)vazio["Message"]);

            // Each batch item carries its own Operador. The count below expects those values to be
            // stored rather than the caller's name, unlike the single POST.
            var lote = new { Abastecimentos = new[] { new { Viatura = "TA-02", KMs = 10, Operador = "outro" }, new { Viatura = "TA-03", KMs = 20, Operador = "outro" } } };
            Assert.Equal(0, (int)Json(cliente.PutAsJsonAsync("api/Viaturas", lote).Result)["State"]);
            // count(*) comes back as a 64-bit integer, hence the long literal 2L.
            Assert.Equal(2L, BaseDados.Valor("SELECT count(*) FROM abastecimentos WHERE viatura IN ('TA-02', 'TA-03') AND operador = 'outro'"));
        }

        [Fact]
        public void RegistoUsoViaturas_GuardaOsRegistos()
        {
            BaseDados.Utilizador("t_via_adm", "Administrador");
            BaseDados.Executar("DELETE FROM uso_viaturas WHERE viatura = 'TU-01'");
            var registos = new { registos = new[] { new { Viatura = "TU-01", Estafeta = "e1", KMs = 10, Data = "2026-01-02T08:00:00" }, new { Viatura = "TU-01", Estafeta = "e2", KMs = 90, Data = "2026-01-02T18:00:00" } } };

            var resposta = Json(BaseDados.Cliente("t_via_adm").PostAsJsonAsync("api/Viaturas/RegistoUsoViaturas", registos).Result);
            Assert.Equal(0, (int)resposta["State"]);
            // The two seeded usage rows have 10 and 90 kilometres, so the sum is 100. It comes
            // back as a 64-bit integer, hence 100L.
            Assert.Equal(100L, BaseDados.Valor("SELECT sum(kms) FROM uso_viaturas WHERE viatura = 'TU-01' AND estafeta IN ('e1', 'e2')"));
        }

        [Fact]
        public void SemPerfilOuSemCredenciais_401()
        {
            BaseDados.Utilizador("t_via_cli", "Cliente");
            // A client-role account is refused with 401 even with valid credentials.
            Assert.Equal(HttpStatusCode.Unauthorized, BaseDados.Cliente("t_via_cli").GetAsync("api/Viaturas").Result.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, BaseDados.Cliente().GetAsync("api/Viaturas/GetPostos").Result.StatusCode);
        }
    }
}
