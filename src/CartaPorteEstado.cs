using System;
using System.Web;

namespace Integration.WebService
{
    /// <summary>
    /// Status change entry. SysaBex builds cartaporte by joining Serie and Carta_Porte with no
    /// separator, e.g. "C1" and 10010 give "C110010".
    /// </summary>
    public class CartaPorteEstado
    {
        /// <summary>
        /// Número gerado automaticamente pelo sistema da CTT-Expresoss com série e número da carta de porte juntos
        /// Referencia   : C10010100005190512 (Série C1 + Carta de Porte)
        /// Tamanho mínimo/máximo: 12 carateres
        /// Formato: alfanumérico
        /// Campo Obrigatório
        /// </summary>
        public string cartaporte { get; set; }
        /// <summary>
        /// Estado em que se encontra a carta de porte no sistema da CTT-Expresso
        /// Tamanho mínimo/máximo: 1 / 20
        /// Formato: alfanumérico
        /// Campo Obrigatório
        /// </summary>
        public string estado { get; set; }
        /// <summary>
        /// Copied as is from the status row's Observacoes. No length rule is applied on this side.
        /// </summary>
        public string observacoes { get; set; }
        /// <summary>
        /// Data do aconteciemnto de mudança do estado 
        /// Referencia   : 2017-08-31T21:12:48
        /// Formato: Data DateTime(YYYY-MM-DDTHH-MM-SS)
        /// Campo Obrigatório
        /// </summary>
        public DateTime data { get; set; }
    }
}
