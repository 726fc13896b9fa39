/*
 * Builds the geolocation view of a customer address and marks it processed only when its
 * coordinates fall within the bounds defined in DefinicoesEndereco.
 */
using Consumer.ServiceAbstractions.RepositoriesCmd.Cliente;
using Consumer.ServiceAbstractions.Services.Pedidos.ClienteModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Pedidos.Mappers
{
    public static class MapperEndereco
    {
        public static ClienteGeolocalizacaoModel Map(this ENDERECO source)
        {
            var dest = new ClienteGeolocalizacaoModel();
            dest.Codigo = source.CODIGOCONTATO;
            dest.Nome = source.CONTATOS.NOME;
            dest.CodigoEndereco = source.CODIGO;
            dest.Logradouro = source.LOGRADOURO;
            dest.Numero = source.NUMERO;
            dest.Cidade = source.CIDADE;
            dest.Uf = source.UF;
            dest.Cep = source.CEP;
            dest.Lat = source.LAT;
            dest.Lon = source.LON;
            dest.Status = DefinicoesEndereco.StatusGeolocalizacaoPendente;
            // Every bound check is inclusive and both coordinates must pass. For example, a
            // latitude in range with a longitude past LonMaxima leaves the status pending.
            // CONTATOS must be loaded for the name read above.
            if (source.LAT >= DefinicoesEndereco.LatMinima && source.LAT <= DefinicoesEndereco.LatMaxima &&
                source.LON >= DefinicoesEndereco.LonMinima && source.LON <= DefinicoesEndereco.LonMaxima)
            {
                dest.Status = DefinicoesEndereco.StatusGeolocalizacaoProcessado;
            }

            return dest;
        }
    }
}
