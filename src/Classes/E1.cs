/*
 * Request and reference types for pickup orders; unlike the Classes types, PedidoRecolha uses
 * public fields and the web-service Morada for its addresses.
 */
using System;
using Integration.WebService;

namespace E1.Classes
{
    public class PedidoRecolha
    {
        public string Referencia;
        /// <summary>
        /// Nullable, so a request may leave the pickup date unset.
        /// </summary>
        public DateTime? DataRecolha;
        public string Servico;
        public string TipoPacote;
        public string DescricaoVolumes;
        public short NCaixas;
        public decimal Comprimento;
        public decimal Largura;
        public decimal Altura;
        public decimal PesoTotal;
        public string Observacoes;
        public Morada MoradaEntrega;
        public Morada MoradaRecolha;
    }

    public class PostoAbastecimento
    {
        public string Codigo { get; set; }
        public string Nome { get; set; }
    }

    public class CartaPorteReferencia
    {
        public string Referencia { get; set; }
        public string Numero { get; set; }
    }
}
