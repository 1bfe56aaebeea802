using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace BLL
{
    /// <summary>
    /// Documentos PDF (etiquetas e relatórios) em texto simples, em base64, com as fontes DejaVu do sistema.
    /// </summary>
    internal static class Pdf
    {
        private class FontesDejaVu : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                return new FontResolverInfo(isBold ? "DejaVuSans-Bold" : "DejaVuSans");
            }

            public byte[] GetFont(string faceName)
            {
                return File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/" + faceName + ".ttf");
            }
        }

        static Pdf()
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new FontesDejaVu();
        }

        /// <summary>
        /// Um documento em páginas do tamanho dado (mm): cada grupo de linhas começa numa página nova, com a primeira linha em destaque, e continua noutra página quando a página enche.
        /// </summary>
        public static string Documento(IEnumerable<IList<string>> grupos, double largura, double altura)
        {
            XFont titulo = new XFont("DejaVu Sans", 12, XFontStyleEx.Bold);
            XFont texto = new XFont("DejaVu Sans", 9);
            using (PdfDocument documento = new PdfDocument())
            using (MemoryStream ficheiro = new MemoryStream())
            {
                XGraphics pagina = null;
                double y = 0;
                foreach (IList<string> linhas in grupos)
                    for (int i = 0; i < linhas.Count; i++)
                    {
                        if (i == 0 || y > XUnit.FromMillimeter(altura - 10).Point)
                        {
                            pagina?.Dispose();
                            PdfPage nova = documento.AddPage();
                            nova.Width = XUnit.FromMillimeter(largura);
                            nova.Height = XUnit.FromMillimeter(altura);
                            pagina = XGraphics.FromPdfPage(nova);
                            y = XUnit.FromMillimeter(12).Point;
                        }
                        pagina.DrawString(linhas[i] ?? "", i == 0 ? titulo : texto, XBrushes.Black, XUnit.FromMillimeter(8).Point, y);
                        y += i == 0 ? 20 : 13;
                    }
                pagina?.Dispose();
                documento.Save(ficheiro, false);
                return Convert.ToBase64String(ficheiro.ToArray());
            }
        }
    }
}
