using System;
using System.Web;

namespace Integration.WebService
{
    /// <summary>
    /// Agency entry built by SysaBex.Agencias. The lowercase property names become the serialized
    /// element names, so renaming one changes the service contract.
    /// </summary>
    public class Agencia
    {
        /// <summary>
        /// Código da agência
        /// Tamanho mínimo/máximo: 3 caracteres sempre (Ex : 001)
        /// Formato: alfanumérico
        /// Campo Obrigatório
        /// </summary>
        public string codigo { get; set; }
        /// <summary>
        /// Nome da agência
        /// Tamanho mínimo/máximo: 0/50
        /// Formato: alfanumérico
        /// Campo Opcional
        /// </summary>
        public string nome { get; set; }
        /// <summary>
        /// Código de rota associado à agência
        /// Tamanho mínimo/máximo: 0/50
        /// Formato: alfanumérico
        /// Campo Opcional
        /// </summary>
        public string rota { get; set; }
        /// <summary>
        /// Copied from the source row's Data when SysaBex.Agencias maps each agency.
        /// </summary>
        public DateTime data { get; set; }
    }
}
