/*
 * Tests consignment creation (single and per-package), cancellation, service listing and reference
 * lookup on the Expedicoes service. Clientes seeds the entities, services, package types, internal
 * postal codes and two client users that the tests depend on. Pedido builds a standard two-box
 * request, which each test then varies. Results are checked through the returned objects and also
 * by reading cartas_porte and cartas_porte_pacotes rows directly with BaseDados.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Integration.WebService.Tests
{
    public class ExpedicoesTests
    {
        private readonly Expedicoes servico = new Expedicoes();

        /// <summary>Clientes de expedição: t_exp_cli (entidade com fator volumétrico) e t_exp_cli2 (sem fator), ambos com conversão interna.</summary>
        public static User Clientes()
        {
            // ON CONFLICT DO NOTHING keeps these inserts repeatable, but rows that already exist
            // keep their old values. T-NAC has factor 0.0003 and internal service T-INT. Entity
            // TENT1 has its own factor, 0.0002, for T-NAC. FEMAINT-T also points to T-INT. Only
            // T-NAC and FEMAINT-T accept package type CX. T-RED has origin ES.
            BaseDados.Executar("INSERT INTO entidades VALUES ('aaaaaaaa-0000-0000-0000-000000000001', 'TENT1'), ('aaaaaaaa-0000-0000-0000-000000000002', 'TENT2') ON CONFLICT DO NOTHING; " +
                "INSERT INTO volumetria_servicos VALUES ('TENT1', 'T-NAC', 0.0002) ON CONFLICT DO NOTHING; " +
                "INSERT INTO servicos (servico, nome, empresa_servico, conversao, servicointerno, paisorigem) VALUES ('T-NAC', 'Nacional', 'BRA', 0.0003, 'T-INT', 'PT'), " +
                "('T-INT', 'Interno', 'BRA', 0, NULL, 'PT'), ('FEMAINT-T', 'Manutenção', 'BRA', 0, 'T-INT', 'PT'), ('T-RED', 'Rede', 'RED', 0, NULL, 'ES') ON CONFLICT DO NOTHING; " +
                "INSERT INTO servico_pacotes VALUES ('T-NAC', 'CX'), ('FEMAINT-T', 'CX') ON CONFLICT DO NOTHING; " +
                "INSERT INTO codigos_postais_internos VALUES ('SemRotaES', '4000', 'porto', false), ('SemRotaES', '1000', 'lisboa', false), " +
                "('SemRotaES', '1000-999', 'lisboa', true), ('RotaES', '3600', 'vigo', false) ON CONFLICT DO NOTHING");
            // Both clients are recreated on each call, then given internal conversion, an entity
            // and services: T-NAC and FEMAINT-T active, T-INT present but inactive. t_exp_cli gets
            // TENT1, which has the 0.0002 factor; t_exp_cli2 gets TENT2, which has none.
            foreach (var cliente in new[] { "t_exp_cli", "t_exp_cli2" })
            {
                BaseDados.Utilizador(cliente);
                BaseDados.Executar("UPDATE utilizadores SET converterinterno = true, recolhabrarotra = true, entidade = @e::uuid WHERE username = @u; " +
                    "INSERT INTO utilizadores_servicos VALUES (@u, 'T-NAC', true), (@u, 'FEMAINT-T', true), (@u, 'T-INT', false) ON CONFLICT DO NOTHING",
                    "u", cliente, "e", cliente == "t_exp_cli" ? "aaaaaaaa-0000-0000-0000-000000000001" : "aaaaaaaa-0000-0000-0000-000000000002");
            }
            // Only t_exp_cli is returned. Tests that need t_exp_cli2 build its User themselves
            // with the same shared password.
            return new User { Username = "t_exp_cli", Password = BaseDados.Password };
        }

        /// <summary>
        /// Defaults: service T-NAC, two CX boxes with 10 kg in total, each box 40×30×50, sent from
        /// 4000-001 PT to 1000-001 PT. The random eight-character reference gives each consignment
        /// a distinct referenciacliente.
        /// </summary>
        public static PedidoExpedicaoRequest Pedido(User user, string servico = "T-NAC", string codigoPostalDestino = "1000-001", string pais = "PT")
        {
            return new PedidoExpedicaoRequest
            {
                Utilizador = user,
                Expedicao = new PedidoExpedicao
                {
                    Servico = servico, TipoPacote = "CX", NCaixas = 2, PesoTotal = 10, Altura = 40, Largura = 30, Comprimento = 50,
                    Referencia = "REF-" + Guid.NewGuid().ToString("N").Substring(0, 8), DescricaoVolumes = "Livros",
                    MoradaRemetente = new Morada { Nome = "Editora", CodigoPostal = "4000-001", Pais = "PT", Cidade = "Porto" },
                    MoradaDestinatario = new Morada { Nome = "Livraria", CodigoPostal = codigoPostalDestino, Pais = pais, Cidade = "Destino" }
                }
            };
        }

        /// <summary>
        /// coluna is pasted into the SQL as an expression, so callers can pass concatenations such
        /// as "a || ' ' || b". Only id is a parameter.
        /// </summary>
        private static object Coluna(string coluna, Guid id)
        {
            return BaseDados.Valor("SELECT " + coluna + " FROM cartas_porte WHERE id = @id", "id", id);
        }

        [Fact]
        public void Criar_GuardaACartaDePorteComOsPacotes()
        {
            User user = Clientes();
            var criada = servico.Criar(Pedido(user, codigoPostalDestino: "28001", pais: "ES"));

            Assert.Equal(States.Ok, criada.State);
            Assert.Equal(Coluna("serie || carta_porte", criada.ID), criada.Numero);
            // Numero equals serie followed by carta_porte, eight characters in all.
            Assert.Equal(8, criada.Numero.Length);
            // For the ES destination the service stays T-NAC and kgs stays at the declared 10: no
            // conversion or volumetric weight is applied.
            Assert.Equal("T-NAC t_exp_cli Livraria 10.000", Coluna("servico || ' ' || cliente || ' ' || nomedestinatario || ' ' || kgs", criada.ID));
            // 10 kg over NCaixas = 2 gives two package rows of 5 kg each.
            Assert.Equal("5.000,5.000", BaseDados.Valor("SELECT string_agg(peso::text, ',') FROM cartas_porte_pacotes WHERE carta_porte = @id", "id", criada.ID));
        }

        [Fact]
        public void Criar_RotaInternaConverteOServicoEPesoVolumetrico()
        {
            User user = Clientes();
            var comFator = servico.Criar(Pedido(user)).ID;
            // For the domestic destination 1000-001, T-NAC is converted to T-INT, T-NAC is kept as
            // the billing service, and branch lisboa is set. TENT1's factor is used: 40×30×50 =
            // 60000 × 0.0002 = 12 kg per box, × 2 = 24 kg, replacing the declared 10.
            Assert.Equal("T-INT T-NAC lisboa 24.000 0.0002", Coluna("servico || ' ' || servicofaturacao || ' ' || filialdestino || ' ' || kgs || ' ' || valorvolumetria", comFator));
            Assert.Equal(24m, BaseDados.Valor("SELECT sum(peso) FROM cartas_porte_pacotes WHERE carta_porte = @id", "id", comFator));

            // t_exp_cli2's entity has no override, so the service factor applies: 60000 × 0.0003 =
            // 18 kg per box, × 2 = 36 kg.
            var semFator = servico.Criar(Pedido(new User { Username = "t_exp_cli2", Password = BaseDados.Password })).ID;
            Assert.Equal("T-INT T-NAC 36.000 0.0003", Coluna("servico || ' ' || servicofaturacao || ' ' || kgs || ' ' || valorvolumetria", semFator));
        }

        [Fact]
        public void Criar_RecusaServicoPacoteRotaEAlertas()
        {
            User user = Clientes();
            // T-RED is not among the client's services, and T-INT is linked but inactive. Both
            // give the same message.
            Assert.Equal("Não tem o serviço ativo!", servico.Criar(Pedido(user, "T-RED")).Message);
            Assert.Equal("Não tem o serviço ativo!", servico.Criar(Pedido(user, "T-INT")).Message);
            var palete = Pedido(user);
            // servico_pacotes lists only CX for T-NAC, so PAL is refused.
            palete.Expedicao.TipoPacote = "PAL";
            Assert.Equal("O tipo de pacote não é válido para o serviço selecionado!", servico.Criar(palete).Message);
            // FEMAINT-T is refused between PT and 28001 ES but accepted for the default domestic
            // destination.
            Assert.Equal("O serviço selecionado não é válido entre a origem o destino.", servico.Criar(Pedido(user, "FEMAINT-T", "28001", "ES")).Message);
            Assert.Equal(States.Ok, servico.Criar(Pedido(user, "FEMAINT-T")).State);

            // An alert the client has not accepted blocks creation. The finally block deletes
            // every alert and acceptance so that later tests are not blocked.
            BaseDados.Executar("INSERT INTO alertas (texto) VALUES ('Novos termos')");
            try
            {
                Assert.StartsWith("Estimado cliente, existem novos alertas", servico.Criar(Pedido(user)).Message);
                // Records an acceptance by t_exp_cli of every active alert.
                BaseDados.Executar("INSERT INTO alertas_aceites SELECT id, 't_exp_cli' FROM alertas WHERE ativo");
                Assert.Equal(States.Ok, servico.Criar(Pedido(user)).State);
            }
            finally
            {
                BaseDados.Executar("DELETE FROM alertas_aceites; DELETE FROM alertas");
            }
        }

        [Fact]
        public void CriarMassivo_UmPacotePorEntradaEPesoVolumetricoPelosPacotes()
        {
            User user = Clientes();
            var pedido = Pedido(user, codigoPostalDestino: "28001", pais: "ES");
            pedido.Expedicao.Pacote = new List<Pacote>
            {
                new Pacote { PesoTotal = 6, NCaixas = 2, Altura = 50, Largura = 50, Comprimento = 50, DescricaoVolumes = "A" },
                new Pacote { PesoTotal = 4, NCaixas = 1, Altura = 10, Largura = 10, Comprimento = 10, DescricaoVolumes = "B" }
            };

            var criada = servico.CriarMassivo(pedido);
            Assert.Equal(States.Ok, criada.State);
            // Each Pacote entry becomes one package row weighing PesoTotal / NCaixas: A 6 / 2 = 3
            // kg, B 4 / 1 = 4 kg.
            Assert.Equal("A 3.000,B 4.000", BaseDados.Valor("SELECT string_agg(descricao || ' ' || peso, ',' ORDER BY pacote) FROM cartas_porte_pacotes WHERE carta_porte = @id", "id", criada.ID));

            pedido.Expedicao.MoradaDestinatario = new Morada { Nome = "Livraria", CodigoPostal = "1000-001", Pais = "PT" };
            var interna = servico.CriarMassivo(pedido).ID;
            // On the domestic route the volumetric weights are A 2 × (50×50×50 × 0.0002 = 25) + B
            // 1 × (10×10×10 × 0.0002 = 0.2) = 50.2 kg. The largest package row holds 25.1, which
            // is 50.2 / 2.
            Assert.Equal("T-INT 50.200 25.100", Coluna("servico || ' ' || kgs || ' ' || (SELECT max(peso) FROM cartas_porte_pacotes WHERE carta_porte = cartas_porte.id)", interna));

            pedido.Expedicao.MoradaRemetente.CodigoPostal = "9000-001";
            // 9000-001 matches none of the seeded internal postal codes, so the service stays
            // T-NAC. kgs is 7, the sum of the package rows 3 + 4, not the declared 10.
            Assert.Equal("T-NAC 7.000", Coluna("servico || ' ' || kgs", servico.CriarMassivo(pedido).ID));
        }

        [Fact]
        public void Anular_PorIDEPorNumero()
        {
            User user = Clientes();
            var porID = servico.Criar(Pedido(user, codigoPostalDestino: "28001", pais: "ES"));
            var porNumero = servico.Criar(Pedido(user, codigoPostalDestino: "28001", pais: "ES"));

            // t_exp_cli2 cannot cancel a consignment that belongs to t_exp_cli.
            Assert.Equal("A carta de porte não foi encontrada ou já não pode ser anulada!",
                servico.Anular(new PedidoAnulacaoRequest { ID = porID.ID, Utilizador = new User { Username = "t_exp_cli2", Password = BaseDados.Password } }).Message);
            // With both ID and Numero set, only the ID is used, so porNumero stays Aberta.
            Assert.Equal(States.Ok, servico.Anular(new PedidoAnulacaoRequest { ID = porID.ID, Numero = porNumero.Numero, Utilizador = user }).State);
            Assert.Equal("Aberta", Coluna("estado", porNumero.ID));
            // With Guid.Empty as ID, the request falls back to Numero.
            Assert.Equal(States.Ok, servico.Anular(new PedidoAnulacaoRequest { ID = Guid.Empty, Numero = porNumero.Numero, Utilizador = user }).State);
            Assert.Equal("Anulada", Coluna("estado", porID.ID));
            Assert.Equal("Anulada", Coluna("estado", porNumero.ID));
            // A consignment that is already Anulada cannot be cancelled again.
            Assert.Equal(States.NOK, servico.Anular(new PedidoAnulacaoRequest { ID = porID.ID, Utilizador = user }).State);
            // A request with neither ID nor Numero is refused with this message.
            Assert.Equal("Carta de Porte Inválida", servico.Anular(new PedidoAnulacaoRequest { Utilizador = user }).Message);
        }

        [Fact]
        public void ServicosEReferencias()
        {
            User user = Clientes();
            var pedido = new ServicosExpedicaoRequest { CodigoPostalOrigem = "4000-001", PaisOrigem = "PT", CodigoPostalDestino = "1000-001", PaisDestino = "PT", Utilizador = user };
            Assert.Equal(new[] { "FEMAINT-T", "T-NAC" }, servico.Servicos(pedido).Servicos.Select(s => s.servico));
            // Destination 9000-001 drops FEMAINT-T and leaves only T-NAC.
            pedido.CodigoPostalDestino = "9000-001";
            Assert.Equal(new[] { "T-NAC" }, servico.Servicos(pedido).Servicos.Select(s => s.servico));
            pedido.CodigoPostalDestino = "3600-001";
            pedido.PaisDestino = "ES";
            Assert.Equal(new[] { "FEMAINT-T", "T-NAC" }, servico.Servicos(pedido).Servicos.Select(s => s.servico));
            // Origin ES removes every service, since the seeded client services all have origin
            // PT.
            pedido.PaisOrigem = "ES";
            Assert.Empty(servico.Servicos(pedido).Servicos);
            // An empty destination postal code is refused with a message instead of an empty list.
            pedido.CodigoPostalDestino = "";
            Assert.Equal("Código Postal de Destino Inválido", servico.Servicos(pedido).Message);

            var criada = servico.Criar(Pedido(user, codigoPostalDestino: "28001", pais: "ES"));
            var referencia = (string)Coluna("referenciacliente", criada.ID);
            // "outra" matches no consignment, so exactly one pair is returned, for the real
            // reference.
            var numeros = servico.NumerosCartaPorteReferencias(new NumeroCartaPorteReferenciaRequest { Utilizador = user, Referencias = new List<string> { referencia, "outra" } }).Numeros;
            Assert.Equal(criada.Numero, numeros.Single().Numero);
            Assert.Equal(referencia, numeros.Single().Referencia);
        }
    }
}
