/*
 * Measured weight, length, height and width for one barcode, plus the user submitting them.
 */
using Classes;
using System.Web;

namespace Integration.WebService
{
    public class AuditoriaVolumeRequest
    {
        public string Barcode;
        public decimal Peso;
        public decimal Comprimento;
        public decimal Altura;
        public decimal Largura;
        public User Utilizador;
    }
}
