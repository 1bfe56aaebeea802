using System;
using System.Collections.Generic;
using Classes;

namespace Integration.WebService.DataMapper
{
    public static class RecolhasHelper
    {
        public static List<Models.RecolhaSimples> ListaRecolhaBaseToListaRecolhaSimples(IEnumerable<RecolhaBase> recolhas) { throw new NotImplementedException(); }
        public static List<Models.Recolha> ListaRecolhaBaseToListaRecolha(IEnumerable<RecolhaBase> recolhas) { throw new NotImplementedException(); }
    }
}
