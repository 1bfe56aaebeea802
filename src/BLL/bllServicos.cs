/*
 * Reads and writes the service, volumetric, waybill-package, internal-postcode and entity tables
 * through bllBase, passing SQL with @-named parameters followed by alternating name/value pairs.
 * Service rows are built by one mapper, Lista, which bllUtilizadores.FichaCompleta also reuses.
 * ServicosPaisCodigoPostal combines the caller's user record with that user's active services to
 * choose the services offered for a route. A waybill's weight is stored in two places: on the
 * waybill itself and as an even share on each of its packages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Classes;
using Integration.WebService;

namespace BLL
{
    public static class bllServicos
    {
        /// <summary>
        /// Maps each row to clsServicos; conversao is unboxed straight to decimal, so a NULL in
        /// that column makes the cast throw rather than yield zero.
        /// </summary>
        internal static List<clsServicos> Lista(string sql, params object[] parametros)
        {
            return bllBase.Lista(sql, leitor => new clsServicos
            {
                Servico = bllBase.Texto(leitor, "servico"),
                Nome = bllBase.Texto(leitor, "nome"),
                Empresa_Servico = bllBase.Texto(leitor, "empresa_servico"),
                Conversao = (decimal)leitor["conversao"],
                ServicoInterno = bllBase.Texto(leitor, "servicointerno")
            }, parametros);
        }

        public static clsServicos Ficha(string servico)
        {
            // Service codes match case-insensitively, so "abc" finds "ABC"; returns null when no
            // row matches.
            return Lista("SELECT * FROM servicos WHERE lower(servico) = lower(@servico)", "servico", servico).FirstOrDefault();
        }

        /// <summary>
        /// Fator volumétrico da entidade (pelo seu código) no serviço.
        /// </summary>
        public static List<clsVolumetriaServico> VolumetriaServicos(string entidade, string servico)
        {
            // Returns every matching row, possibly none, so callers choose which value to use.
            return bllBase.Lista("SELECT valor FROM volumetria_servicos WHERE entidade = @entidade AND lower(servico) = lower(@servico)",
                leitor => new clsVolumetriaServico { Valor = (decimal)leitor["valor"] }, "entidade", entidade, "servico", servico);
        }

        /// <summary>
        /// Guarda o fator volumétrico e o peso (volumétrico) da carta de porte com o número série + carta de porte.
        /// </summary>
        public static void UpdateValorVolumetria(decimal valor, string cartaPorte, decimal peso)
        {
            // The waybill is found by its series and number joined as text, so series "A" with
            // number 123 is looked up as "A123".
            bllBase.Executar("UPDATE cartas_porte SET valorvolumetria = @valor, kgs = @peso WHERE serie || carta_porte = @numero",
                "valor", valor, "peso", peso, "numero", cartaPorte);
        }

        /// <summary>
        /// Reparte o peso pelos pacotes da carta de porte.
        /// </summary>
        public static void UpdateValorPesoCPPacotes(string serie, string cartaPorte, decimal peso)
        {
            // Each package gets the total divided by its waybill's package count, e.g. 10 kg over
            // 4 packages stores 2.5 each; int.Parse throws FormatException when cartaPorte is not
            // a whole number.
            bllBase.Executar("UPDATE cartas_porte_pacotes p SET peso = @peso / (SELECT count(*) FROM cartas_porte_pacotes WHERE carta_porte = p.carta_porte) " +
                "FROM cartas_porte cp WHERE cp.id = p.carta_porte AND cp.serie = @serie AND cp.carta_porte = @carta_porte",
                "peso", peso, "serie", serie, "carta_porte", int.Parse(cartaPorte));
        }

        /// <summary>
        /// Serviços ativos do cliente entre os países de origem e destino (um serviço sem país serve qualquer um); um serviço FEMAINT só onde
        /// o Criar o aceita entre os códigos postais.
        /// </summary>
        public static List<clsServicos> ServicosPaisCodigoPostal(string paisOrigem, string paisDestino, string cliente, string codigoPostalOrigem, string codigoPostalDestino, string filtro)
        {
            // FichaCompleta uses Single, so an unknown or duplicated username throws here.
            clsUtilizadores utilizador = bllUtilizadores.FichaCompleta(cliente);
            // && binds tighter than ||, so the destination test passes either for a PT destination
            // accepted by checkIntern or for a postcode accepted by checkInternRotaES with a user
            // of filial "sede"; the origin must also be PT and pass checkIntern, and both user
            // flags must be set.
            bool interno = utilizador.ConverterInterno && utilizador.RecolhaBrarotra && paisOrigem == "PT" && Expedicoes.checkIntern(codigoPostalOrigem) &&
                (paisDestino == "PT" && Expedicoes.checkIntern(codigoPostalDestino) || Expedicoes.checkInternRotaES(codigoPostalDestino) && utilizador.Filial == "sede");
            // coalesce lets a service with no origin or destination country match any; when
            // interno is false, codes starting with FEMAINT in any case are removed after the
            // query.
            return Lista("SELECT s.* FROM servicos s JOIN utilizadores_servicos us ON us.servico = s.servico WHERE lower(us.username) = lower(@cliente) AND us.ativo " +
                "AND coalesce(s.paisorigem, @origem) = @origem AND coalesce(s.paisdestino, @destino) = @destino ORDER BY s.servico",
                "cliente", cliente, "origem", paisOrigem, "destino", paisDestino).Where(s => interno || !s.Servico.ToUpper().StartsWith("FEMAINT")).ToList();
        }
    }

    public static class bllServico_Pacotes
    {
        public static List<clsServico_Pacotes> ListaCompleta(string servico)
        {
            return bllBase.Lista("SELECT pacotes FROM servico_pacotes WHERE lower(servico) = lower(@servico) ORDER BY pacotes",
                leitor => new clsServico_Pacotes { Pacotes = leitor.GetString(0) }, "servico", servico);
        }
    }

    public static class bllCodigos_Postais
    {
        private static List<CodigoPostalInterno> Lista(string lista)
        {
            return bllBase.Lista("SELECT * FROM codigos_postais_internos WHERE lista = @lista ORDER BY codigopostal", leitor => new CodigoPostalInterno
            {
                CodigoPostal = bllBase.Texto(leitor, "codigopostal"),
                Filial = bllBase.Texto(leitor, "filial"),
                Exclusao = (bool)leitor["exclusao"]
            }, "lista", lista);
        }

        public static List<CodigoPostalInterno> ListaInternosSemRotaESCach() { return Lista("SemRotaES"); }
        public static List<CodigoPostalInterno> ListaInternosCachRotaES() { return Lista("RotaES"); }
        public static List<CodigoPostalInterno> ListaInternosCachGeralSede() { return Lista("GeralSede"); }
    }

    public static class Entidades
    {
        public static Entidade Ficha(Guid id)
        {
            // Single throws when no entity, or more than one, has this id.
            return bllBase.Lista("SELECT codigo FROM entidades WHERE id = @id", leitor => new Entidade { Codigo = leitor.GetString(0) }, "id", id).Single();
        }
    }
}
