using System;
using System.Collections.Generic;
using Classes;

namespace BLL
{
    public static class bllServicos
    {
        public static clsServicos Ficha(string servico) { throw new NotImplementedException(); }
        public static List<clsVolumetriaServico> VolumetriaServicos(string entidade, string servico) { throw new NotImplementedException(); }
        public static void UpdateValorVolumetria(decimal valor, string cartaPorte, decimal peso) { throw new NotImplementedException(); }
        public static void UpdateValorPesoCPPacotes(string serie, string cartaPorte, decimal peso) { throw new NotImplementedException(); }
        public static List<clsServicos> ServicosPaisCodigoPostal(string paisOrigem, string paisDestino, string cliente, string codigoPostalOrigem, string codigoPostalDestino, string filtro) { throw new NotImplementedException(); }
    }

    public static class bllServico_Pacotes
    {
        public static List<clsServico_Pacotes> ListaCompleta(string servico) { throw new NotImplementedException(); }
    }

    public static class bllCodigos_Postais
    {
        public static List<CodigoPostalInterno> ListaInternosSemRotaESCach() { throw new NotImplementedException(); }
        public static List<CodigoPostalInterno> ListaInternosCachRotaES() { throw new NotImplementedException(); }
        public static List<CodigoPostalInterno> ListaInternosCachGeralSede() { throw new NotImplementedException(); }
    }

    public static class Entidades
    {
        public static Entidade Ficha(Guid id) { throw new NotImplementedException(); }
    }
}
