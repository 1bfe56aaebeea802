/*
 * Request carrying a list of RegistoRecolha entries to register.
 */
using System.Collections.Generic;
using System.Web;

using Classes;

namespace Integration.WebService
{
    public class RegistoRecolhaRequest
    {
        public List<RegistoRecolha> Recolhas;
    }
}
