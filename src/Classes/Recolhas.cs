using System;
using System.Collections.Generic;

namespace Classes
{
    public enum RecolhaTipos { Normal }

    /// <summary>
    /// Dados comuns de uma recolha; o número da recolha fica aqui porque Recolha não pode ter um membro com o seu nome.
    /// </summary>
    public class RecolhaBase
    {
        public string Recolha { get; set; }
        public DateTime DataUltimaAlteracao { get; set; }
    }

    public class Recolha : RecolhaBase
    {
        public string Cliente { get; set; }
        public string ClienteNome { get; set; }
        public DateTime Data { get; set; }
        public string Estafeta { get; set; }
        public bool EstafetaLeitura { get; set; }
        public string Referencia { get; set; }
        public DateTime DataRecolhaPedida { get; set; }
        public string Servico { get; set; }
        public string TipoPacote { get; set; }
        public string DescricaoVolumes { get; set; }
        public short NCaixas { get; set; }
        public decimal Comprimento { get; set; }
        public decimal Largura { get; set; }
        public decimal Altura { get; set; }
        public decimal Peso { get; set; }
        public string Observacoes { get; set; }
        public clsMorada MoradaEntrega { get; set; }
        public clsMorada MoradaRecolha { get; set; }
        public RecolhaTipos Tipo { get; set; }
        public List<RecolhaVolume> Volumes { get; set; }
    }

    public class RecolhaVolume
    {
        public int Tipo { get; set; }
        public string Tipo_Pacote { get; set; }
        public short Volumes { get; set; }
        public decimal Comprimento { get; set; }
        public decimal Largura { get; set; }
        public decimal Altura { get; set; }
        public decimal Peso { get; set; }
    }

    /// <summary>
    /// Registo de um estafeta sobre uma recolha (estado, quando e observações).
    /// </summary>
    public class RegistoRecolha
    {
        public string Recolha { get; set; }
        public string Estado { get; set; }
        public DateTime Data { get; set; }
        public string Observacoes { get; set; }
    }

    /// <summary>
    /// Passagem de uma recolha para outro estafeta.
    /// </summary>
    public class RecolhaTransferencia
    {
        public string Recolha { get; set; }
        public string Estafeta { get; set; }
    }
}
