/*
 * Request carrying a plain list of collection identifiers as strings.
 */
using System.Collections.Generic;
using System.Web;
using Classes;

namespace Integration.WebService
{
    public class RecolhasDadosRequest
    {
        public List<string> recolhas;
    }
}
