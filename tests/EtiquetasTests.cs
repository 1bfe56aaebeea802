/*
 * Tests the label, multiple-label, day-closing and closing-report operations of the Expedicoes
 * service by calling it directly, not over HTTP. Each test seeds clients through
 * ExpedicoesTests.Clientes and creates consignments through Criar. Returned PDFs are measured by
 * their page count with PdfSharp.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Classes;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Integration.WebService.Tests
{
    public class EtiquetasTests
    {
        private readonly Expedicoes servico = new Expedicoes();

        private static int Paginas(string base64)
        {
            // Decodes the base64 text and opens it in Import mode only to read PageCount. Invalid
            // base64 or a non-PDF body throws and fails the test.
            return PdfReader.Open(new MemoryStream(Convert.FromBase64String(base64)), PdfDocumentOpenMode.Import).PageCount;
        }

        private PedidoExpedicaoReturn Criar(User user, bool etiqueta = false)
        {
            // The destination is 28001 in ES. With this request, ExpedicoesTests shows service
            // T-NAC kept as sent and the declared weight stored unchanged.
            var pedido = ExpedicoesTests.Pedido(user, codigoPostalDestino: "28001", pais: "ES");
            if (etiqueta)
                pedido.Etiqueta = new Label { Formato = TipoEtiqueta.PDF };
            return servico.Criar(pedido);
        }

        [Fact]
        public void CriarEEtiqueta_UmPdfComUmaPaginaPorPacote()
        {
            User user = ExpedicoesTests.Clientes();
            var criada = Criar(user, true);
            // Pedido sets NCaixas = 2, so the single label PDF should have two pages. Etiqueta
            // should match the first entry of Etiquetas.
            Assert.Equal(2, Paginas(criada.Etiquetas.Single().base64Label));
            Assert.Equal(criada.Etiquetas[0].base64Label, criada.Etiqueta.base64Label);

            var label = new Label { Formato = TipoEtiqueta.PDF };
            var porID = servico.Etiqueta(new EtiquetaExpedicaoRequest { ID = criada.ID, Etiqueta = label, Utilizador = user });
            Assert.Equal(2, Paginas(porID.Etiquetas.Single().base64Label));
            // This test does not create the UserMassivot_exp_cli row. The assertions expect that
            // user to get, by Numero, exactly one PDF label for t_exp_cli's consignment.
            var massivo = servico.Etiqueta(new EtiquetaExpedicaoRequest { Numero = criada.Numero, Etiqueta = label, Utilizador = new User { Username = "UserMassivot_exp_cli", Password = BaseDados.Password } });
            Assert.Equal(TipoEtiqueta.PDF, massivo.Etiqueta.Formato);
            Assert.Single(massivo.Etiquetas);

            // t_exp_cli2, also created by Clientes, gets the not-found message. A consignment of
            // another client therefore looks the same as one that does not exist.
            var outroCliente = servico.Etiqueta(new EtiquetaExpedicaoRequest { Numero = criada.Numero, Etiqueta = label, Utilizador = new User { Username = "t_exp_cli2", Password = BaseDados.Password } });
            Assert.Equal(States.NOK, outroCliente.State);
            Assert.Equal("A carta de porte não foi encontrada!", outroCliente.Message);
        }

        [Fact]
        public void MultiplasEtiquetas_JuntaAsEtiquetasOuFalhaComMensagem()
        {
            User user = ExpedicoesTests.Clientes();
            // Two consignments of two boxes each, so the merged PDF should have 2 × 2 = 4 pages.
            var numeros = new List<string> { Criar(user).Numero, Criar(user).Numero };
            var label = new Label { Formato = TipoEtiqueta.PDF };

            var juntas = servico.MultiplasEtiquetas(new EtiquetaMultiplasExpedicaoRequest { Numero = numeros, Etiqueta = label, Utilizador = user });
            Assert.Equal(States.Ok, juntas.State);
            Assert.Equal(4, Paginas(juntas.pdf_base64));

            // One unknown number fails the whole request with the not-found message; the labels
            // that were found are not merged.
            var falha = servico.MultiplasEtiquetas(new EtiquetaMultiplasExpedicaoRequest { Numero = new List<string> { numeros[0], "99999999" }, Etiqueta = label, Utilizador = user });
            Assert.Equal(States.NOK, falha.State);
            Assert.Equal("A carta de porte não foi encontrada!", falha.Message);
            // A request with Etiqueta unset is refused with this message.
            Assert.Equal("Tipo de Etiqueta Inválida", servico.MultiplasEtiquetas(new EtiquetaMultiplasExpedicaoRequest { Numero = numeros, Utilizador = user }).Message);
        }

        [Fact]
        public void FecharDiaEFechoDiaReport()
        {
            User user = ExpedicoesTests.Clientes();
            var abertas = Enumerable.Range(0, 3).Select(i => Criar(user).ID).ToList();
            // Back-dates the third consignment by one day. FecharDia should then leave it Aberta
            // while closing the other two.
            BaseDados.Executar("UPDATE cartas_porte SET data = now() - interval '1 day' WHERE id = @id", "id", abertas[2]);

            var fecho = servico.FecharDia(new FechoDiaRequest { Utilizador = user });
            Assert.Equal(States.Ok, fecho.State);
            Assert.Equal(TipoEtiqueta.PDF, fecho.Report.Formato);
            Assert.True(Paginas(fecho.Report.base64Label) >= 1);
            // Ordered by date descending, the two consignments from today come first and the
            // back-dated one comes last.
            Assert.Equal("Fechada Fechada Aberta", BaseDados.Valor("SELECT string_agg(estado, ' ' ORDER BY data DESC, carta_porte) FROM cartas_porte WHERE id = ANY(@ids)", "ids", abertas.ToArray()));

            var ontem = servico.FechoDiaReport(new FechoDiaRequest { Dia = DateTime.Today.AddDays(-1), Utilizador = user });
            Assert.Equal(1, Paginas(ontem.Report.base64Label));
            // A request without Dia is refused with "Dia de fecho inválido".
            Assert.Equal("Dia de fecho inválido", servico.FechoDiaReport(new FechoDiaRequest { Utilizador = user }).Message);
        }
    }
}
