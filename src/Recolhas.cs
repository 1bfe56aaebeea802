/*
 * Return results for courier collections: one lists collection identifiers as strings, the other
 * lists RecolhaSimples items.
 */
using System.Collections.Generic;
using System.Web;
using Integration.WebService.Models;

namespace Integration.WebService
{
    public class PedidoEstafetaRecolhasReturn : Return
    {
        public List<string> Recolhas { get; set; }
    }
    public class PedidoEstafetaRecolhasDataAlteracaoReturn : Return
    {
        public List<RecolhaSimples> Recolhas { get; set; }
    }
}
