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
        public static List<ClientesPorVerificar> Lista_Em_Falta_Verificar_2(string empresa, string filial, DateTime dia) { throw new NotImplementedException(); }
        public static void AuditarVolume(AuditoriaVolume auditoria) { throw new NotImplementedException(); }
        public static List<clsCP_Estados> ListaAtualizacaoEstados(string cliente, DateTime data) { throw new NotImplementedException(); }
        public static List<ItemURL> ListaAtualizacaoPODs(string cliente, DateTime data) { throw new NotImplementedException(); }
        public static List<ItemURL> ListaAtualizacaoDACs(string cliente, DateTime data) { throw new NotImplementedException(); }
        public static List<clsCP_Estados> TrackingClienteReferencia(string cliente, string referencia) { throw new NotImplementedException(); }
        public static List<clsCP_Estados> TrackingClienteAWB(string cliente, string awb) { throw new NotImplementedException(); }
    }
}
