/*
 * Turns pickup records from Classes into the web-service models, either as a number-and-date
 * summary or as full records with addresses and volumes. Each list keeps the input order and
 * length; ParaMorada converts each address and maps a missing one to null.
 */
using System.Collections.Generic;
using System.Linq;
using Classes;

namespace Integration.WebService.DataMapper
{
    public static class RecolhasHelper
    {
        public static List<Models.RecolhaSimples> ListaRecolhaBaseToListaRecolhaSimples(IEnumerable<RecolhaBase> recolhas)
        {
            // Keeps just the pickup number and last-change date.
            return recolhas.Select(r => new Models.RecolhaSimples { recolha = r.Recolha, DataUltimaAlteracao = r.DataUltimaAlteracao }).ToList();
        }

        public static List<Models.Recolha> ListaRecolhaBaseToListaRecolha(IEnumerable<Recolha> recolhas)
        {
            // A null Volumes list stays null; each volume takes the pickup number and the pickup's
            // DescricaoVolumes as its Descricao, and its own Tipo_Pacote as TipoPacoteDescricao;
            // Cliente and the volume Tipo are not copied.
            return recolhas.Select(r => new Models.Recolha
            {
                recolha = r.Recolha,
                ClienteNome = r.ClienteNome,
                Data = r.Data,
                DataRecolhaPedida = r.DataRecolhaPedida,
                Referencia = r.Referencia,
                Observacoes = r.Observacoes,
                MoradaRecolha = ParaMorada(r.MoradaRecolha),
                MoradaEntrega = ParaMorada(r.MoradaEntrega),
                Servico = r.Servico,
                TipoPacote = r.TipoPacote,
                DescricaoVolumes = r.DescricaoVolumes,
                NCaixas = r.NCaixas,
                Comprimento = r.Comprimento,
                Largura = r.Largura,
                Altura = r.Altura,
                Peso = r.Peso,
                Estafeta = r.Estafeta,
                EstafetaLeitura = r.EstafetaLeitura,
                DataUltimaAlteracao = r.DataUltimaAlteracao,
                Volumes = r.Volumes?.Select(v => new Models.RecolhaVolume
                {
                    Recolha = r.Recolha,
                    Descricao = r.DescricaoVolumes,
                    TipoPacoteDescricao = v.Tipo_Pacote,
                    Volumes = v.Volumes,
                    Peso = v.Peso,
                    Comprimento = v.Comprimento,
                    Largura = v.Largura,
                    Altura = v.Altura
                }).ToList()
            }).ToList();
        }

        private static Morada ParaMorada(clsMorada morada)
        {
            // Null in gives null out, so a pickup without an address still maps.
            return morada == null ? null : new Morada
            {
                Nome = morada.Nome,
                Contacto = morada.Contacto,
                Telefone = morada.Telefone,
                Morada1 = morada.Morada1,
                Morada2 = morada.Morada2,
                Pais = morada.Pais,
                CodigoPostal = morada.CodigoPostal,
                Cidade = morada.Cidade,
                Estado = morada.Estado,
                Email = morada.Email
            };
        }
    }
}
