/*
 * Response types for logistics, refuelling, scanning sessions, vehicles and delivery points, each
 * extending Return with one payload list or object. The payloads come from Classes,
 * Classes.Logistica, E1.Classes and the UPS integration, and these types only shape the reply.
 */
using System.Collections.Generic;
using E1.Classes;
using Classes;

namespace Integration.WebService.Returns
{
    public class ListaEmFaltaVerificarReturn: Return
    {
        public List<Classes.ClientesPorVerificar> CartasPorte { get; set; }
    }

    public class ListaPostosAbastecimentoReturn: Return
    {
        public List<PostoAbastecimento> postos;
    }

    public class ListaSessaoPicagemReturn: Return
    {
        public List<SessaoPicagem> sessoes;
    }

    public class ListaViaturasReturn : Return
    {
        public List<Models.Viatura> viaturas;
    }

    public class NumeroCartaPorteReferenciaReturn : Return
    {
        /// <summary>
        /// Cartas de porte com agências onde o número está alocado
        /// </summary>
        public List<CartaPorteReferencia> Numeros { get; set; }
    }

    public class PontosDeEntregaReturn : Return
    {
        /// <summary>
        /// Uses the UPS integration's DropLocation type directly, so the shape of this reply
        /// follows that type.
        /// </summary>
        public List<Integration.Fornecedores.UPS.DropLocation> PontosEntrega;
    }

    public class getPosicoesLogisticasReturn : Return
    {
        public List<Classes.Logistica.clsPosicao_Logistica> Posicoes { get; set; }
    }

    public class SessaoPicagemLeiturasReturn: Return
    {
        public List<ErroPicagem> Erros { get; set; }
    }

    public class SessaoPicagemReturn: Return
    {
        public SessaoPicagem sessao;
    }

    public class StocksReturn : Return
    {
        public List<Classes.Logistica.clsCaixa> Caixas;
    }

    public class getPedidoExpedicaoReturn : Return
    {
        public Classes.Logistica.clsPedidos_Expedicao Pedido;
    }
}
