using System;
using System.Collections.Generic;
using Classes;
using Classes.Logistica;

namespace BLL
{
    public static class SessoesPicagem
    {
        public static List<SessaoPicagem> Lista(string empresa, string filial) { throw new NotImplementedException(); }
        public static void Inserir(SessaoPicagem sessao) { throw new NotImplementedException(); }
        public static List<ErroPicagem> InserirLeituras(List<Picagem> picagens) { throw new NotImplementedException(); }
    }

    public static class bllEmpresas
    {
        public static List<clsEmpresas> ListaAtivas() { throw new NotImplementedException(); }
    }
}

namespace BLL.Logistica
{
    public static class bllPedidos_Expedicao
    {
        public static clsPedidos_Expedicao Ficha(long pedido) { throw new NotImplementedException(); }
        public static clsCaixa RegistarCaixa(Guid pedido, string barcode, string cartaPorte) { throw new NotImplementedException(); }
    }

    public static class bllPosicoes_Logisticas
    {
        public static List<clsPosicao_Logistica> Lista() { throw new NotImplementedException(); }
    }

    public static class bllCaixas
    {
        public static void RegistarPosicaoLogistica(string barcode, string posicao) { throw new NotImplementedException(); }
        public static void PicarCaixa(string barcode) { throw new NotImplementedException(); }
        public static void InserirCaixaBarcode(string packingList, string posicao, string barcode) { throw new NotImplementedException(); }
        public static void FinalizarPackingList(string packingList, string barcode) { throw new NotImplementedException(); }
        public static List<clsPosicao_Logistica> LocalizadorPosicoes(string cliente, string localizador) { throw new NotImplementedException(); }
        public static List<clsPosicao_Logistica> CaixaLocalizadorPosicoes(string barcode) { throw new NotImplementedException(); }
        public static List<clsClienteLocalizadores> getClientesLocalizadorCaixas(string cliente, string localizador, string caixa, string posicao, bool historico, DateTime? dataInicio, DateTime? dataFim, string estado) { throw new NotImplementedException(); }
    }
}
