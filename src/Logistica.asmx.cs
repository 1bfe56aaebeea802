/*
 * Exposes a SOAP method that returns the current stock of boxes for the calling user. StockAtual
 * validates the user through gestUsers, asks bllCaixas for that username's clients and locators,
 * and flattens them into one list; any exception becomes a NOK reply carrying its message.
 */
using BLL;
using BLL.Logistica;
using Classes;
using Classes.Logistica;
using Integration.WebService.DataMapper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using Integration.WebService.Returns;

namespace Integration.WebService
{
    /// <summary>
    /// Summary description for Logistica
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class Logistica : System.Web.Services.WebService
    {
        [WebMethod]
        /// <summary>
        /// Obter Stock Atual
        /// </summary>
        /// <param name="Utilizador">Objecto User</param>
        /// <returns>StocksReturn</returns>
        public StocksReturn StockAtual(User Utilizador)
        {
            // State starts as Ok and is changed only by the catch block.
            StocksReturn result = new StocksReturn
            {
                State = States.Ok
            };

            try
            {
                clsUtilizadores user = gestUsers.Validate(Utilizador);
                List<clsClienteLocalizadores> stock = bllCaixas.getClientesLocalizadorCaixas(Utilizador.Username, "", "", "", false, null, null, null);
                result.Caixas = new List<clsCaixa>();
                // Clients or locators with a null list are skipped; a null stock leaves Caixas as
                // the empty list created above, still with State Ok.
                if (stock != null)
                    stock.ForEach(cliente => { if (cliente.Localizadores != null) cliente.Localizadores.ForEach(localizador => { result.Caixas.AddRange(localizador.Caixas); }); });
            }
            catch (Exception ex)
            {
                result.State = States.NOK;
                result.Message = ex.Message;
            }

            return result;
        }
    }
}
