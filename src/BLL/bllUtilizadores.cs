using System;
using System.Collections.Generic;
using System.Linq;
using Classes;
using Npgsql;

namespace BLL
{
    public static class bllUtilizadores
    {
        private static clsUtilizadores Ler(NpgsqlDataReader leitor)
        {
            return new clsUtilizadores
            {
                Username = bllBase.Texto(leitor, "username"),
                Password = bllBase.Texto(leitor, "password"),
                Nome = bllBase.Texto(leitor, "nome"),
                Cargo = bllBase.Texto(leitor, "cargo"),
                Email = bllBase.Texto(leitor, "email"),
                Contacto = bllBase.Texto(leitor, "contacto"),
                Telefone = bllBase.Texto(leitor, "telefone"),
                Morada = bllBase.Texto(leitor, "morada"),
                Codigo_Postal = bllBase.Texto(leitor, "codigo_postal"),
                Localidade = bllBase.Texto(leitor, "localidade"),
                Pais = bllBase.Texto(leitor, "pais"),
                Filial = bllBase.Texto(leitor, "filial"),
                FilialExterna = (bool)leitor["filialexterna"],
                DataLogin = leitor["datalogin"] == DBNull.Value ? DateTime.MinValue : (DateTime)leitor["datalogin"]
            };
        }

        /// <summary>
        /// Login de um utilizador pelo nome (sem distinção de maiúsculas) e pelo hash da password; regista a data do login.
        /// Devolve null quando não há correspondência.
        /// </summary>
        public static clsUtilizadores LoginExterno(string username, string hash, string aplicacao, string versao)
        {
            return bllBase.Lista("UPDATE utilizadores SET datalogin = now() WHERE lower(username) = lower(@username) AND password = @hash RETURNING *",
                Ler, "username", username, "hash", hash).FirstOrDefault();
        }

        public static clsUtilizadores LoginExternoMassivo(string username, string password, string aplicacao, string versao)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Utilizadores de um cargo numa filial, como código (username) e nome.
        /// </summary>
        public static List<clsSimples> ListaSimplesCargo(string cargo, string filial)
        {
            return bllBase.Lista("SELECT username, nome FROM utilizadores WHERE cargo = @cargo AND filial = @filial ORDER BY nome",
                leitor => new clsSimples { Codigo = bllBase.Texto(leitor, "username"), Nome = bllBase.Texto(leitor, "nome") },
                "cargo", cargo, "filial", filial);
        }

        public static clsUtilizadores FichaCompleta(string username)
        {
            throw new NotImplementedException();
        }

        public static object ValidarTermosAlertasAtivosClienteAceites(string cliente)
        {
            throw new NotImplementedException();
        }
    }
}
