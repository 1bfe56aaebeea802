/*
 * Tests the pickup service in two ways. MarcarRecolha is called directly on a Recolhas instance,
 * and the courier API is reached over HTTP through clients that BaseDados returns for a given
 * username. Pickups booked by a client are assigned to a courier with a direct SQL update. The
 * courier then lists them, fetches details, records a status, marks them read and transfers one to
 * a second courier, with a database query confirming each step. Requests come from Pedido, which
 * fills every field the validation messages below depend on.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Integration.WebService.Tests
{
    public class RecolhasTests
    {
        /// <summary>
        /// Builds a complete pickup of three boxes weighing 12.5 in total, with both addresses set.
        /// Tests null out parts of it to reach each validation message.
        /// </summary>
        private static PedidoRecolhaRequest Pedido(User user, string referencia)
        {
            return new PedidoRecolhaRequest
            {
                Utilizador = user,
                Recolha = new E1.Classes.PedidoRecolha
                {
                    Referencia = referencia, Servico = "S24", TipoPacote = "CX", DescricaoVolumes = "Caixas", NCaixas = 3,
                    Comprimento = 40, Largura = 30, Altura = 20, PesoTotal = 12.5m,
                    MoradaRecolha = new Morada { Nome = "Armazém", CodigoPostal = "4000-001", Pais = "PT" },
                    MoradaEntrega = new Morada { Nome = "Loja", CodigoPostal = "1000-001", Pais = "PT" }
                }
            };
        }

        [Fact]
        public void MarcarRecolha_GuardaARecolhaComUmVolume()
        {
            User user = BaseDados.Utilizador("t_rec_cli");
            var servico = new Recolhas();

            var resposta = servico.MarcarRecolha(Pedido(user, "REF-1"));
            Assert.Equal(States.Ok, resposta.State);
            // The requested pickup date is expected to be the next day; only the date part is
            // compared.
            Assert.Equal(DateTime.Today.AddDays(1), ((DateTime)BaseDados.Valor("SELECT datarecolhapedida FROM recolhas WHERE recolha = @r AND cliente = 't_rec_cli'", "r", resposta.PedidoRecolhaNumero)).Date);
            // One volume row is expected, holding the box count, package type and total weight.
            // The weight is stored with three decimals, so 12.5 reads back as 12.500.
            Assert.Equal("3 CX 12.500", BaseDados.Valor("SELECT string_agg(volumes || ' ' || tipo_pacote || ' ' || peso, ',') FROM recolhas_volumes WHERE recolha = @r", "r", resposta.PedidoRecolhaNumero));

            var semMorada = Pedido(user, "REF-2");
            semMorada.Recolha.MoradaEntrega = null;
            Assert.Equal("Morada de entrega inválida", servico.MarcarRecolha(semMorada).Message);
            // The capitalised "Inválido" messages cover a missing pickup or a missing user. A
            // wrong password gives the lower-case "Utilizador inválido" instead.
            Assert.Equal("Recolha Inválida", servico.MarcarRecolha(new PedidoRecolhaRequest { Utilizador = user }).Message);
            Assert.Equal("Utilizador Inválido", servico.MarcarRecolha(new PedidoRecolhaRequest()).Message);
            Assert.Equal("Utilizador inválido", servico.MarcarRecolha(Pedido(new User { Username = "t_rec_cli", Password = "errada" }, "REF-3")).Message);
        }

        private static JObject Json(HttpResponseMessage resposta)
        {
            // Blocks on the body with Result, because the tests run synchronously.
            return JObject.Parse(resposta.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void ApiRecolhas_EstafetaLeRegistaTransfereEMarcaLidas()
        {
            User cliente = BaseDados.Utilizador("t_rec_cli2");
            BaseDados.Utilizador("t_rec_est", "Estafeta");
            BaseDados.Utilizador("t_rec_est2", "Estafeta");
            // Unassigns pickups left with the test couriers by earlier runs, so the list
            // assertions see only the pickups assigned here.
            BaseDados.Executar("UPDATE recolhas SET estafeta = NULL WHERE estafeta LIKE 't_rec_est%'");
            var servico = new Recolhas();
            // The username is given in capitals and is still expected to book, so the client
            // account is matched regardless of case.
            string a = servico.MarcarRecolha(Pedido(new User { Username = "T_REC_CLI2", Password = BaseDados.Password }, "A")).PedidoRecolhaNumero;
            string b = servico.MarcarRecolha(Pedido(cliente, "B")).PedidoRecolhaNumero;
            string outra = servico.MarcarRecolha(Pedido(cliente, "C")).PedidoRecolhaNumero;
            // Only a and b go to t_rec_est, and both get an old last-change date. Later checks use
            // that date to tell which calls update it. The pickup outra stays unassigned.
            BaseDados.Executar("UPDATE recolhas SET estafeta = 't_rec_est', dataultimaalteracao = '2026-01-01' WHERE recolha IN (@a, @b)", "a", a, "b", b);
            var http = BaseDados.Cliente("t_rec_est");

            Assert.Equal(new[] { a, b }, Json(http.GetAsync("api/Recolhas").Result)["Recolhas"].Select(r => (string)r));
            var alteradas = Json(http.GetAsync("api/Recolhas/NovaseAlteradas").Result)["Recolhas"];
            Assert.Equal(new DateTime(2026, 1, 1), (DateTime)alteradas.First(r => (string)r["recolha"] == a)["DataUltimaAlteracao"]);

            // Requests a and outra but expects only a back, because outra is not assigned to this
            // courier.
            var dados = Json(http.PostAsJsonAsync("api/Recolhas", new { recolhas = new[] { a, outra } }).Result)["recolhas"];
            Assert.Equal(a, (string)dados.Single()["recolha"]);
            Assert.Equal("Loja", (string)dados.Single()["MoradaEntrega"]["Nome"]);
            Assert.Equal("Nome t_rec_cli2", (string)dados.Single()["ClienteNome"]);
            Assert.Equal(3, (int)dados.Single()["Volumes"].Single()["Volumes"]);
            Assert.Equal("Recolhas Inválidas", (string)Json(http.PostAsJsonAsync("api/Recolhas", new { }).Result)["Message"]);

            var registo = new { Recolhas = new[] { new { Recolha = a, Estado = "Recolhida", Data = "2026-01-02T10:00:00", Observacoes = "ok" } } };
            // State 0 is treated as success in the JSON responses.
            Assert.Equal(0, (int)Json(http.PutAsJsonAsync("api/Recolhas", registo).Result)["State"]);
            Assert.Equal("Recolhida", BaseDados.Valor("SELECT estado FROM recolhas_registos WHERE recolha = @a", "a", a));
            // Registering a status is expected to move the pickup's last-change date to today.
            Assert.Equal(DateTime.Today, ((DateTime)BaseDados.Valor("SELECT dataultimaalteracao FROM recolhas WHERE recolha = @a", "a", a)).Date);
            Assert.Equal("Dados inválidos", (string)Json(http.PutAsync("api/Recolhas", new StringContent("", Encoding.UTF8, "application/json")).Result)["Message"]);

            Assert.Equal(0, (int)Json(http.PutAsJsonAsync("api/Recolhas/RegistarLeituras", new[] { a, b }).Result)["State"]);
            // Marking as read sets estafetaleitura on b but leaves its last-change date at the
            // seeded value, unlike the status registration above.
            Assert.Equal("true 2026-01-01 00:00:00", BaseDados.Valor("SELECT estafetaleitura || ' ' || dataultimaalteracao FROM recolhas WHERE recolha = @b", "b", b));

            var transferencia = new { transferencias = new[] { new { Recolha = b, Estafeta = "t_rec_est2" } } };
            Assert.Equal(0, (int)Json(http.PutAsJsonAsync("api/Recolhas/RegistarTransferenciasEstafeta", transferencia).Result)["State"]);
            // After the transfer, the second courier's list holds b alone.
            Assert.Equal(new[] { b }, Json(BaseDados.Cliente("t_rec_est2").GetAsync("api/Recolhas").Result)["Recolhas"].Select(r => (string)r));
        }
    }
}
