/*
 * Courier record holding a courier code and a display name.
 */
using BLL;
using Classes;
using System.Web;

namespace Integration.WebService
{
    public class Estafeta
    {
        public string estafeta { get; set; }
        public string nome { get; set; }
    }
}
