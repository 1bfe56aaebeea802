/*
 * Runs every SQL statement of the BLL: Comando binds parameters, Lista reads all rows through a
 * mapper into a list, Executar returns the affected-row count, and Texto reads nullable text.
 * Carregar_String_Ligacao must be called before any query, since every connection is built from
 * String_Ligacao.
 */
using System;
using System.Collections.Generic;
using Npgsql;

namespace BLL
{
    /// <summary>
    /// Ligação à base de dados: cada método abre uma NpgsqlConnection com a string carregada no arranque.
    /// Os parâmetros SQL são passados como pares nome, valor.
    /// </summary>
    public static class bllBase
    {
        public static string String_Ligacao { get; private set; }

        public static void Carregar_String_Ligacao(string stringLigacao)
        {
            String_Ligacao = stringLigacao;
        }

        internal static NpgsqlCommand Comando(NpgsqlConnection ligacao, string sql, object[] parametros)
        {
            NpgsqlCommand comando = new NpgsqlCommand(sql, ligacao);
            // Pairs are read two at a time, so an odd-length array throws IndexOutOfRangeException
            // at the last name; a null value is sent as DBNull, giving SQL NULL.
            for (int i = 0; i < parametros.Length; i += 2)
                comando.Parameters.AddWithValue((string)parametros[i], parametros[i + 1] ?? DBNull.Value);
            return comando;
        }

        /// <summary>
        /// The whole result is buffered before the connection closes, so a mapper must copy what it
        /// needs and must not keep the reader.
        /// </summary>
        internal static List<T> Lista<T>(string sql, Func<NpgsqlDataReader, T> ler, params object[] parametros)
        {
            List<T> lista = new List<T>();
            using (NpgsqlConnection ligacao = new NpgsqlConnection(String_Ligacao))
            {
                ligacao.Open();
                using (NpgsqlDataReader leitor = Comando(ligacao, sql, parametros).ExecuteReader())
                    while (leitor.Read())
                        lista.Add(ler(leitor));
            }
            return lista;
        }

        internal static int Executar(string sql, params object[] parametros)
        {
            using (NpgsqlConnection ligacao = new NpgsqlConnection(String_Ligacao))
            {
                ligacao.Open();
                // When sql holds several statements, the count returned is their total.
                return Comando(ligacao, sql, parametros).ExecuteNonQuery();
            }
        }

        internal static string Texto(NpgsqlDataReader leitor, string coluna)
        {
            object valor = leitor[coluna];
            // The cast needs a text-typed column; a value of another type throws
            // InvalidCastException.
            return valor == DBNull.Value ? null : (string)valor;
        }
    }
}
