/*
 * Shared test helpers: they point the business layer at a local PostgreSQL database, run
 * parameterised SQL against it, recreate user rows, and build an HttpClient that drives the whole
 * Web API pipeline in memory, with optional Basic credentials. Parallel execution is disabled for
 * the assembly because every test works on the same database and reuses fixed usernames and rows.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web.Http;
using BLL;
using Integration.WebService;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Integration.WebService.Tests
{
    /// <summary>
    /// A base de dados local de db/up.sh, com as linhas que cada teste insere, e o servidor Web API em memória.
    /// </summary>
    public static class BaseDados
    {
        public const string Password = "segredo";

        static BaseDados()
        {
            // A static constructor runs once, before any member is first used. Every connection
            // opened in Valor therefore reads this string back through bllBase.String_Ligacao.
            bllBase.Carregar_String_Ligacao("Host=127.0.0.1;Port=5433;Database=packgest;Username=postgres");
        }

        public static void Executar(string sql, params object[] parametros)
        {
            Valor(sql, parametros);
        }

        public static object Valor(string sql, params object[] parametros)
        {
            using (var ligacao = new NpgsqlConnection(bllBase.String_Ligacao))
            {
                ligacao.Open();
                var comando = new NpgsqlCommand(sql, ligacao);
                // parametros alternates names and values: ("u", "ana", "p", x) adds @u and @p. A
                // null value is sent as DBNull. An odd count throws IndexOutOfRangeException on
                // the last name.
                for (int i = 0; i < parametros.Length; i += 2)
                    comando.Parameters.AddWithValue((string)parametros[i], parametros[i + 1] ?? DBNull.Value);
                // ExecuteScalar gives the first column of the first row, or null when there are no
                // rows. Executar discards this value.
                return comando.ExecuteScalar();
            }
        }

        /// <summary>Uma linha de utilizador (password "segredo") criada de novo, e o User que a usa.</summary>
        public static User Utilizador(string username, string cargo = "Cliente", string filial = "sede")
        {
            // Deleting first makes the insert repeatable across runs. It also resets any columns
            // that earlier tests changed on this user.
            Executar("DELETE FROM utilizadores WHERE username = @u", "u", username);
            Executar("INSERT INTO utilizadores (username, password, nome, cargo, filial) VALUES (@u, @p, @n, @c, @f)",
                "u", username, "p", gestUsers.Hash(Password, "SHA1"), "n", "Nome " + username, "c", cargo, "f", filial);
            return new User { Username = username, Password = Password };
        }

        public static HttpClient Cliente(string username = null)
        {
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            // With HttpServer as the handler, requests go through the configured routes, filters
            // and handlers with no network listener. The base address only serves to form request
            // URIs.
            var cliente = new HttpClient(new HttpServer(config)) { BaseAddress = new Uri("http://localhost/") };
            // The header always uses the shared Password, so only users created through Utilizador
            // can authenticate with it.
            if (username != null)
                cliente.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + Password)));
            return cliente;
        }
    }
}
