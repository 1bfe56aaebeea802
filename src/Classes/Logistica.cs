using System.Collections.Generic;

namespace Classes
{
    public class SessaoPicagem
    {
        public string Empresa { get; set; }
        public string Operador { get; set; }
    }

    public class Picagem
    {
    }

    public class ErroPicagem
    {
    }

    public class ClientesPorVerificar
    {
    }

    public class AuditoriaVolume
    {
        public string Barcode { get; set; }
        public decimal Peso { get; set; }
        public decimal Comprimento { get; set; }
        public decimal Altura { get; set; }
        public decimal Largura { get; set; }
        public string Operador { get; set; }
    }
}

namespace Classes.Logistica
{
    public class clsCaixa
    {
    }

    public class clsPosicao_Logistica
    {
    }

    public class clsLocalizador
    {
        public List<clsCaixa> Caixas { get; set; }
    }

    public class clsClienteLocalizadores
    {
        public List<clsLocalizador> Localizadores { get; set; }
    }

    public class clsPedidos_Expedicao
    {
        public int? Carta_Porte { get; set; }
        public bool SemExpedicao { get; set; }
    }

    public class clsEmpresas
    {
    }
}
