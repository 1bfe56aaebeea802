/*
 * Vehicle, refuelling and usage records, each tying a KMs reading to a vehicle by a text key.
 */
using System;

namespace Classes
{
    public class Viatura
    {
        public string Matricula { get; set; }
        public string Descricao { get; set; }
        public int KMs { get; set; }
    }

    public class Abastecimento
    {
        public string Viatura { get; set; }
        public int KMs { get; set; }
        public decimal Valor { get; set; }
        public decimal Litros { get; set; }
        /// <summary>
        /// AdBlue amount and litres are kept apart from the fuel Valor and Litros.
        /// </summary>
        public decimal ValorAdBlue { get; set; }
        public decimal LitrosAdBlue { get; set; }
        public string Posto { get; set; }
        public string Operador { get; set; }
    }

    public class RegistoUsoViatura
    {
        public string Viatura { get; set; }
        public string Estafeta { get; set; }
        public int KMs { get; set; }
        public DateTime Data { get; set; }
    }
}
