/*
 * Return result carrying a PDF document encoded as a base64 string.
 */
using Classes;
using System.Web;

namespace Integration.WebService
{
    public class MultiplasEtiquetasReturn : Return
    {
        public string pdf_base64;
    }
}
