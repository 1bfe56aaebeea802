using System;
using System.Web;

namespace Integration.WebService
{
    /// <summary>
    /// Delivery confirmation entry built by SysaBex.CartasPorteDACs from the same item type as
    /// CartaPortePOD. The shapes match, but the separate type keeps the two feeds under different
    /// serialized type names.
    /// </summary>
    public class CartaPorteDAC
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
        /// URL da imagem do pod(prova de entrega ) em formato base65
        /// -> URL nunca poderá ser vazio, no momento em que a prova de entrega está disponível, colocar nesta instância as varias linhas do array com os valores em base64
        /// Tamanho máximo: A definir pela CTT-Expresso
        /// Formato: base64
        /// Campo Obrigatório
        /// </summary>
        public string url { get; set; }
        /// <summary>
        /// Data da emissão do pod (prova de entrega)
        /// Referencia   : 2017-08-31T21:12:48
        /// Formato: Data DateTime(YYYY-MM-DDTHH-MM-SS)
        /// Campo Obrigatório
        /// </summary>
        public DateTime data { get; set; }
    }
}
