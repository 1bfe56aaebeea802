using System;
using System.Web;

namespace Integration.WebService
{
    /// <summary>
    /// SysaBex.CodigosPostaisAgencias emits only four-character postal codes, e.g. "2040". Rows
    /// with any other length never reach this type.
    /// </summary>
    public class CodigoPostalAgencia
    {
        /// <summary>
        /// Código postal 
        /// Tamanho mínimo/máximo: 4 caracteres sempre (Ex : 2040-001)
        /// Formato: alfanumérico
        /// Campo Obrigatório
        /// </summary>
        public string codigopostal { get; set; }
        /// <summary>
        /// Código da agência
        /// Tamanho mínimo/máximo: 3 caracteres sempre (Ex : 001)
        /// Formato: alfanumérico
        /// Campo Obrigatório
        /// </summary>
        public string agencia { get; set; }
        public DateTime data { get; set; }
    }
}
