/*
 * Creates waybills with numbered packages, cancels and closes them, builds label and day-closing
 * PDFs through Pdf.Documento, and answers tracking, proof-of-delivery and document queries for a
 * client. Clients are compared with lower() on both sides throughout, so the client code is
 * case-insensitive. Inserir depends on Colunas and its values array lining up by position. Label
 * and status queries share private builders (Etiquetas, Estados, URLs) that take a SQL condition
 * and its name, value pairs, to which the builders add their own parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Classes;
using E1.Classes;

namespace BLL
{
    public static class bllCartas_Porte
    {
        /// <summary>
        /// Column names in insert order, each also used as its parameter name. Inserir's values
        /// array must list the matching properties in the same order, one for one, or values land
        /// in the wrong columns.
        /// </summary>
        private static readonly string[] Colunas = { "cliente", "utilizador", "servico", "servicofaturacao", "filialdestino", "tipo_pacote", "nomeremetente", "de",
            "telefoneremetente", "morada1remetente", "morada2remetente", "paisremetente", "codigopostalremetente", "cidaderemetente", "usa_estadoremetente",
            "emailremetente", "nomedestinatario", "para", "telefonedestinatario", "morada1destinatario", "morada2destinatario", "paisdestinatario",
            "codigopostaldestinatario", "cidadedestinatario", "usa_estadodestinatario", "emaildestinatario", "contra_reembolso", "valor", "pedido_documento",
            "pedido_documento_observacoes", "referenciacliente", "kgs" };

        /// <summary>
        /// Guarda a carta de porte e os seus pacotes; a carta de porte fica com o seu ID, Serie e número (Carta_Porte).
        /// </summary>
        public static void Inserir(clsCartas_Porte cp, TipoEtiqueta formato)
        {
            // kgs is not read from the object: the last value is the sum of package weights, for
            // example packages of 2.5 and 4 give 6.5. A null Pacotes list throws here.
            object[] valores = { cp.Cliente, cp.Utilizador, cp.Servico, cp.ServicoFaturacao, cp.FilialDestino, cp.Tipo_Pacote, cp.NomeRemetente, cp.De,
                cp.TelefoneRemetente, cp.Morada1Remetente, cp.Morada2Remetente, cp.PaisRemetente, cp.CodigoPostalRemetente, cp.CidadeRemetente,
                cp.USA_EstadoRemetente, cp.EmailRemetente, cp.NomeDestinatario, cp.Para, cp.TelefoneDestinatario, cp.Morada1Destinatario,
                cp.Morada2Destinatario, cp.PaisDestinatario, cp.CodigoPostalDestinatario, cp.CidadeDestinatario, cp.USA_EstadoDestinatario,
                cp.EmailDestinatario, cp.Contra_Reembolso, cp.Valor, cp.Pedido_Documento, cp.Pedido_Documento_Observacoes, cp.ReferenciaCliente,
                cp.Pacotes.Sum(p => p.Peso) };
            // Colunas builds both the column list and the parameter names, and SelectMany
            // interleaves them with valores into the name, value pairs bllBase expects: "cliente",
            // cp.Cliente, "utilizador", cp.Utilizador, and so on. If valores were shorter than
            // Colunas this would throw IndexOutOfRangeException. The database generates id, serie
            // and carta_porte, which are read back by position.
            clsCartas_Porte criada = bllBase.Lista("INSERT INTO cartas_porte (" + string.Join(", ", Colunas) + ") VALUES (@" + string.Join(", @", Colunas) +
                ") RETURNING id, serie, carta_porte", leitor => new clsCartas_Porte { ID = leitor.GetGuid(0).ToString(), Serie = leitor.GetString(1), Carta_Porte = leitor.GetInt32(2) },
                Colunas.SelectMany((coluna, i) => new[] { coluna, valores[i] }).ToArray()).Single();
            cp.ID = criada.ID;
            cp.Serie = criada.Serie;
            cp.Carta_Porte = criada.Carta_Porte;

            // Packages are numbered from 1 in list order and inserted one statement each after the
            // waybill exists, with the id sent as text and cast to uuid. No transaction ties them,
            // so a failure leaves the waybill with only the packages inserted before it.
            for (int i = 0; i < cp.Pacotes.Count; i++)
                bllBase.Executar("INSERT INTO cartas_porte_pacotes VALUES (@id::uuid, @pacote, @descricao, @peso, @comprimento, @largura, @altura)",
                    "id", cp.ID, "pacote", i + 1, "descricao", cp.Pacotes[i].Descricao, "peso", cp.Pacotes[i].Peso,
                    "comprimento", cp.Pacotes[i].Comprimento, "largura", cp.Pacotes[i].Largura, "altura", cp.Pacotes[i].Altura);
        }

        /// <summary>
        /// Anula a carta de porte aberta do cliente, pelo ID quando é dado, senão pelo número (série + carta de porte).
        /// </summary>
        public static void AnularCPCliente(Guid? id, string numero, string cliente)
        {
            // Only an Aberta waybill of this client changes; any other case updates zero rows and
            // throws. Guid.Empty is sent as NULL, so the CASE falls back to comparing serie ||
            // carta_porte with numero: series S with number 123 matches "S123".
            if (bllBase.Executar("UPDATE cartas_porte SET estado = 'Anulada' WHERE lower(cliente) = lower(@cliente) AND estado = 'Aberta' AND " +
                "(CASE WHEN @id::uuid IS NULL THEN serie || carta_porte = @numero ELSE id = @id END)", "cliente", cliente, "id", id == Guid.Empty ? null : id, "numero", numero) == 0)
                throw new Exception("A carta de porte não foi encontrada ou já não pode ser anulada!");
        }

        public static List<CartaPorteReferencia> getClienteReferenciaCartasPorte(string cliente, List<string> referencias)
        {
            // Cancelled waybills are skipped; a reference with several waybills gives one row
            // each, oldest first. Column 1 is serie || carta_porte, read as text.
            return bllBase.Lista("SELECT referenciacliente, serie || carta_porte FROM cartas_porte WHERE lower(cliente) = lower(@cliente) AND estado <> 'Anulada' " +
                "AND referenciacliente = ANY(@referencias) ORDER BY referenciacliente, data", leitor => new CartaPorteReferencia
                {
                    Referencia = leitor.GetString(0),
                    Numero = leitor.GetString(1)
                }, "cliente", cliente, "referencias", referencias.ToArray());
        }
        /// <summary>
        /// Etiqueta das cartas de porte da condição: um PDF com uma página por pacote (só a do pacote dado quando pacote não é 0); null quando não há nenhuma.
        /// </summary>
        private static List<clsEtiqueta> Etiquetas(string condicao, int pacote, params object[] parametros)
        {
            // One row per package, each mapped to the text lines of one label; Pdf.Documento
            // starts a new page for each row, so every package gets its own 100 by 150 mm page.
            // The pacotes subquery counts all packages of the waybill, so asking for package 2 of
            // 3 still prints "Pacote 2 de 3". NULL columns print as empty text, since DBNull
            // converts to an empty string in concatenation. The condition goes into the SQL text,
            // and pacote is appended to its parameters.
            List<string[]> paginas = bllBase.Lista("SELECT cp.*, p.pacote, p.peso, (SELECT count(*) FROM cartas_porte_pacotes WHERE carta_porte = cp.id) AS pacotes " +
                "FROM cartas_porte cp JOIN cartas_porte_pacotes p ON p.carta_porte = cp.id WHERE " + condicao + " AND (@pacote = 0 OR p.pacote = @pacote) ORDER BY p.pacote",
                leitor => new[]
                {
                    "Carta de porte " + leitor["serie"] + leitor["carta_porte"],
                    "Serviço: " + leitor["servico"],
                    "Pacote " + leitor["pacote"] + " de " + leitor["pacotes"] + " - " + leitor["peso"] + " kg",
                    "",
                    "Remetente: " + leitor["nomeremetente"],
                    leitor["morada1remetente"] + " " + leitor["morada2remetente"],
                    leitor["codigopostalremetente"] + " " + leitor["cidaderemetente"] + " " + leitor["paisremetente"],
                    "",
                    "Destinatário: " + leitor["nomedestinatario"],
                    leitor["morada1destinatario"] + " " + leitor["morada2destinatario"],
                    leitor["codigopostaldestinatario"] + " " + leitor["cidadedestinatario"] + " " + leitor["paisdestinatario"],
                    "Referência: " + leitor["referenciacliente"]
                }, parametros.Concat(new object[] { "pacote", pacote }).ToArray());
            // null rather than an empty list when no row matched, which includes a pacote number
            // the waybill does not have.
            return paginas.Count == 0 ? null : new List<clsEtiqueta> { new clsEtiqueta { Format = TipoEtiqueta.PDF, File = Pdf.Documento(paginas, 100, 150) } };
        }

        public static List<clsEtiqueta> Carta_Porte_Etiqueta_ID(string id, TipoEtiqueta formato, int posicao)
        {
            // The id text is cast to uuid in SQL, so a malformed id makes the query throw; posicao
            // 0 prints every package.
            return Etiquetas("cp.id = @id::uuid", posicao, "id", id);
        }

        public static List<clsEtiqueta> Carta_Porte_Etiqueta(string cliente, int cartaPorte, string serie, TipoEtiqueta formato, int posicao)
        {
            // The waybill is matched by client, number and series together; posicao picks one
            // package, or all when it is 0.
            return Etiquetas("lower(cp.cliente) = lower(@cliente) AND cp.carta_porte = @carta_porte AND cp.serie = @serie", posicao,
                "cliente", cliente, "carta_porte", cartaPorte, "serie", serie);
        }

        /// <summary>
        /// Fecha as cartas de porte abertas de hoje do cliente.
        /// </summary>
        public static void Fechar_Dia(string cliente, string utilizador)
        {
            // current_date is the database server's date, so "today" follows its time zone; only
            // Aberta rows are closed, and a day with none updates nothing without error.
            bllBase.Executar("UPDATE cartas_porte SET estado = 'Fechada' WHERE lower(cliente) = lower(@cliente) AND estado = 'Aberta' AND data::date = current_date",
                "cliente", cliente);
        }

        /// <summary>
        /// Relatório em PDF das cartas de porte (não anuladas) do cliente nesse dia.
        /// </summary>
        public static clsEtiqueta FechoDiaReport(DateTime dia, clsUtilizadores utilizador)
        {
            // The first line is the title, which Pdf.Documento draws in bold; all lines form one
            // group on A4 (210 by 297 mm) that continues on a new page when the page fills.
            List<string> linhas = new List<string> { "Fecho do dia " + dia.ToString("dd/MM/yyyy") + " - " + utilizador.Username + " " + utilizador.Nome };
            // The client is the user's Username. @dia::date drops the time part of dia, and each
            // waybill's data is cut to its date for the comparison; Aberta and Fechada waybills
            // are listed, and the state is printed last.
            linhas.AddRange(bllBase.Lista("SELECT cp.*, (SELECT count(*) FROM cartas_porte_pacotes WHERE carta_porte = cp.id) AS pacotes FROM cartas_porte cp " +
                "WHERE lower(cliente) = lower(@cliente) AND data::date = @dia::date AND estado <> 'Anulada' ORDER BY carta_porte",
                leitor => string.Format("{0}{1}  {2}  {3} {4} {5}  {6} vol.  {7} kg  {8}", leitor["serie"], leitor["carta_porte"], leitor["servico"],
                    leitor["nomedestinatario"], leitor["codigopostaldestinatario"], leitor["paisdestinatario"], leitor["pacotes"], leitor["kgs"], leitor["estado"]),
                "cliente", utilizador.Username, "dia", dia));
            // Lines minus the title: a title plus 4 waybill lines gives "Total: 4".
            linhas.Add("Total: " + (linhas.Count - 1) + " cartas de porte");
            return new clsEtiqueta { Format = TipoEtiqueta.PDF, File = Pdf.Documento(new[] { linhas }, 210, 297) };
        }

        /// <summary>
        /// Clientes da filial com cartas de porte do dia, de serviços da empresa, ainda por verificar (e quantas).
        /// </summary>
        public static List<ClientesPorVerificar> Lista_Em_Falta_Verificar_2(string empresa, string filial, DateTime dia)
        {
            // One row per client of the branch with unverified, non-cancelled waybills of this day
            // on services of the company; clients with none do not appear. count(*) is bigint, so
            // ::int lets the (int) cast below succeed.
            return bllBase.Lista("SELECT u.username AS cliente, u.nome, count(*)::int AS cartasporte FROM cartas_porte cp JOIN utilizadores u ON lower(u.username) = lower(cp.cliente) " +
                "JOIN servicos s ON s.servico = cp.servico WHERE s.empresa_servico = @empresa AND u.filial = @filial AND cp.data::date = @dia::date " +
                "AND NOT cp.verificada AND cp.estado <> 'Anulada' GROUP BY u.username, u.nome ORDER BY u.username", leitor => new ClientesPorVerificar
                {
                    Cliente = bllBase.Texto(leitor, "cliente"),
                    Nome = bllBase.Texto(leitor, "nome"),
                    CartasPorte = (int)leitor["cartasporte"]
                }, "empresa", empresa, "filial", filial, "dia", dia);
        }

        public static void AuditarVolume(AuditoriaVolume auditoria)
        {
            // Only inserts the measured values; nothing here compares them with the waybill's
            // declared weight or sizes.
            bllBase.Executar("INSERT INTO auditorias_volumes (barcode, peso, comprimento, altura, largura, operador) VALUES (@barcode, @peso, @comprimento, @altura, @largura, @operador)",
                "barcode", auditoria.Barcode, "peso", auditoria.Peso, "comprimento", auditoria.Comprimento, "altura", auditoria.Altura,
                "largura", auditoria.Largura, "operador", auditoria.Operador);
        }

        /// <summary>
        /// Estados das cartas de porte do cliente que cumprem a condição, por ordem de data.
        /// </summary>
        private static List<clsCP_Estados> Estados(string condicao, params object[] parametros)
        {
            // condicao is inserted after the client filter, and parametros must carry "cliente"
            // plus every name the condition uses. Each status event is one row, so a waybill
            // yields several, ordered by e.data. The reader resolves "carta_porte" by name to the
            // first such column, cp.carta_porte, listed before e.*; e.carta_porte holds the
            // waybill id.
            return bllBase.Lista("SELECT cp.serie, cp.carta_porte, e.* FROM cartas_porte_estados e JOIN cartas_porte cp ON cp.id = e.carta_porte " +
                "WHERE lower(cp.cliente) = lower(@cliente) AND " + condicao + " ORDER BY e.data", leitor => new clsCP_Estados
                {
                    Serie = bllBase.Texto(leitor, "serie"),
                    Carta_Porte = (int)leitor["carta_porte"],
                    Estado = bllBase.Texto(leitor, "estado"),
                    Observacoes = bllBase.Texto(leitor, "observacoes"),
                    Data = (DateTime)leitor["data"],
                    Prova_Entrega = bllBase.Texto(leitor, "prova_entrega")
                }, parametros);
        }

        private static List<ItemURL> URLs(string sql, string cliente, DateTime data)
        {
            // Reads by position: waybill number text, URL, date; the SQL given must produce those
            // three columns in that order and use @cliente and @data.
            return bllBase.Lista(sql, leitor => new ItemURL { CartaPorte = leitor.GetString(0), URL = leitor.GetString(1), Data = leitor.GetDateTime(2) },
                "cliente", cliente, "data", data);
        }

        public static List<clsCP_Estados> ListaAtualizacaoEstados(string cliente, DateTime data)
        {
            // Inclusive bound: events stamped exactly at data are returned again.
            return Estados("e.data >= @data", "cliente", cliente, "data", data);
        }

        /// <summary>
        /// Provas de entrega (a imagem guardada com o estado) do cliente desde a data.
        /// </summary>
        public static List<ItemURL> ListaAtualizacaoPODs(string cliente, DateTime data)
        {
            // Only status events carrying a proof of delivery; prova_entrega is returned as the
            // URL.
            return URLs("SELECT cp.serie || cp.carta_porte, e.prova_entrega, e.data FROM cartas_porte_estados e JOIN cartas_porte cp ON cp.id = e.carta_porte " +
                "WHERE lower(cp.cliente) = lower(@cliente) AND e.prova_entrega IS NOT NULL AND e.data >= @data ORDER BY e.data", cliente, data);
        }

        public static List<ItemURL> ListaAtualizacaoDACs(string cliente, DateTime data)
        {
            // DAC documents come from their own table, each row already holding its URL; the date
            // bound is inclusive.
            return URLs("SELECT cp.serie || cp.carta_porte, d.url, d.data FROM cartas_porte_dacs d JOIN cartas_porte cp ON cp.id = d.carta_porte " +
                "WHERE lower(cp.cliente) = lower(@cliente) AND d.data >= @data ORDER BY d.data", cliente, data);
        }

        public static List<clsCP_Estados> TrackingClienteReferencia(string cliente, string referencia)
        {
            // Every waybill of the client with that reference contributes its events, merged by
            // date; cancelled waybills are not filtered out here.
            return Estados("cp.referenciacliente = @referencia", "cliente", cliente, "referencia", referencia);
        }

        public static List<clsCP_Estados> TrackingClienteAWB(string cliente, string awb)
        {
            // The AWB is matched against series and number joined, the same serie || carta_porte
            // form used by the other lookups.
            return Estados("cp.serie || cp.carta_porte = @awb", "cliente", cliente, "awb", awb);
        }
    }
}
