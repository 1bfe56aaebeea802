/*
 * Sets up Web API routing and response compression. Attribute routes are mapped before the
 * conventional api/{controller}/{id} route, so attribute-routed actions are registered.
 */
using Microsoft.AspNet.WebApi.Extensions.Compression.Server;
using System.Net.Http.Extensions.Compression.Core.Compressors;
using System.Net.Http.Extensions.Compression.Core.Interfaces;
using System.Web.Http;

namespace Integration.WebService
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.MapHttpAttributeRoutes();

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            // Inserting at index 0 makes compression the first message handler. It is added to
            // GlobalConfiguration.Configuration rather than to the config parameter.
            GlobalConfiguration.Configuration.MessageHandlers.Insert(0, new ServerCompressionHandler(new ICompressor[]
                                                                              {
                                                                                    new GZipCompressor(),
                                                                                    new DeflateCompressor(),
                                                                              }));
        }
    }
}
