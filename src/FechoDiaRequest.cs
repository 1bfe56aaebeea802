/*
 * Request for an optional day together with the calling User.
 */
using System;
using System.Web;

namespace Integration.WebService
{
    public class FechoDiaRequest
    {
        public DateTime? Dia;
        public User Utilizador;
    }
}
