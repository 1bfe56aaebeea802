/*
 * Lists vehicles and fuel stations and records fuel fills and vehicle usage through bllBase, each
 * insert on its own connection.
 */
using System;
using System.Collections.Generic;
using Classes;
using E1.Classes;

namespace BLL
{
    public static class Viaturas
    {
        /// <summary>
        /// Viaturas por matrícula; só as ativas quando ativas é true.
        /// </summary>
        public static List<Viatura> Lista(bool ativas)
        {
            // With ativas false, NOT @ativas makes the condition true for every row, so all
            // vehicles are listed; with true, only active ones. kms is cast directly and must be a
            // non-null integer.
            return bllBase.Lista("SELECT matricula, descricao, kms FROM viaturas WHERE ativa OR NOT @ativas ORDER BY matricula",
                leitor => new Viatura { Matricula = bllBase.Texto(leitor, "matricula"), Descricao = bllBase.Texto(leitor, "descricao"), KMs = (int)leitor["kms"] },
                "ativas", ativas);
        }

        public static List<PostoAbastecimento> ListaPostosAbastecimento()
        {
            return bllBase.Lista("SELECT codigo, nome FROM postos_abastecimento ORDER BY nome",
                leitor => new PostoAbastecimento { Codigo = bllBase.Texto(leitor, "codigo"), Nome = bllBase.Texto(leitor, "nome") });
        }

        public static void RegistarAbastecimento(Abastecimento abastecimento)
        {
            bllBase.Executar("INSERT INTO abastecimentos (viatura, kms, valor, litros, valoradblue, litrosadblue, posto, operador) " +
                "VALUES (@viatura, @kms, @valor, @litros, @valoradblue, @litrosadblue, @posto, @operador)",
                "viatura", abastecimento.Viatura, "kms", abastecimento.KMs, "valor", abastecimento.Valor, "litros", abastecimento.Litros,
                "valoradblue", abastecimento.ValorAdBlue, "litrosadblue", abastecimento.LitrosAdBlue, "posto", abastecimento.Posto,
                "operador", abastecimento.Operador);
        }

        public static void RegistarAbastecimentos(List<Abastecimento> abastecimentos)
        {
            // Reuses the single-fill insert; the list has no shared transaction, so a failing fill
            // leaves earlier fills saved and later ones unsaved.
            abastecimentos.ForEach(RegistarAbastecimento);
        }

        public static void RegistarUsoViaturas(List<RegistoUsoViatura> registos)
        {
            // The usage date comes from the caller, not the server clock.
            registos.ForEach(registo => bllBase.Executar("INSERT INTO uso_viaturas (viatura, estafeta, kms, data) VALUES (@viatura, @estafeta, @kms, @data)",
                "viatura", registo.Viatura, "estafeta", registo.Estafeta, "kms", registo.KMs, "data", registo.Data));
        }
    }
}
