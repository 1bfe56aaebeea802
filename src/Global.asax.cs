/*
 * Starts the web application: on each application start it points the business layer at the
 * "PackGest" connection string, gives gestUsers an empty login cache and registers the Web API
 * configuration. The remaining lifecycle handlers do nothing.
 */
using BLL;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web;
using System.Web.Http;
using Classes;
using Integration.WebService;

namespace Integration.WebService
{
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            bllBase.Carregar_String_Ligacao(ConfigurationManager.ConnectionStrings["PackGest"].ConnectionString);
            // Starting from an empty list means every cached login is gone after a restart, so
            // each user's first call goes to the database.
            gestUsers.ListaUtilizadores = new List<clsUtilizadores>();

            GlobalConfiguration.Configure(WebApiConfig.Register);
        }

        protected void Session_Start(object sender, EventArgs e)
        {
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {
        }

        protected void Application_Error(object sender, EventArgs e)
        {
        }

        protected void Session_End(object sender, EventArgs e)
        {
        }

        protected void Application_End(object sender, EventArgs e)
        {
        }
    }
}
