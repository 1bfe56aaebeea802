using System;
using System.Collections.Generic;
using Classes;
using E1.Classes;

namespace BLL
{
    public static class Viaturas
    {
        public static List<Viatura> Lista(bool ativas) { throw new NotImplementedException(); }
        public static List<PostoAbastecimento> ListaPostosAbastecimento() { throw new NotImplementedException(); }
        public static void RegistarAbastecimento(Abastecimento abastecimento) { throw new NotImplementedException(); }
        public static void RegistarAbastecimentos(List<Abastecimento> abastecimentos) { throw new NotImplementedException(); }
        public static void RegistarUsoViaturas(List<RegistoUsoViatura> registos) { throw new NotImplementedException(); }
    }
}
