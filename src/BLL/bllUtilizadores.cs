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
                Entidade = leitor["entidade"] as Guid?,
                ConverterInterno = (bool)leitor["converterinterno"],
                RecolhaBrarotra = (bool)leitor["recolhabrarotra"],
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

        /// <summary>
        /// Login de um cliente de envios massivos, que chega com a password em claro.
        /// </summary>
        public static clsUtilizadores LoginExternoMassivo(string username, string password, string aplicacao, string versao)
        {
            return LoginExterno(username, Integration.WebService.gestUsers.Hash(password, "SHA1"), aplicacao, versao);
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

        /// <summary>
        /// O utilizador com os seus serviços ativos.
        /// </summary>
        public static clsUtilizadores FichaCompleta(string username)
        {
            clsUtilizadores utilizador = bllBase.Lista("SELECT * FROM utilizadores WHERE lower(username) = lower(@username)", Ler, "username", username).Single();
            utilizador.Servicos = bllServicos.Lista("SELECT s.* FROM servicos s JOIN utilizadores_servicos us ON us.servico = s.servico " +
                "WHERE lower(us.username) = lower(@username) AND us.ativo ORDER BY s.servico", "username", username);
            return utilizador;
        }

        /// <summary>
        /// O primeiro alerta ativo que o cliente ainda não aceitou; null quando não há nenhum.
        /// </summary>
        public static string ValidarTermosAlertasAtivosClienteAceites(string cliente)
        {
            return bllBase.Lista("SELECT texto FROM alertas a WHERE ativo AND NOT EXISTS (SELECT 1 FROM alertas_aceites WHERE alerta = a.id AND " +
                "lower(cliente) = lower(@cliente)) ORDER BY id LIMIT 1", leitor => leitor.GetString(0), "cliente", cliente).FirstOrDefault();
        }
    }
}
