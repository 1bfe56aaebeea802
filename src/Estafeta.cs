using BLL;
using Classes;
using System.Web;
using Integration.WebService.Business_Rules;

namespace Integration.WebService
{
    public class Estafeta
    {
        public string estafeta { get; set; }
        public string nome { get; set; }
    }
}
