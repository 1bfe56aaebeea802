using System;
using System.Collections.Generic;
using Classes.Logistica;

namespace Integration.WebService.DataMapper
{
    public static class EmpresasHelper
    {
        public static List<Models.Empresa> ListaclsEmpresasToListaEmpresa(List<clsEmpresas> empresas) { throw new NotImplementedException(); }
    }
}
