/*
 * Request carrying a list of RegistoUsoViatura vehicle usage entries.
 */
using System.Collections.Generic;
using System.Web;

using Classes;

namespace Integration.WebService
{
    public class RegistoUsoViaturasRequest
    {
        public List<RegistoUsoViatura> registos { get; set; }
    }
}
