/*
 * Copies each clsEmpresas into the web model Empresa, keeping order and count; a null list throws
 * in Select.
 */
using System.Collections.Generic;
using System.Linq;
using Classes.Logistica;

namespace Integration.WebService.DataMapper
{
    public static class EmpresasHelper
    {
        public static List<Models.Empresa> ListaclsEmpresasToListaEmpresa(List<clsEmpresas> empresas)
        {
            return empresas.Select(e => new Models.Empresa { empresa = e.Empresa, nome = e.Nome }).ToList();
        }
    }
}
