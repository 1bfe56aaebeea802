/*
 * Return result extended with the couriers listed for a branch.
 */
using Integration.WebService.Models;
using System.Collections.Generic;
using System.Web;

namespace Integration.WebService
{
    public class FilialEstafetasReturn : Return
    {
        public IEnumerable<Estafeta> estafetas { get; set; }
    }
}
