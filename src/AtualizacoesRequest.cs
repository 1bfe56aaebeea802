/*
 * Request carrying a date and the calling User for update queries.
 */
using System;
using System.Web;

namespace Integration.WebService
{
    public class AtualizacoesRequest
    {
        public DateTime Data;
        public User Utilizador;
    }
}
