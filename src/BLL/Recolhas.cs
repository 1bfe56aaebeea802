using System;
using System.Collections.Generic;
using Classes;

namespace BLL
{
    public static class Recolhas
    {
        public static void Inserir(Recolha recolha) { throw new NotImplementedException(); }
        public static List<Recolha> getEstafetaRecolhas(string estafeta) { throw new NotImplementedException(); }
        public static List<Recolha> Lista(List<string> recolhas, string estafeta) { throw new NotImplementedException(); }
        public static void RegistarRecolhas(List<RegistoRecolha> registos) { throw new NotImplementedException(); }
        public static void TransferirRecolhas(List<RecolhaTransferencia> transferencias) { throw new NotImplementedException(); }
        public static void RegistarLeitura(List<string> recolhas) { throw new NotImplementedException(); }
    }
}
