/*
 * Reads and writes picking sessions, active companies, shipping orders, logistic positions and
 * boxes in PostgreSQL through bllBase, which opens a fresh connection for each statement and binds
 * name, value parameter pairs. Row mapping lives in reader lambdas or shared helpers
 * (SessoesPicagem.Ler, bllCaixas.Lista, bllCaixas.Posicoes), so several queries reuse one
 * projection. A box's state moves in SQL: InserirCaixaBarcode sets it Disponivel and may link it
 * to a free order line, RegistarCaixa links it to its order line and stores the waybill, and
 * PicarCaixa marks it Picada and frees the line. Updates that must touch a row go through Alterar,
 * which throws on zero rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Classes;
using Classes.Logistica;
using Npgsql;

namespace BLL
{
    public static class SessoesPicagem
    {
        /// <summary>
        /// Sessões de picagem de uma empresa numa filial, as mais recentes primeiro.
        /// </summary>
        public static List<SessaoPicagem> Lista(string empresa, string filial)
        {
            // Filters on company and branch together, so a session of the same branch under
            // another company is left out.
            return bllBase.Lista("SELECT * FROM sessoes_picagem WHERE empresa = @empresa AND filial = @filial ORDER BY data DESC", Ler, "empresa", empresa, "filial", filial);
        }

        /// <summary>
        /// id and data are cast directly, so a NULL in either throws InvalidCastException; the text
        /// columns become null through bllBase.Texto.
        /// </summary>
        private static SessaoPicagem Ler(NpgsqlDataReader leitor)
        {
            return new SessaoPicagem
            {
                ID = (int)leitor["id"],
                Empresa = bllBase.Texto(leitor, "empresa"),
                Filial = bllBase.Texto(leitor, "filial"),
                Operador = bllBase.Texto(leitor, "operador"),
                Data = (DateTime)leitor["data"]
            };
        }

        /// <summary>
        /// Nova sessão na filial do operador; a sessão fica com o seu ID, filial e data.
        /// </summary>
        public static void Inserir(SessaoPicagem sessao)
        {
            // The branch is not taken from the caller: the scalar subquery looks it up from the
            // operator's user row, matching the username case-insensitively, and yields NULL when
            // no user matches. RETURNING * lets the same Ler mapper read back the id and data the
            // database generated. Single throws unless exactly one row comes back.
            SessaoPicagem criada = bllBase.Lista("INSERT INTO sessoes_picagem (empresa, filial, operador) SELECT @empresa, " +
                "(SELECT filial FROM utilizadores WHERE lower(username) = lower(@operador)), @operador RETURNING *", Ler, "empresa", sessao.Empresa, "operador", sessao.Operador).Single();
            // Only these three values are copied back; the caller's Empresa and Operador stay as
            // sent.
            sessao.ID = criada.ID;
            sessao.Filial = criada.Filial;
            sessao.Data = criada.Data;
        }

        /// <summary>
        /// Regista as leituras; devolve um erro por cada leitura de uma sessão que não existe ou já lida nessa sessão.
        /// </summary>
        public static List<ErroPicagem> InserirLeituras(List<Picagem> picagens)
        {
            // The INSERT runs inside the Where predicate, so each reading is inserted once only
            // because ToList enumerates the query a single time. The INSERT ... SELECT yields no
            // row when the session id is not in sessoes_picagem, and ON CONFLICT DO NOTHING skips
            // a row that clashes with a unique constraint, so a count of 0 covers both cases. With
            // no column list, the selected values must follow the table's column order: session
            // id, barcode, date. Each reading uses its own connection, so readings stored before
            // an exception stay stored.
            return picagens.Where(picagem => bllBase.Executar("INSERT INTO picagens SELECT id, @barcode, @data FROM sessoes_picagem WHERE id = @sessao ON CONFLICT DO NOTHING",
                "sessao", picagem.Sessao, "barcode", picagem.Barcode, "data", picagem.Data) == 0)
                .Select(picagem => new ErroPicagem { Barcode = picagem.Barcode, Erro = "Sessão de picagem inexistente ou leitura repetida" }).ToList();
        }
    }

    public static class bllEmpresas
    {
        /// <summary>
        /// Only companies flagged ativa, sorted by name; just the code and name columns are read.
        /// </summary>
        public static List<clsEmpresas> ListaAtivas()
        {
            return bllBase.Lista("SELECT empresa, nome FROM empresas WHERE ativa ORDER BY nome",
                leitor => new clsEmpresas { Empresa = bllBase.Texto(leitor, "empresa"), Nome = bllBase.Texto(leitor, "nome") });
        }
    }
}

namespace BLL.Logistica
{
    public static class bllPedidos_Expedicao
    {
        /// <summary>
        /// Returns null when no order has that number. Carta_Porte uses an as-cast, so a NULL
        /// column gives null instead of throwing; pedido, id and semexpedicao are cast directly and
        /// must be non-null.
        /// </summary>
        public static clsPedidos_Expedicao Ficha(long pedido)
        {
            return bllBase.Lista("SELECT * FROM pedidos_expedicao WHERE pedido = @pedido", leitor => new clsPedidos_Expedicao
            {
                Pedido = (long)leitor["pedido"],
                ID = (Guid)leitor["id"],
                Cliente = bllBase.Texto(leitor, "cliente"),
                Carta_Porte = leitor["carta_porte"] as int?,
                SemExpedicao = (bool)leitor["semexpedicao"]
            }, "pedido", pedido).FirstOrDefault();
        }

        /// <summary>
        /// Associa a caixa à linha do pedido que a pede (a que já a tem, senão uma livre do seu localizador) e guarda a carta de porte na caixa.
        /// </summary>
        public static clsCaixa RegistarCaixa(Guid pedido, string barcode, string cartaPorte)
        {
            clsCaixa caixa = bllCaixas.Lista("WITH linha AS (UPDATE pedidos_expedicao_linhas SET barcode = @barcode WHERE linha = (SELECT l.linha " +
                "FROM pedidos_expedicao_linhas l JOIN caixas c ON c.barcode = @barcode WHERE l.pedido = @pedido AND (l.barcode = @barcode OR " +
                "(l.barcode IS NULL AND l.localizador = c.localizador)) ORDER BY l.barcode IS NULL, l.linha LIMIT 1) RETURNING linha) " +
                "UPDATE caixas SET carta_porte = @carta_porte WHERE barcode = @barcode AND EXISTS (SELECT 1 FROM linha) RETURNING *",
                "pedido", pedido, "barcode", barcode, "carta_porte", cartaPorte).FirstOrDefault();
            // No row back means there is no such box or no line for it; both end in this one
            // message.
            if (caixa == null)
                throw new Exception("A caixa não foi pedida no pedido de expedição!");
            return caixa;
        }
    }

    public static class bllPosicoes_Logisticas
    {
        public static List<clsPosicao_Logistica> Lista()
        {
            // Reuses the bllCaixas position mapper, which reads only posicao and descricao from
            // SELECT *.
            return bllCaixas.Posicoes("SELECT * FROM posicoes_logisticas ORDER BY posicao");
        }
    }

    /// <summary>
    /// Box queries and state changes; Lista and Posicoes are internal mappers shared with the other
    /// classes in this file.
    /// </summary>
    public static class bllCaixas
    {
        /// <summary>
        /// The SQL passed must return all seven columns read here, for example through SELECT * or
        /// RETURNING *, or the reader throws on the missing column name.
        /// </summary>
        internal static List<clsCaixa> Lista(string sql, params object[] parametros)
        {
            return bllBase.Lista(sql, leitor => new clsCaixa
            {
                Barcode = bllBase.Texto(leitor, "barcode"),
                Cliente = bllBase.Texto(leitor, "cliente"),
                Localizador = bllBase.Texto(leitor, "localizador"),
                PackingList = bllBase.Texto(leitor, "packinglist"),
                Estado = bllBase.Texto(leitor, "estado"),
                Posicao = bllBase.Texto(leitor, "posicao"),
                Carta_Porte = bllBase.Texto(leitor, "carta_porte")
            }, parametros);
        }

        /// <summary>
        /// Position mapper shared by bllPosicoes_Logisticas and the localizador queries below.
        /// </summary>
        internal static List<clsPosicao_Logistica> Posicoes(string sql, params object[] parametros)
        {
            return bllBase.Lista(sql, leitor => new clsPosicao_Logistica { Posicao = bllBase.Texto(leitor, "posicao"), Descricao = bllBase.Texto(leitor, "descricao") }, parametros);
        }

        /// <summary>
        /// Turns a zero affected-row count into an exception, so a missing box is reported rather
        /// than ignored. When the SQL holds several statements, the count checked is the total over
        /// all of them.
        /// </summary>
        private static void Alterar(string sql, params object[] parametros)
        {
            if (bllBase.Executar(sql, parametros) == 0)
                throw new Exception("Caixa não encontrada!");
        }

        public static void RegistarPosicaoLogistica(string barcode, string posicao)
        {
            // A barcode with no box throws through Alterar; the position is stored as given.
            Alterar("UPDATE caixas SET posicao = @posicao WHERE barcode = @barcode", "barcode", barcode, "posicao", posicao);
        }

        /// <summary>
        /// A caixa passa a Picada e deixa a linha do pedido de expedição, que fica livre.
        /// </summary>
        public static void PicarCaixa(string barcode)
        {
            // Two statements in one command: the order line is freed first, then the box state is
            // set. Because Alterar checks the summed count, a box with no linked line still
            // succeeds, and only a barcode that changes nothing in either table throws.
            Alterar("UPDATE pedidos_expedicao_linhas SET barcode = NULL WHERE barcode = @barcode; UPDATE caixas SET estado = 'Picada' WHERE barcode = @barcode",
                "barcode", barcode);
        }

        /// <summary>
        /// Entrada da caixa da packing list: Disponivel, na posição dada, e associada a uma linha de picagem livre do seu localizador (num pedido do seu cliente).
        /// </summary>
        public static void InserirCaixaBarcode(string packingList, string posicao, string barcode)
        {
            // Barcode and packing list must match together, so a barcode of another packing list
            // throws here and the linking step below never runs.
            Alterar("UPDATE caixas SET estado = 'Disponivel', posicao = @posicao WHERE barcode = @barcode AND packinglist = @packinglist",
                "packinglist", packingList, "posicao", posicao, "barcode", barcode);
            // Runs as a separate statement after the box update, and its row count is ignored, so
            // a box with no free line is still entered as Disponivel. The candidate lines are the
            // free lines with the box's localizador, across every order of the box's client, and
            // the lowest linha wins. NOT EXISTS stops a box already on some line from taking a
            // second one.
            bllBase.Executar("UPDATE pedidos_expedicao_linhas SET barcode = @barcode WHERE linha = (SELECT l.linha FROM pedidos_expedicao_linhas l " +
                "JOIN pedidos_expedicao p ON p.id = l.pedido JOIN caixas c ON c.barcode = @barcode AND c.cliente = p.cliente AND c.localizador = l.localizador " +
                "WHERE l.barcode IS NULL ORDER BY l.linha LIMIT 1) AND NOT EXISTS (SELECT 1 FROM pedidos_expedicao_linhas WHERE barcode = @barcode)", "barcode", barcode);
        }

        /// <summary>
        /// Fecha a packing list da caixa lida quando já não tem caixas por dar entrada.
        /// </summary>
        public static void FinalizarPackingList(string packingList, string barcode)
        {
            // All conditions sit in one UPDATE: the scanned barcode must belong to this packing
            // list and no box of it may still be Pendente. Example: boxes Disponivel, Disponivel,
            // Pendente block closing until the last box is entered. Zero rows covers those cases
            // and a packing list that does not exist, all with the same message. A list already
            // Fechada is updated again and does not throw.
            if (bllBase.Executar("UPDATE packing_lists SET estado = 'Fechada' WHERE packinglist = @packinglist AND EXISTS (SELECT 1 FROM caixas WHERE " +
                "packinglist = @packinglist AND barcode = @barcode) AND NOT EXISTS (SELECT 1 FROM caixas WHERE packinglist = @packinglist AND estado = 'Pendente')",
                "packinglist", packingList, "barcode", barcode) == 0)
                throw new Exception("A packing list não pode ser finalizada: tem caixas por dar entrada ou a caixa não é sua!");
        }

        public static List<clsPosicao_Logistica> LocalizadorPosicoes(string cliente, string localizador)
        {
            // Positions holding any box of this client and localizador, whatever its state; IN
            // removes duplicates, so a position holding five such boxes appears once, and boxes
            // with no position add nothing.
            return Posicoes("SELECT * FROM posicoes_logisticas WHERE posicao IN (SELECT posicao FROM caixas WHERE cliente = @cliente AND localizador = @localizador) " +
                "ORDER BY posicao", "cliente", cliente, "localizador", localizador);
        }

        public static List<clsPosicao_Logistica> CaixaLocalizadorPosicoes(string barcode)
        {
            // Same result as LocalizadorPosicoes, but the client and localizador come from the
            // scanned box through a self-join; the scanned box's own position is included, and an
            // unknown barcode gives an empty list.
            return Posicoes("SELECT * FROM posicoes_logisticas WHERE posicao IN (SELECT c.posicao FROM caixas c JOIN caixas b ON b.barcode = @barcode " +
                "AND c.cliente = b.cliente AND c.localizador = b.localizador) ORDER BY posicao", "barcode", barcode);
        }

        /// <summary>
        /// Caixas em stock (Disponivel) do cliente, por localizador.
        /// </summary>
        public static List<clsClienteLocalizadores> getClientesLocalizadorCaixas(string cliente, string localizador, string caixa, string posicao, bool historico, DateTime? dataInicio, DateTime? dataFim, string estado)
        {
            // Rows come sorted by localizador and barcode, and GroupBy keeps the order of first
            // appearance, so localizadores and their boxes stay sorted. All rows share one client,
            // so the outer grouping gives one entry, or none when the client has no Disponivel
            // box.
            return Lista("SELECT * FROM caixas WHERE cliente = @cliente AND estado = 'Disponivel' ORDER BY localizador, barcode", "cliente", cliente)
                .GroupBy(c => c.Cliente).Select(c => new clsClienteLocalizadores
                {
                    Cliente = c.Key,
                    Localizadores = c.GroupBy(l => l.Localizador).Select(l => new clsLocalizador { Localizador = l.Key, Caixas = l.ToList() }).ToList()
                }).ToList();
        }
    }
}
