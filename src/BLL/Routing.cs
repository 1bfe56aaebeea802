using System;
using System.Collections.Generic;
using Classes;

namespace BLL
{
    public static class Routing
    {
        public static List<TransportaRouting> ListaAtualizacaoRouting(DateTime data) { throw new NotImplementedException(); }
        public static List<EnvialiaAgencia> ListaAtualizacaoEnvialiaAgencias(DateTime data) { throw new NotImplementedException(); }
        public static List<EnvialiaCodigoPostalAgencia> ListaAtualizacaoEnvialiaCodigosPostaisAgencias(DateTime data) { throw new NotImplementedException(); }
    }

    public static class PedidosCartaPorte
    {
        public static void Inserir(List<PedidoCartaPorte> pedidos) { throw new NotImplementedException(); }
    }
}
