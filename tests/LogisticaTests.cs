/*
 * Tests the warehouse side of the Logistics service: shipping requests, box registration and
 * picking, packing-list entry, positions and stock, companies, picking sessions, unverified
 * consignments and volume audits. Armazem rebuilds a fixed set of boxes, a packing list, positions
 * and shipping requests, first deleting earlier rows by their test prefixes. Users are recreated
 * through BaseDados.Utilizador with a role and a branch that the service reads back, for example
 * as a session's branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Classes;
using Xunit;

namespace Integration.WebService.Tests
{
    public class LogisticaTests
    {
        private readonly Logistics servico = new Logistics();

        private static void Armazem()
        {
            // Request 900001 has carta porte 12345 and two TL1 lines. 900002 has none. 900003 has
            // none but a true flag. 900004 belongs to t_log_out and has one TL1 line. TB1 and TB2
            // are Pendente in TP1 under TL1. TB3 is Disponivel at T-1-2 under TL2.
            BaseDados.Executar("DELETE FROM pedidos_expedicao_linhas WHERE localizador LIKE 'TL%'; DELETE FROM pedidos_expedicao WHERE cliente LIKE 't_log_%'; " +
                "DELETE FROM caixas WHERE barcode LIKE 'TB%'; DELETE FROM packing_lists WHERE packinglist LIKE 'TP%'; " +
                "INSERT INTO posicoes_logisticas VALUES ('T-1-1', 'Estante 1'), ('T-1-2', 'Estante 2') ON CONFLICT DO NOTHING; " +
                "INSERT INTO packing_lists VALUES ('TP1'); " +
                "INSERT INTO caixas (barcode, cliente, localizador, packinglist, estado, posicao) VALUES " +
                "('TB1', 't_log_cli', 'TL1', 'TP1', 'Pendente', NULL), ('TB2', 't_log_cli', 'TL1', 'TP1', 'Pendente', NULL), ('TB3', 't_log_cli', 'TL2', NULL, 'Disponivel', 'T-1-2'); " +
                "INSERT INTO pedidos_expedicao VALUES (900001, '11111111-0000-0000-0000-000000000001', 't_log_cli', 12345, false), " +
                "(900002, '11111111-0000-0000-0000-000000000002', 't_log_cli', NULL, false), (900003, '11111111-0000-0000-0000-000000000003', 't_log_cli', NULL, true), (900004, '11111111-0000-0000-0000-000000000004', 't_log_out', NULL, false); " +
                "INSERT INTO pedidos_expedicao_linhas (pedido, localizador) VALUES ('11111111-0000-0000-0000-000000000001', 'TL1'), ('11111111-0000-0000-0000-000000000002', 'TL2'), " +
                "('11111111-0000-0000-0000-000000000004', 'TL1'), ('11111111-0000-0000-0000-000000000001', 'TL1')");
        }

        [Fact]
        public void PedidoExpedicao_CaixasRegistadasEPicadas()
        {
            User user = BaseDados.Utilizador("t_log_op", "Operador");
            Armazem();

            Assert.Equal(12345, servico.getPedidoExpedicao(user, 900001).Pedido.Carta_Porte);
            // 900002 has no consignment and is refused. 900003 also has none, but with its flag
            // set it is accepted.
            var semCarta = servico.getPedidoExpedicao(user, 900002);
            Assert.Equal(States.NOK, semCarta.State);
            Assert.Equal("O pedido ainda não tem carta de porte criada!", semCarta.Message);
            Assert.Equal(States.Ok, servico.getPedidoExpedicao(user, 900003).State);

            // Request 900002's only line asks for TL2, TB3's locator. The barcode is stored on
            // that line, and the given consignment number comes back on the box.
            var caixa = servico.RegistarCaixa(user, new Guid("11111111-0000-0000-0000-000000000002"), "TB3", "ABC12345");
            Assert.Equal("ABC12345", caixa.Caixa.Carta_Porte);
            Assert.Equal("TB3", BaseDados.Valor("SELECT barcode FROM pedidos_expedicao_linhas WHERE pedido = '11111111-0000-0000-0000-000000000002'"));
            // Request 900001 has only TL1 lines, so TB3 is refused there.
            Assert.Equal("A caixa não foi pedida no pedido de expedição!",
                servico.RegistarCaixa(user, new Guid("11111111-0000-0000-0000-000000000001"), "TB3", "X").Message);

            // Picking marks the box Picada and removes its barcode from the request line again.
            Assert.Equal(States.Ok, servico.PicarCaixa(user, "TB3").State);
            Assert.Equal("Picada", BaseDados.Valor("SELECT estado FROM caixas WHERE barcode = 'TB3'"));
            Assert.Equal(DBNull.Value, BaseDados.Valor("SELECT barcode FROM pedidos_expedicao_linhas WHERE pedido = '11111111-0000-0000-0000-000000000002'"));
            Assert.Equal("Caixa não encontrada!", servico.PicarCaixa(user, "TB-nenhuma").Message);
        }

        [Fact]
        public void PackingList_EntradaPosicoesEStock()
        {
            User user = BaseDados.Utilizador("t_log_cli", "Cliente");
            Armazem();

            // Entering TB1 at T-1-1 makes it Disponivel there and writes it on exactly one of the
            // three TL1 lines, since string_agg skips nulls.
            Assert.Equal(States.Ok, servico.InserirCaixaBarcode(user, "TP1", "T-1-1", "TB1").State);
            Assert.Equal("Disponivel T-1-1", BaseDados.Valor("SELECT estado || ' ' || posicao FROM caixas WHERE barcode = 'TB1'"));
            Assert.Equal("TB1", BaseDados.Valor("SELECT string_agg(barcode, ',') FROM pedidos_expedicao_linhas WHERE localizador = 'TL1'"));

            // TB2 in TP1 is still Pendente, so finalising fails with this combined message.
            var pendente = servico.FinalizarPackingList(user, "TP1", "TB1");
            Assert.Equal("A packing list não pode ser finalizada: tem caixas por dar entrada ou a caixa não é sua!", pendente.Message);
            servico.InserirCaixaBarcode(user, "TP1", "T-1-1", "TB2");
            // After TB2 is entered, two TL1 lines carry a box and the middle one, by linha, still
            // has none, shown as '-'.
            Assert.Equal("TB1,-,TB2", BaseDados.Valor("SELECT string_agg(coalesce(barcode, '-'), ',' ORDER BY linha) FROM pedidos_expedicao_linhas WHERE localizador = 'TL1'"));
            Assert.Equal(States.Ok, servico.FinalizarPackingList(user, "TP1", "TB2").State);
            Assert.Equal("Fechada", BaseDados.Valor("SELECT estado FROM packing_lists WHERE packinglist = 'TP1'"));

            Assert.Equal(States.Ok, servico.RegistarCaixaPosicao(user, "TB2", "T-1-2").State);
            Assert.Contains(servico.getPosicoesLogisticas(user).Posicoes, p => p.Posicao == "T-1-2" && p.Descricao == "Estante 2");
            // TL1's boxes now sit at T-1-1 (TB1) and at T-1-2 (TB2, moved above), so both
            // positions are listed. Looking up by TB1 goes through its locator and gives the same
            // result.
            Assert.Equal(new[] { "T-1-1", "T-1-2" }, servico.LocalizadorPosicoes(user, "t_log_cli", "TL1").Posicoes.Select(p => p.Posicao));
            Assert.Equal(new[] { "T-1-1", "T-1-2" }, servico.CaixaLocalizadorPosicoes(user, "TB1").Posicoes.Select(p => p.Posicao));

            // StockAtual on a new Logistica is checked as an exact sequence: the stock shows only
            // these three boxes, in this order.
            Assert.Equal(new[] { "TB1", "TB2", "TB3" }, new Logistica().StockAtual(user).Caixas.Select(c => c.Barcode));
        }

        [Fact]
        public void EmpresasSessoesEPicagens()
        {
            User user = BaseDados.Utilizador("t_log_pic", "Operador", "t_filial_pic");
            // TE2 is inactive and must not appear in the list.
            BaseDados.Executar("INSERT INTO empresas VALUES ('TE1', 'Empresa Ativa', true), ('TE2', 'Empresa Inativa', false) ON CONFLICT DO NOTHING");

            var empresas = servico.ListaEmpresas(user).empresas;
            Assert.Contains(empresas, e => e.empresa == "TE1" && e.nome == "Empresa Ativa");
            Assert.DoesNotContain(empresas, e => e.empresa == "TE2");

            // Authenticating as T_LOG_PIC succeeds against the row t_log_pic. The session takes
            // the user's branch, and the operator is stored in the spelling that was sent.
            var sessao = servico.InserirSessaoPicagem(new User { Username = "T_LOG_PIC", Password = BaseDados.Password }, "TE1").sessao;
            Assert.Equal("t_filial_pic", sessao.Filial);
            Assert.Contains(servico.ListaSessaoPicagem(user, "TE1").sessoes, s => s.ID == sessao.ID && s.Operador == "T_LOG_PIC");
            Assert.Equal("Empresa Inválida", servico.InserirSessaoPicagem(user, "").Message);

            var picagens = new List<Picagem>
            {
                new Picagem { Sessao = sessao.ID, Barcode = "P1", Data = DateTime.Now },
                new Picagem { Sessao = sessao.ID, Barcode = "P1", Data = DateTime.Now },
                new Picagem { Sessao = -1, Barcode = "P2", Data = DateTime.Now }
            };
            // The second P1 and P2, which has session -1, both come back as errors in input order.
            // Only the first P1 is stored, so the session has one row.
            var erros = servico.InserirPicagem(user, picagens).Erros;
            Assert.Equal(new[] { "P1", "P2" }, erros.Select(e => e.Barcode));
            Assert.Equal(1L, BaseDados.Valor("SELECT count(*) FROM picagens WHERE sessao = @s", "s", sessao.ID));
        }

        [Fact]
        public void EmFaltaVerificarEAuditoriaDeVolumes()
        {
            User user = BaseDados.Utilizador("t_log_ver", "Operador", "t_filial_ver");
            BaseDados.Utilizador("t_log_vcli", "Cliente", "t_filial_ver");
            // Four TE1 consignments for t_log_vcli: two unverified from today, one with the client
            // in upper case, one verified, and one unverified from two days ago.
            BaseDados.Executar("DELETE FROM cartas_porte WHERE lower(cliente) = 't_log_vcli'; INSERT INTO servicos (servico, empresa_servico) VALUES ('T-S1', 'TE1') ON CONFLICT DO NOTHING; " +
                "INSERT INTO cartas_porte (serie, cliente, servico, verificada, data) VALUES ('T01', 't_log_vcli', 'T-S1', false, now()), " +
                "('T01', 'T_LOG_VCLI', 'T-S1', false, now()), ('T01', 't_log_vcli', 'T-S1', true, now()), ('T01', 't_log_vcli', 'T-S1', false, now() - interval '2 days')");

            // One group is returned with count 2. The upper-case row is counted with the
            // lower-case one, and the verified and older rows are left out.
            var falta = servico.ListaEmFaltaVerificar(user, "TE1").CartasPorte.Single();
            Assert.Equal("t_log_vcli", falta.Cliente);
            Assert.Equal(2, falta.CartasPorte);

            var pedido = new AuditoriaVolumeRequest { Barcode = "TAV1", Peso = 2.5m, Comprimento = 30, Altura = 20, Largura = 10, Utilizador = user };
            Assert.Equal(States.Ok, servico.AuditarVolume(pedido).State);
            // Weight is stored with three decimals and length with two (2.5 becomes "2.500", 30
            // becomes "30.00"). The operator is the authenticated username.
            Assert.Equal("2.500 30.00 t_log_ver", BaseDados.Valor("SELECT peso || ' ' || comprimento || ' ' || operador FROM auditorias_volumes WHERE barcode = 'TAV1' ORDER BY data DESC LIMIT 1"));

            // A wrong password makes this call return "Utilizador inválido" instead of the
            // positions.
            Assert.Equal("Utilizador inválido", servico.getPosicoesLogisticas(new User { Username = "t_log_ver", Password = "errada" }).Message);
        }
    }
}
