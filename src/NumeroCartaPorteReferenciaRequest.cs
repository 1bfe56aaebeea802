/*
 * Request pairing the calling User with a list of references.
 */
using System.Collections.Generic;
using System.Web;
using Classes;

namespace Integration.WebService
{
    public class NumeroCartaPorteReferenciaRequest
    {
        public User Utilizador;
        public List<string> Referencias;
    }
}
