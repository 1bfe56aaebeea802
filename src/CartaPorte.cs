using System;
using System.Collections.Generic;
using System.Web;

namespace Integration.WebService
{
    /// <summary>
    /// Waybill model. Property names are the serialized names, so their mixed casing is part of the
    /// contract and must stay as is.
    /// </summary>
    public class CartaPorte
    {
        /// <summary>
        /// Pacotes starts as an empty list so Total_Pacotes_Enviados can iterate it without a null
        /// check. Setting Pacotes to null through the setter makes that getter throw.
        /// </summary>
        public CartaPorte()
        {
            Pacotes = new List<Pacote>();
        }

        /// <summary>
        /// Número gerado automaticamente pelo sistema da CTT-Expresoss com série e número da carta de porte juntos
        /// Referencia   : Ex : C10010100005190512 (Série C1 + Carta de Porte)
        /// Tamanho mínimo/máximo: 12 carateres
        /// Formato: alfanumérico
        /// Campo Obrigatório
        /// </summary>
        public string cartaporte { get; set; }
        /// <summary>
        /// Número da carta de porte, sem a série (a Serie vem à parte; o número completo é série + carta de porte)
        /// Referencia   : 10000 (Série 001 + Carta de Porte 10000 = 00110000)
        /// Formato: Numérico, 5 dígitos
        /// Campo Obrigatório
        /// </summary>
        public int Carta_Porte { get; set; }
        /// <summary>
        /// Série da carta de porte
        /// Referencia   : 519
        /// Formato: alfanumérico
        /// Campo Obrigatório
        /// </summary>
        public string Serie { get; set; }
        /// <summary>
        /// letra associada à validação das cartas de porte do cliente
        /// Estes códigos são da responsabilidade de cada um dos centros de informática (CIP)
        /// Tamanho mínimo/máximo: 1
        /// Formato: alfabético a minúsculas
        /// Campo Obrigatório
        /// </summary>
        public string Validacao { get; set; }
        /// <summary>
        /// Agração no Expedidor da carta de porte
        /// </summary>
        public Morada Expedidor { get; set; }
        /// <summary>
        /// Agração no Destinatário da carta de porte
        /// </summary>
        public Morada Destinatario { get; set; }
        /// <summary>
        /// Data da emissão da carta de porte
        /// Referencia   : 2017-08-31T21:12:48
        /// Formato: Data DateTime(YYYY-MM-DDTHH-MM-SS)
        /// Campo Obrigatório
        /// </summary>
        public DateTime Data { get; set; }
        /// <summary>
        /// Número total de pacotes que constam da carta de porte
        /// Formato: Numérico
        /// Campo Obrigatório
        /// </summary>
        public short Total_Pacotes { get; set; }
        public string Destino { get; set; }
        public string Servico { get; set; }
        /// <summary>
        /// Peso total da encomenda 
        /// Unidades: Quilogramas (Kgs)
        /// Formato:Numérico
        /// Campo Obrigatório 
        /// </summary>
        public decimal Kgs { get; set; }
        /// <summary>
        /// Valor do pagamento na entrega da encomenda (Cash on Delivery)
        /// Unidades: Euro (€), 2 Casas Decimais
        /// Formato:Numérico
        /// Campo Opcional. Não Enviar Campo se valor for 0
        /// </summary>
        public decimal Cobranca { get; set; }
        /// <summary>
        /// Pede confirmação de entrega para esta carta de porte
        /// Unidades: true / false
        /// Formato: Booleano
        /// Campo Opcional, mesmo que não enviado considera-se como falso
        /// </summary>
        public bool DAC { get; set; }
        /// <summary>
        /// Texto de observações
        /// Tamanho mínimo/máximo: 0 / 350
        /// Formato: Alfanumérico
        /// Campo Opcional. Ignora os caracteres ",", "'", "\""
        /// </summary>
        public string Observacoes { get; set; }
        public string Estado { get; set; }
        public string Cliente { get; set; }
        public bool VerificacaoManual { get; set; }
        public bool VerificacaoManualParcial { get; set; }
        public bool RecolhaEntrega { get; set; }

        /// <summary>
        /// Counts only packages whose Registado flag is set, recomputed on every read. It is
        /// separate from Total_Pacotes, which holds the declared count. Example: 3 packages with 2
        /// registered gives 2 here while Total_Pacotes may still say 3.
        /// </summary>
        public short Total_Pacotes_Enviados
        {
            get
            {
                // A short counter holds the documented maximum of 9999 packages. It wraps to a
                // negative value only past 32767.
                short total = 0;
                foreach (Pacote pacote in Pacotes)
                    if (pacote.Registado)
                        total++;
                return total;
            }
        }
        /// <summary>
        /// Lista de pacotes que compõem a carta de porte
        /// Nota : Máximo de 9999 pacotes numa carta de porte
        /// </summary>
        public List<Pacote> Pacotes { get; set; }
    
        /// <summary>
        /// Campo utilizado pelo estafeta para referenciar que a carta de porte tem uma recolha associada
        /// na forma CARTAPORTE
        /// </summary>
        public string CartaPorteRecolha { get; set; }
    }
}
