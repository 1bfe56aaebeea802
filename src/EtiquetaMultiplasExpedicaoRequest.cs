/*
 * Request for one label layout covering a list of numbers, with an optional ID and the user.
 */
using System;
using System.Collections.Generic;
using Classes;
using System.Web;

namespace Integration.WebService
{
    public class EtiquetaMultiplasExpedicaoRequest
    {
        public Guid? ID;
        public List<string> Numero;
        public Label Etiqueta;
        public User Utilizador;
    }
}
