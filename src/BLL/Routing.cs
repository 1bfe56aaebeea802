/*
 * Returns routing, agency and postal-code-to-agency rows changed on or after a given moment, and
 * stores waybill requests, all through bllBase. The three lists share one pattern: filter data >=
 * @data, order by data, and map a few text columns plus the date, so the last row holds the newest
 * change. PedidosCartaPorte inserts each request on its own connection, with addresses serialised
 * to JSON and cast to jsonb.
 */
using System;
using System.Collections.Generic;
using Classes;
using Newtonsoft.Json;

namespace BLL
{
    /// <summary>
    /// Rotas, agências e códigos postais por agência alterados desde uma data.
    /// </summary>
    public static class Routing
    {
        public static List<TransportaRouting> ListaAtualizacaoRouting(DateTime data)
        {
            // The >= bound is inclusive, so rows stamped exactly at data come back again; passing
            // the newest data already received repeats those rows.
            return bllBase.Lista("SELECT * FROM routing WHERE data >= @data ORDER BY data", leitor => new TransportaRouting
            {
                Pais = bllBase.Texto(leitor, "pais"),
                CodigoPostal = bllBase.Texto(leitor, "codigopostal"),
                RouteCode = bllBase.Texto(leitor, "routecode"),
                Data = (DateTime)leitor["data"]
            }, "data", data);
        }

        public static List<EnvialiaAgencia> ListaAtualizacaoEnvialiaAgencias(DateTime data)
        {
            // Same inclusive date filter as the routing list; a NULL data column throws on the
            // cast.
            return bllBase.Lista("SELECT * FROM agencias WHERE data >= @data ORDER BY data", leitor => new EnvialiaAgencia
            {
                Agencia = bllBase.Texto(leitor, "agencia"),
                Nome = bllBase.Texto(leitor, "nome"),
                Rota = bllBase.Texto(leitor, "rota"),
                Data = (DateTime)leitor["data"]
            }, "data", data);
        }

        public static List<EnvialiaCodigoPostalAgencia> ListaAtualizacaoEnvialiaCodigosPostaisAgencias(DateTime data)
        {
            // Each row maps one postal code to one agency, changed since data.
            return bllBase.Lista("SELECT * FROM codigos_postais_agencias WHERE data >= @data ORDER BY data", leitor => new EnvialiaCodigoPostalAgencia
            {
                CodigoPostal = bllBase.Texto(leitor, "codigopostal"),
                Agencia = bllBase.Texto(leitor, "agencia"),
                Data = (DateTime)leitor["data"]
            }, "data", data);
        }
    }

    public static class PedidosCartaPorte
    {
        public static void Inserir(List<PedidoCartaPorte> pedidos)
        {
            // One INSERT per request, each on its own connection and in no transaction: if one
            // fails, the earlier requests stay stored and the exception stops the rest. A null
            // address serialises to "null" and is stored as a JSON null.
            pedidos.ForEach(p => bllBase.Executar("INSERT INTO pedidos_carta_porte (cliente, cartaporte, referencia, servico, moradaremetente, moradadestinatario, " +
                "cod, dac, observacoes, tipopacote, descricaovolumes, ncaixas, pesototal, comprimento, largura, altura) VALUES (@cliente, @cartaporte, @referencia, " +
                "@servico, @moradaremetente::jsonb, @moradadestinatario::jsonb, @cod, @dac, @observacoes, @tipopacote, @descricaovolumes, @ncaixas, @pesototal, " +
                "@comprimento, @largura, @altura)", "cliente", p.Cliente, "cartaporte", p.CartaPorte, "referencia", p.Referencia, "servico", p.Servico,
                "moradaremetente", JsonConvert.SerializeObject(p.MoradaRemetente), "moradadestinatario", JsonConvert.SerializeObject(p.MoradaDestinatario),
                "cod", p.COD, "dac", p.DAC, "observacoes", p.Observacoes, "tipopacote", p.TipoPacote, "descricaovolumes", p.DescricaoVolumes,
                "ncaixas", p.NCaixas, "pesototal", p.PesoTotal, "comprimento", p.Comprimento, "largura", p.Largura, "altura", p.Altura));
        }
    }
}
