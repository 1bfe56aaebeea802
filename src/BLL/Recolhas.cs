/*
 * Stores pickup requests with their volume lines, lists them for a courier, and records status
 * entries, courier transfers and read marks, all through bllBase with one connection per
 * statement. Every listing starts from the shared Select, which adds the client's display name,
 * and is mapped by Ler. Addresses are JSON text: serialised with Json.NET on insert, cast to jsonb
 * in SQL, and parsed back on read. TransferirRecolhas clears estafetaleitura and RegistarLeitura
 * sets it, so the flag starts false for each new courier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Classes;
using Newtonsoft.Json;
using Npgsql;

namespace BLL
{
    public static class Recolhas
    {
        /// <summary>
        /// A LEFT JOIN keeps a pickup whose client has no user row, with ClienteNome null;
        /// usernames are compared case-insensitively. The trailing space lets callers append WHERE
        /// directly.
        /// </summary>
        private const string Select = "SELECT r.*, u.nome AS clientenome FROM recolhas r LEFT JOIN utilizadores u ON lower(u.username) = lower(r.cliente) ";

        /// <summary>
        /// The direct casts need the exact column types (smallint for ncaixas, numeric for
        /// measures, integer for tipo), and a NULL in any of them throws. A NULL address column
        /// becomes the text "null", which Json.NET turns into a null clsMorada.
        /// </summary>
        private static Recolha Ler(NpgsqlDataReader leitor)
        {
            return new Recolha
            {
                Recolha = bllBase.Texto(leitor, "recolha"),
                Cliente = bllBase.Texto(leitor, "cliente"),
                ClienteNome = bllBase.Texto(leitor, "clientenome"),
                Referencia = bllBase.Texto(leitor, "referencia"),
                Data = (DateTime)leitor["data"],
                DataRecolhaPedida = (DateTime)leitor["datarecolhapedida"],
                Servico = bllBase.Texto(leitor, "servico"),
                TipoPacote = bllBase.Texto(leitor, "tipopacote"),
                DescricaoVolumes = bllBase.Texto(leitor, "descricaovolumes"),
                NCaixas = (short)leitor["ncaixas"],
                Comprimento = (decimal)leitor["comprimento"],
                Largura = (decimal)leitor["largura"],
                Altura = (decimal)leitor["altura"],
                Peso = (decimal)leitor["peso"],
                Observacoes = bllBase.Texto(leitor, "observacoes"),
                MoradaRecolha = JsonConvert.DeserializeObject<clsMorada>(bllBase.Texto(leitor, "moradarecolha") ?? "null"),
                MoradaEntrega = JsonConvert.DeserializeObject<clsMorada>(bllBase.Texto(leitor, "moradaentrega") ?? "null"),
                Tipo = (RecolhaTipos)(int)leitor["tipo"],
                Estafeta = bllBase.Texto(leitor, "estafeta"),
                EstafetaLeitura = (bool)leitor["estafetaleitura"],
                DataUltimaAlteracao = (DateTime)leitor["dataultimaalteracao"]
            };
        }

        /// <summary>
        /// Guarda a recolha e os seus volumes; o número da recolha fica em recolha.Recolha.
        /// </summary>
        public static void Inserir(Recolha recolha)
        {
            // Only the generated recolha number is read back, as a string from column 0; Single
            // throws if no row returns. A null address serialises to "null" and is stored as a
            // JSON null rather than SQL NULL.
            recolha.Recolha = bllBase.Lista("INSERT INTO recolhas (cliente, referencia, datarecolhapedida, servico, tipopacote, descricaovolumes, ncaixas, " +
                "comprimento, largura, altura, peso, observacoes, moradarecolha, moradaentrega, tipo) VALUES (@cliente, @referencia, @datarecolhapedida, " +
                "@servico, @tipopacote, @descricaovolumes, @ncaixas, @comprimento, @largura, @altura, @peso, @observacoes, @moradarecolha::jsonb, " +
                "@moradaentrega::jsonb, @tipo) RETURNING recolha", leitor => leitor.GetString(0),
                "cliente", recolha.Cliente, "referencia", recolha.Referencia, "datarecolhapedida", recolha.DataRecolhaPedida,
                "servico", recolha.Servico, "tipopacote", recolha.TipoPacote, "descricaovolumes", recolha.DescricaoVolumes,
                "ncaixas", recolha.NCaixas, "comprimento", recolha.Comprimento, "largura", recolha.Largura, "altura", recolha.Altura,
                "peso", recolha.Peso, "observacoes", recolha.Observacoes, "moradarecolha", JsonConvert.SerializeObject(recolha.MoradaRecolha),
                "moradaentrega", JsonConvert.SerializeObject(recolha.MoradaEntrega), "tipo", (int)recolha.Tipo).Single();

            // Volumes are inserted after the pickup, each on its own connection and in no shared
            // transaction, so a failure partway leaves the pickup and earlier volumes stored. A
            // null Volumes list skips this step. With no column list, the values must follow the
            // table's column order.
            recolha.Volumes?.ForEach(volume => bllBase.Executar("INSERT INTO recolhas_volumes VALUES (@recolha, @tipo, @tipo_pacote, @volumes, " +
                "@comprimento, @largura, @altura, @peso)", "recolha", recolha.Recolha, "tipo", volume.Tipo, "tipo_pacote", volume.Tipo_Pacote,
                "volumes", volume.Volumes, "comprimento", volume.Comprimento, "largura", volume.Largura, "altura", volume.Altura, "peso", volume.Peso));
        }

        /// <summary>
        /// Recolhas atribuídas ao estafeta.
        /// </summary>
        public static List<Recolha> getEstafetaRecolhas(string estafeta)
        {
            // The courier is matched exactly, case-sensitively, unlike the client join in Select.
            return bllBase.Lista(Select + "WHERE r.estafeta = @estafeta ORDER BY r.recolha", Ler, "estafeta", estafeta);
        }

        /// <summary>
        /// As recolhas pedidas que são do estafeta, com os seus volumes.
        /// </summary>
        public static List<Recolha> Lista(List<string> recolhas, string estafeta)
        {
            // ANY(@recolhas) takes the list as a text array; requested numbers that belong to
            // another courier are left out without error, an empty list gives no rows, and a null
            // list throws on ToArray.
            List<Recolha> lista = bllBase.Lista(Select + "WHERE r.recolha = ANY(@recolhas) AND r.estafeta = @estafeta ORDER BY r.recolha", Ler,
                "recolhas", recolhas.ToArray(), "estafeta", estafeta);
            // Volumes are loaded with one query per pickup after the main list is read, so N
            // pickups take N + 1 round trips.
            lista.ForEach(recolha => recolha.Volumes = bllBase.Lista("SELECT * FROM recolhas_volumes WHERE recolha = @recolha", leitor => new RecolhaVolume
            {
                Tipo = (int)leitor["tipo"],
                Tipo_Pacote = bllBase.Texto(leitor, "tipo_pacote"),
                Volumes = (short)leitor["volumes"],
                Comprimento = (decimal)leitor["comprimento"],
                Largura = (decimal)leitor["largura"],
                Altura = (decimal)leitor["altura"],
                Peso = (decimal)leitor["peso"]
            }, "recolha", recolha.Recolha));
            return lista;
        }

        public static void RegistarRecolhas(List<RegistoRecolha> registos)
        {
            // Each entry inserts a status row and refreshes dataultimaalteracao in one
            // two-statement command; entries run separately, so earlier entries stay stored if a
            // later one fails.
            registos.ForEach(registo => bllBase.Executar("INSERT INTO recolhas_registos VALUES (@recolha, @estado, @data, @observacoes); " +
                "UPDATE recolhas SET dataultimaalteracao = now() WHERE recolha = @recolha",
                "recolha", registo.Recolha, "estado", registo.Estado, "data", registo.Data, "observacoes", registo.Observacoes));
        }

        public static void TransferirRecolhas(List<RecolhaTransferencia> transferencias)
        {
            // Clears estafetaleitura for the new courier; an unknown recolha updates nothing and
            // raises no error.
            transferencias.ForEach(transferencia => bllBase.Executar("UPDATE recolhas SET estafeta = @estafeta, estafetaleitura = false, " +
                "dataultimaalteracao = now() WHERE recolha = @recolha", "recolha", transferencia.Recolha, "estafeta", transferencia.Estafeta));
        }

        public static void RegistarLeitura(List<string> recolhas)
        {
            // Marks all listed pickups in one statement, without checking which courier they
            // belong to.
            bllBase.Executar("UPDATE recolhas SET estafetaleitura = true WHERE recolha = ANY(@recolhas)",
                "recolhas", recolhas.ToArray());
        }
    }
}
