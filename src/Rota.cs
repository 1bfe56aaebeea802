using System;
using System.Web;

namespace Integration.WebService
{
    /// <summary>
    /// Routing entry built by SysaBex.Rotas. The route value comes from the source row's RouteCode.
    /// </summary>
    public class Rota 
    {
        /// <summary>
        /// Código do país
        /// Tamanho mínimo/máximo: 5 caracteres sempre (Ex : PT-008)
        /// Formato: alfanumérico
        /// Campo Opcional
        /// </summary>
        public string pais { get; set; }
        /// <summary>
        /// Código postal 
        /// Tamanho mínimo/máximo: 4 caracteres sempre (Ex : 2040-001)
        /// Formato: alfanumérico
        /// Campo Obrigatório
        /// </summary>
        public string codigopostal { get; set; }
        /// <summary>
        /// Código da rota
        /// Tamanho mínimo/máximo: 2 caracteres sempre (Ex : 45)
        /// Formato: alfanumérico
        /// Campo Obrigatório
        /// </summary>
        public string rota { get; set; }
        /// <summary>
        /// Copied from the routing row's Data, unchanged.
        /// </summary>
        public DateTime data { get; set; }
    }
}
