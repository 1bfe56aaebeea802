/*
 * Origin and destination postcode and country, with the calling User, for a services lookup.
 */
using System.Web;
using Classes;

namespace Integration.WebService
{
    public class ServicosExpedicaoRequest
    {
        public string CodigoPostalOrigem;
        public string PaisOrigem;
        public string CodigoPostalDestino;
        public string PaisDestino;
        public User Utilizador;
    }
}
