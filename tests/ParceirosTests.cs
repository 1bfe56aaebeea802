/*
 * Exercises the partner-facing services against a live database. Each test clears or seeds rows
 * for the client account t_par_cli through BaseDados, calls SysaBex and tracking directly, and
 * asserts on the response objects. CartaPorte builds a waybill whose rows fall on both sides of
 * the fixed cut-off Desde, so the date-filtered queries can be seen to drop the older rows. Pedido
 * wraps that cut-off and the account into a request. The tracking test also starts a local HTTP
 * listener, so the proof-of-delivery image fetch can be checked both when it succeeds and when it
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace Integration.WebService.Tests
{
    public class ParceirosTests
    {
        /// <summary>
        /// Sent as the request Data. Seeded rows are dated either before or after it, so each
        /// "since the date" query is expected to leave out the earlier ones.
        /// </summary>
        private static readonly DateTime Desde = new DateTime(2026, 3, 1);

        /// <summary>Uma carta de porte do cliente t_par_cli com estados (o de entrega com a prova no URL dado) e um DAC; devolve o seu número.</summary>
        private static string CartaPorte(string referencia, string prova)
        {
            BaseDados.Utilizador("t_par_cli");
            var id = BaseDados.Valor("INSERT INTO cartas_porte (cliente, referenciacliente) VALUES ('t_par_cli', @r) RETURNING id", "r", referencia);
            // The three states are inserted out of date order, and only 'Entregue' gets the proof
            // URL. 'Criada' and the older DAC both fall before Desde, so the date-filtered tests
            // expect two states and one DAC. Tracking, which takes no date, expects all three
            // states.
            BaseDados.Executar("INSERT INTO cartas_porte_estados VALUES (@id, 'Em Distribuição', 'Carro 4', '2026-03-02 09:00', NULL), " +
                "(@id, 'Entregue', 'Assinado', '2026-03-02 15:00', @prova), (@id, 'Criada', NULL, '2026-02-01 10:00', NULL); " +
                "INSERT INTO cartas_porte_dacs VALUES (@id, 'http://dac/1', '2026-03-03'), (@id, 'http://dac/0', '2026-02-03')", "id", id, "prova", prova);
            // Reads back the waybill number as series concatenated with the number column. This is
            // the form the services report in cartaporte, so assertions compare against it
            // directly.
            return (string)BaseDados.Valor("SELECT serie || carta_porte FROM cartas_porte WHERE id = @id", "id", id);
        }

        /// <summary>
        /// Leaving the default gives a request that authenticates. Passing any other password gives
        /// one that is expected to fail with the invalid-user message.
        /// </summary>
        private static AtualizacoesRequest Pedido(string password = BaseDados.Password)
        {
            return new AtualizacoesRequest { Data = Desde, Utilizador = new User { Username = "t_par_cli", Password = password } };
        }

        [Fact]
        public void Criar_GuardaOsPedidosDoCliente()
        {
            User user = BaseDados.Utilizador("t_par_cli");
            // Removes earlier requests, so the aggregate check below sees only the two sent here.
            BaseDados.Executar("DELETE FROM pedidos_carta_porte WHERE cliente = 't_par_cli'");
            var pedidos = new PedidosExpedicaoRequest
            {
                Utilizador = user,
                Expedicoes = new List<PedidoExpedicao>
                {
                    new PedidoExpedicao { Referencia = "P1", NCaixas = 1, PesoTotal = 2, MoradaDestinatario = new Morada { Nome = "Ana", Cidade = "Braga" } },
                    new PedidoExpedicao { Referencia = "P2", NCaixas = 3, PesoTotal = 9, COD = 15 }
                }
            };

            Assert.Equal(States.Ok, new SysaBex().Criar(pedidos).State);
            // The ordered aggregate gives "P1 Braga,P2 ". P2 has no recipient address, so coalesce
            // turns its missing Cidade into an empty string, which leaves a trailing space.
            Assert.Equal("P1 Braga,P2 ", BaseDados.Valor("SELECT string_agg(referencia || ' ' || coalesce(moradadestinatario->>'Cidade', ''), ',' ORDER BY referencia) FROM pedidos_carta_porte WHERE cliente = 't_par_cli'"));
            pedidos.Expedicoes.Clear();
            // The same request with an empty Expedicoes list is expected to be refused with a
            // message instead of being stored.
            Assert.Equal("Pedidos Expedição Inválidos", new SysaBex().Criar(pedidos).Message);
        }

        [Fact]
        public void EstadosPODsEDACsDesdeAData()
        {
            // Clears states and DACs from earlier runs, so the exact-sequence and Single
            // assertions see only the rows of the waybill created below.
            BaseDados.Executar("DELETE FROM cartas_porte_estados WHERE carta_porte IN (SELECT id FROM cartas_porte WHERE cliente = 't_par_cli'); " +
                "DELETE FROM cartas_porte_dacs WHERE carta_porte IN (SELECT id FROM cartas_porte WHERE cliente = 't_par_cli')");
            string numero = CartaPorte("T-PAR-1", "http://pod/1");

            var sysabex = new SysaBex();
            var tracking = new tracking();
            // Both services face the same expectation. Only the two states dated after Desde come
            // back, and they come in time order even though they were inserted out of order.
            foreach (var estados in new[] { sysabex.CartasPorteEstados(Pedido()).Estados, tracking.CartasPorteEstados(Pedido()).Estados })
                Assert.Equal(new[] { numero + " Em Distribuição", numero + " Entregue" }, estados.Select(e => e.cartaporte + " " + e.estado));
            // Only the delivered state carries a proof URL, so exactly one POD is expected from
            // each service.
            foreach (var pods in new[] { sysabex.CartasPortePODs(Pedido()).PODs, tracking.CartasPortePODs(Pedido()).PODs })
                Assert.Equal(numero + " http://pod/1", pods.Single().cartaporte + " " + pods.Single().url);
            // The older DAC predates Desde, so Single must find only the newer one.
            foreach (var dacs in new[] { sysabex.CartasPorteDACs(Pedido()).DACs, tracking.CartasPorteDACs(Pedido()).DACs })
                Assert.Equal(numero + " http://dac/1", dacs.Single().cartaporte + " " + dacs.Single().url);

            Assert.Equal("Utilizador inválido", sysabex.CartasPorteEstados(Pedido("errada")).Message);
        }

        [Fact]
        public void RotasAgenciasECodigosPostaisDesdeAData()
        {
            BaseDados.Utilizador("t_par_cli");
            // Seeds routes, agencies and postcodes with codes starting with T, so the assertions
            // can filter out other data in these shared tables. T2, T02 and 4100 are all dated
            // before the cut-off.
            BaseDados.Executar("DELETE FROM routing WHERE routecode LIKE 'T%'; DELETE FROM agencias WHERE agencia LIKE 'T%'; DELETE FROM codigos_postais_agencias WHERE agencia LIKE 'T%'; " +
                "INSERT INTO routing VALUES ('PT-01', '4000', 'T1', '2026-03-05'), ('PT-01', '4100', 'T2', '2026-01-05'); " +
                "INSERT INTO agencias VALUES ('T01', 'Agência Porto', 'T1', '2026-03-05'), ('T02', 'Antiga', 'T2', '2026-01-05'); " +
                "INSERT INTO codigos_postais_agencias VALUES ('4000', 'T01', '2026-03-05'), ('4000-001', 'T01', '2026-03-05'), ('4100', 'T02', '2026-01-05')");
            var sysabex = new SysaBex();

            Assert.Contains(sysabex.Rotas(Pedido()).Rotas, r => r.rota == "T1" && r.codigopostal == "4000" && r.pais == "PT-01");
            Assert.DoesNotContain(sysabex.Rotas(Pedido()).Rotas, r => r.rota == "T2");
            // The T-prefix filter hides unrelated agencies. Only T01 is expected, because T02 is
            // older than Desde.
            Assert.Equal(new[] { "T01 Agência Porto T1" }, sysabex.Agencias(Pedido()).Agencias.Where(a => a.codigo.StartsWith("T")).Select(a => a.codigo + " " + a.nome + " " + a.rota));
            // Only the "4000 T01" pair is expected, although '4000-001' is also seeded for T01
            // after the cut-off.
            Assert.Equal(new[] { "4000 T01" }, sysabex.CodigosPostaisAgencias(Pedido()).CodigosPostaisAgencias.Where(c => c.agencia.StartsWith("T")).Select(c => c.codigopostal + " " + c.agencia));
        }

        [Fact]
        public void Tracking_EstadosComAImagemDaProvaDeEntrega()
        {
            // Binding to port 0 lets the operating system pick a free port. The listener is
            // stopped right after reading the port, so HttpListener can claim that port for its
            // prefix.
            var porta = new TcpListener(IPAddress.Loopback, 0);
            porta.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)porta.LocalEndpoint).Port + "/";
            porta.Stop();
            using (var servidor = new HttpListener())
            {
                servidor.Prefixes.Add(url);
                servidor.Start();
                // Answers exactly one request, with three bytes as the image body. No later
                // request gets a reply.
                Task.Run(() =>
                {
                    var pedido = servidor.GetContext();
                    pedido.Response.OutputStream.Write(new byte[] { 1, 2, 3 }, 0, 3);
                    pedido.Response.Close();
                });

                string numero = CartaPorte("T-PAR-POD", url + "pod.png");
                // Tracking looks up by client reference with no date filter. All three states come
                // back, with 'Criada' first.
                var estados = new tracking().Tracking("t_par_cli", "T-PAR-POD").Estados;
                Assert.Equal(new[] { "Criada", "Em Distribuição", "Entregue" }, estados.Select(e => e.Estado));
                // "AQID" is the Base64 encoding of the bytes 1, 2, 3, which shows the image was
                // downloaded and encoded into POD.
                Assert.Equal("AQID", estados[2].POD);
                Assert.Equal("Assinado", estados[2].Observacoes);
                Assert.Null(estados[1].Observacoes);

                // With the listener stopped, the second fetch cannot connect. TrackingAWB, which
                // looks up by waybill number, is expected to put an error text in POD rather than
                // fail the call.
                servidor.Stop();
                var falha = new tracking().TrackingAWB("t_par_cli", numero).Estados[2];
                Assert.Equal("Erro ao obter imagem POD", falha.POD);
            }

            // An unknown reference yields NOK with a not-found message instead of an empty list.
            var nenhuma = new tracking().Tracking("t_par_cli", "não existe");
            Assert.Equal(States.NOK, nenhuma.State);
            Assert.Equal("Carta de porte não encontrada", nenhuma.Message);
        }
    }
}
