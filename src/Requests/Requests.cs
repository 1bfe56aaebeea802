using Classes;
using System.Collections.Generic;
using E1.Classes;

namespace Integration.WebService.Requests
{
    /// <summary>
    /// Auditorias is an IEnumerable, so whoever consumes it should enumerate it only once if the
    /// source may be lazy.
    /// </summary>
    public class AuditoriaVolumesRequest
    {
        /// <summary>
        /// Lista de auditorias
        /// </summary>
        public IEnumerable<AuditoriaVolume> Auditorias { get; set; }
    }

    /// <summary>
    /// CodigoPostal and Pais together give the area in which delivery points are searched.
    /// </summary>
    public class PontosDeEntregaRequest
    {
        /// <summary>
        /// Utilizador que pretende obter a lista de pontos de entrega
        /// </summary>
        public User Utilizador;

        /// <summary>
        /// Código postal do ponto de entrega
        /// </summary>
        public string CodigoPostal;

        /// <summary>
        /// Pais do ponto de entrega
        /// </summary>
        public string Pais;
    }

    /// <summary>
    /// Lista de transferências em estafeta a serem registadas
    /// </summary>
    public class RegistarTransferenciasEstafeta
    {
        public List<Classes.RecolhaTransferencia> transferencias { get; set; }
    }
}
