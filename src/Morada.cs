/*
 * Address type that adds nothing to its base class, clsMorada.
 */
using System.Web;
using Classes;

namespace Integration.WebService
{
    public class Morada : clsMorada
    {
      
    }
}
