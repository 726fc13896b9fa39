using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Consumer.CommonObjects.Logging;
using Consumer.Utils.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace Consumer.Services.SmartDeliveryV2
{
    /// <summary>
    /// Client of the Google Directions API for the delivery groups: the route leaves the store,
    /// passes by every order and comes back. Any failure (no key, no network, an answer other
    /// than OK) gives null, and the caller falls back to the local order. Routes already asked for
    /// are kept in memory, keyed by the group's orders and their sequence.
    /// </summary>
    public static class GoogleDirectionsProvider
    {
        const string Endereco = "https://maps.googleapis.com/maps/api/directions/json";

        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        static readonly ConcurrentDictionary<string, SdRotaGoogleResultado> cache = new ConcurrentDictionary<string, SdRotaGoogleResultado>();

        static string Ponto(double lat, double lon)
            => lat.ToString(CultureInfo.InvariantCulture) + "," + lon.ToString(CultureInfo.InvariantCulture);

        public static async Task<SdRotaGoogleResultado> TryObterRotaAsync(string chave, double inicioLat, double inicioLon,
            IList<double[]> waypoints, bool otimizar, ILogger logger, CancellationToken ct = default)
        {
            if (string.IsNullOrWhiteSpace(chave) || waypoints == null || waypoints.Count == 0)
                return null;

            try
            {
                var origem = Ponto(inicioLat, inicioLon);
                var pontos = string.Join("|", waypoints.Select(w => Ponto(w[0], w[1])));
                var url = $"{Endereco}?origin={origem}&destination={origem}&waypoints={Uri.EscapeDataString((otimizar ? "optimize:true|" : "") + pontos)}&key={Uri.EscapeDataString(chave)}";

                using (var resposta = await http.GetAsync(url, ct))
                {
                    var json = JObject.Parse(await resposta.Content.ReadAsStringAsync());
                    var status = (string)json["status"];
                    if (status != "OK")
                    {
                        logger?.WriteInfo($"Google Directions respondeu {status}.");
                        return null;
                    }

                    var rota = json["routes"]?.First;
                    var trechos = rota?["legs"]?.ToList() ?? new List<JToken>();
                    return new SdRotaGoogleResultado
                    {
                        OrdemWaypoints = otimizar ? rota?["waypoint_order"]?.Select(t => (int)t).ToArray() : null,
                        Polyline = (string)rota?["overview_polyline"]?["points"],
                        DistanciaMetros = trechos.Sum(l => (int?)l["distance"]?["value"] ?? 0),
                        DuracaoSegundos = trechos.Sum(l => (int?)l["duration"]?["value"] ?? 0)
                    };
                }
            }
            catch (Exception ex)
            {
                logger?.WriteException(ex);
                return null;
            }
        }

        /// <summary>Key of a group's route: its orders with their sequence, in sequence order.</summary>
        public static string MontarChaveCache(IEnumerable<KeyValuePair<int, int?>> pedidosSequencia)
            => string.Join(";", pedidosSequencia.OrderBy(p => p.Value ?? int.MaxValue).ThenBy(p => p.Key).Select(p => $"{p.Key}:{p.Value}"));

        public static bool TentarObterDoCache(string chave, out SdRotaGoogleResultado rota)
            => cache.TryGetValue(chave, out rota);

        public static void GravarNoCache(string chave, SdRotaGoogleResultado rota)
        {
            if (rota != null)
                cache[chave] = rota;
        }
    }
}
