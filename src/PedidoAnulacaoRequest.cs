/*
 * Cancellation request identified by an optional ID and a number, plus the calling user.
 */
using System;
using System.Web;

namespace Integration.WebService
{
    public class PedidoAnulacaoRequest
    {
        public Guid? ID;
        public string Numero;
        public User Utilizador;
    }
}
