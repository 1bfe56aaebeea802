/*
 * Data holders for warehouse scanning sessions, scan errors, pending customer checks and volume
 * audits, and, in a second namespace, the box, position, locator and shipping-order types.
 * clsClienteLocalizadores, clsLocalizador and clsCaixa nest into a tree of customer, locators and
 * boxes.
 */
using System;
using System.Collections.Generic;

namespace Classes
{
    public class SessaoPicagem
    {
        public int ID { get; set; }
        public string Empresa { get; set; }
        public string Filial { get; set; }
        public string Operador { get; set; }
        public DateTime Data { get; set; }
    }

    public class Picagem
    {
        /// <summary>
        /// An int session number, the same type as SessaoPicagem.ID.
        /// </summary>
        public int Sessao { get; set; }
        public string Barcode { get; set; }
        public DateTime Data { get; set; }
    }

    public class ErroPicagem
    {
        public string Barcode { get; set; }
        public string Erro { get; set; }
    }

    public class ClientesPorVerificar
    {
        public string Cliente { get; set; }
        public string Nome { get; set; }
        public int CartasPorte { get; set; }
    }

    /// <summary>
    /// Weight and three dimensions of one barcoded volume, with an operator.
    /// </summary>
    public class AuditoriaVolume
    {
        public string Barcode { get; set; }
        public decimal Peso { get; set; }
        public decimal Comprimento { get; set; }
        public decimal Altura { get; set; }
        public decimal Largura { get; set; }
        public string Operador { get; set; }
    }
}

namespace Classes.Logistica
{
    public class clsCaixa
    {
        public string Barcode { get; set; }
        public string Cliente { get; set; }
        public string Localizador { get; set; }
        public string PackingList { get; set; }
        public string Estado { get; set; }
        public string Posicao { get; set; }
        /// <summary>
        /// Kept as text, whereas clsPedidos_Expedicao holds Carta_Porte as a nullable int.
        /// </summary>
        public string Carta_Porte { get; set; }
    }

    public class clsPosicao_Logistica
    {
        public string Posicao { get; set; }
        public string Descricao { get; set; }
    }

    public class clsLocalizador
    {
        public string Localizador { get; set; }
        public List<clsCaixa> Caixas { get; set; }
    }

    public class clsClienteLocalizadores
    {
        public string Cliente { get; set; }
        public List<clsLocalizador> Localizadores { get; set; }
    }

    public class clsPedidos_Expedicao
    {
        /// <summary>
        /// Two identifiers: a long number and a Guid.
        /// </summary>
        public long Pedido { get; set; }
        public Guid ID { get; set; }
        public string Cliente { get; set; }
        /// <summary>
        /// Null when the order has no waybill number.
        /// </summary>
        public int? Carta_Porte { get; set; }
        public bool SemExpedicao { get; set; }
    }

    public class clsEmpresas
    {
        public string Empresa { get; set; }
        public string Nome { get; set; }
    }
}
