/*
 * Converts a clsUtilizadores record into the web-service Utilizador model as an extension method,
 * copying the login, identity, role, contact and address fields one by one.
 */
using Classes;
using Integration.WebService.Models;

namespace Integration.WebService.DataMapper
{
    public static class UtilizadoresHelper
    {
        public static Utilizador clsUtilizadoresToUtilizador(this clsUtilizadores utilizador)
        {
            // A null source yields null rather than an empty Utilizador.
            if (utilizador == null)
                return null;

            // Only the properties listed here are set; every other member of the new Utilizador
            // keeps its default value.
            return new Utilizador
            {
                Username = utilizador.Username,
                Password = utilizador.Password,
                Nome = utilizador.Nome,
                Cargo = utilizador.Cargo,
                Email = utilizador.Email,
                Contacto = utilizador.Contacto,
                Telefone = utilizador.Telefone,
                Morada = utilizador.Morada,
                Codigo_Postal = utilizador.Codigo_Postal,
                Localidade = utilizador.Localidade,
                Pais = utilizador.Pais,
                DataLogin = utilizador.DataLogin,
                FilialExterna = utilizador.FilialExterna
            };
        }
    }
}
