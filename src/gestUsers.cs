/*
 * Authenticates service callers and keeps a short-lived, process-wide cache of successful logins
 * in ListaUtilizadores. Validate and ValidateMassivo first reject a null user or a blank username
 * or password, then look for a cached entry with the same username ignoring case, the same plain
 * password and a DataLogin within MinutosCache minutes. On a miss they call the BLL login, store
 * the caller's plain password on the returned object so later cache lookups can match it, and
 * replace any older entry for that username. Both methods share Bloqueio and the same list, which
 * Global resets at application start.
 */
using BLL;
using Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Classes.Logistica;
using Transportes.Global.Common;

namespace Integration.WebService
{
    public class gestUsers
    {
        public static List<clsUtilizadores> ListaUtilizadores;
        /// <summary>Minutos durante os quais um login da cache vale sem ser validado de novo na base de dados.</summary>
        private const int MinutosCache = 5;
        private static readonly object Bloqueio = new object();

        /// <summary>
        /// Encodes Texto as UTF-16 little-endian bytes, hashes them with the algorithm CryptoConfig
        /// finds for Tipo, and returns the bytes as uppercase hex pairs joined by hyphens; a SHA1
        /// hash of 20 bytes gives 59 characters.
        /// </summary>
        public static string Hash(string Texto, string Tipo)
        {
            UnicodeEncoding ByteConverter = new UnicodeEncoding();
            byte[] data = ByteConverter.GetBytes(Texto);
            HashAlgorithm HA = CryptoConfig.CreateFromName(Tipo) as HashAlgorithm;
            byte[] hash = HA.ComputeHash(data);
            return BitConverter.ToString(hash);
        }

        public static clsUtilizadores Validate(User user)
        {
            clsUtilizadores utilizador = null;
            if (user == null)
                throw new Exception("Utilizador não especificado");
            if (string.IsNullOrEmpty(user.Username) || string.IsNullOrEmpty(user.Password))
                throw new Exception("Dados indicados inválidos");
            // The lock covers only the list access; the database login below runs outside it, so
            // concurrent misses for one user can both log in and the later Add wins.
            lock (Bloqueio)
            {
                if (ListaUtilizadores == null)
                    ListaUtilizadores = new List<clsUtilizadores>();

                // With DataLogin at 10:00, a call at 10:04 is served from the cache and one at
                // 10:06 goes back to the database.
                utilizador = ListaUtilizadores.Where(x => x.Username.ToLower() == user.Username.ToLower() && x.Password == user.Password && x.DataLogin > DateTime.Now.AddMinutes(-MinutosCache)).FirstOrDefault();
            }
            if (utilizador == null)
            {
                LoggingHelper.Information($"A fazer login: {user.Username}", LoggingCategoryType.Audit);
                // The database receives the SHA1 hash from Hash, not the plain password.
                utilizador = bllUtilizadores.LoginExterno(user.Username, gestUsers.Hash(user.Password, "SHA1"), "Service", "1.0.0.0");
                if (utilizador == null)
                    throw new Exception("Utilizador inválido");
                LoggingHelper.Information($"Login efetuado com sucesso: {user.Username}", LoggingCategoryType.Audit);
                // Without copying the plain password here, the cache comparison against
                // user.Password could not match on later calls.
                utilizador.Password = user.Password;
                lock (Bloqueio)
                {
                    // RemoveAll before Add keeps at most one entry per username,
                    // case-insensitively.
                    ListaUtilizadores.RemoveAll(x => x.Username.ToLower() == user.Username.ToLower());
                    ListaUtilizadores.Add(utilizador);
                }
            }
            else
                LoggingHelper.Information($"O utilizador {user.Username} já existia", LoggingCategoryType.Audit);

            return utilizador;
        }

        public static clsUtilizadores ValidateMassivo(User user)
        {
            clsUtilizadores utilizador = null;
            if (user == null)
                throw new Exception("Utilizador não especificado");
            if (string.IsNullOrEmpty(user.Username) || string.IsNullOrEmpty(user.Password))
                throw new Exception("Dados indicados inválidos");
            lock (Bloqueio)
            {
                if (ListaUtilizadores == null)
                    ListaUtilizadores = new List<clsUtilizadores>();

                utilizador = ListaUtilizadores.Where(x => x.Username.ToLower() == user.Username.ToLower() && x.Password == user.Password && x.DataLogin > DateTime.Now.AddMinutes(-MinutosCache)).FirstOrDefault();
            }
            if (utilizador == null)
            {
                LoggingHelper.Information($"A fazer login: {user.Username}", LoggingCategoryType.Audit);
                // Differs from Validate in passing the password as received, without Hash, to
                // LoginExternoMassivo.
                utilizador = bllUtilizadores.LoginExternoMassivo(user.Username, user.Password, "Service", "1.0.0.0");
                if (utilizador == null)
                    throw new Exception("Utilizador inválido");
                LoggingHelper.Information($"Login efetuado com sucesso: {user.Username}", LoggingCategoryType.Audit);
                utilizador.Password = user.Password;
                lock (Bloqueio)
                {
                    ListaUtilizadores.RemoveAll(x => x.Username.ToLower() == user.Username.ToLower());
                    ListaUtilizadores.Add(utilizador);
                }
            }
            else
                LoggingHelper.Information($"O utilizador {user.Username} já existia", LoggingCategoryType.Audit);

            return utilizador;
        }
    }
}
