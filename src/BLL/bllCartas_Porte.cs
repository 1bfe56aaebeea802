using System;
using System.Collections.Generic;
using Classes;
using E1.Classes;

namespace BLL
{
    public static class bllCartas_Porte
    {
        public static void Inserir(clsCartas_Porte cartaPorte, TipoEtiqueta formato) { throw new NotImplementedException(); }
        public static void AnularCPCliente(Guid? id, string numero, string cliente) { throw new NotImplementedException(); }
        public static List<CartaPorteReferencia> getClienteReferenciaCartasPorte(string cliente, List<string> referencias) { throw new NotImplementedException(); }
        public static List<clsEtiqueta> Carta_Porte_Etiqueta_ID(string id, TipoEtiqueta formato, int posicao) { throw new NotImplementedException(); }
        public static List<clsEtiqueta> Carta_Porte_Etiqueta(string cliente, int cartaPorte, string serie, TipoEtiqueta formato, int posicao) { throw new NotImplementedException(); }
        public static void Fechar_Dia(string cliente, string utilizador) { throw new NotImplementedException(); }
        public static clsEtiqueta FechoDiaReport(DateTime dia, clsUtilizadores utilizador) { throw new NotImplementedException(); }

        /// <summary>
        /// Clientes da filial com cartas de porte do dia, de serviços da empresa, ainda por verificar (e quantas).
        /// </summary>
        public static List<ClientesPorVerificar> Lista_Em_Falta_Verificar_2(string empresa, string filial, DateTime dia)
        {
            return bllBase.Lista("SELECT cp.cliente, u.nome, count(*)::int AS cartasporte FROM cartas_porte cp JOIN utilizadores u ON u.username = cp.cliente " +
                "JOIN servicos s ON s.servico = cp.servico WHERE s.empresa_servico = @empresa AND u.filial = @filial AND cp.data::date = @dia::date " +
                "AND NOT cp.verificada AND cp.estado <> 'Anulada' GROUP BY cp.cliente, u.nome ORDER BY cp.cliente", leitor => new ClientesPorVerificar
                {
                    Cliente = bllBase.Texto(leitor, "cliente"),
                    Nome = bllBase.Texto(leitor, "nome"),
                    CartasPorte = (int)leitor["cartasporte"]
                }, "empresa", empresa, "filial", filial, "dia", dia);
        }

        public static void AuditarVolume(AuditoriaVolume auditoria)
        {
            bllBase.Executar("INSERT INTO auditorias_volumes (barcode, peso, comprimento, altura, largura, operador) VALUES (@barcode, @peso, @comprimento, @altura, @largura, @operador)",
                "barcode", auditoria.Barcode, "peso", auditoria.Peso, "comprimento", auditoria.Comprimento, "altura", auditoria.Altura,
                "largura", auditoria.Largura, "operador", auditoria.Operador);
        }

        public static List<clsCP_Estados> ListaAtualizacaoEstados(string cliente, DateTime data) { throw new NotImplementedException(); }
        public static List<ItemURL> ListaAtualizacaoPODs(string cliente, DateTime data) { throw new NotImplementedException(); }
        public static List<ItemURL> ListaAtualizacaoDACs(string cliente, DateTime data) { throw new NotImplementedException(); }
        public static List<clsCP_Estados> TrackingClienteReferencia(string cliente, string referencia) { throw new NotImplementedException(); }
        public static List<clsCP_Estados> TrackingClienteAWB(string cliente, string awb) { throw new NotImplementedException(); }
    }
}
