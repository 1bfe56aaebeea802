/*
 * Request carrying shipment orders, a label layout and the calling User.
 */
using System.Collections.Generic;
using Classes;

namespace Integration.WebService
{
    public class PedidosExpedicaoRequest
    {
        public List<PedidoExpedicao> Expedicoes;
        public Label Etiqueta;
        public User Utilizador;
    }
}
