/*
 * Orders delivery points by nearest neighbour from a start point, measuring each hop with the
 * haversine formula in metres. Each step of Ordenar calls DistanciaMetros on every unvisited
 * point, so the work grows with the square of the point count. An empty list gives an empty order.
 */
using System;
using System.Collections.Generic;

namespace Consumer.Services.SmartDeliveryV2
{
    /// <summary>
    /// Local route order, without outside services: starting at the store, always go to the
    /// nearest point not yet visited (great-circle distance).
    /// </summary>
    public static class OtimizadorRotaLocal
    {
        /// <summary>
        /// Mean Earth radius in metres; it turns the central angle into a distance, so one degree
        /// of latitude comes to about 0.01745 × 6371000 ≈ 111,195 m.
        /// </summary>
        const double RaioTerraMetros = 6371000;

        /// <summary>Indexes of <paramref name="pontos"/> (each {lat, lon}) in visiting order.</summary>
        public static List<int> Ordenar(double inicioLat, double inicioLon, IList<double[]> pontos)
        {
            var ordem = new List<int>();
            var visitado = new bool[pontos.Count];
            double lat = inicioLat, lon = inicioLon;

            for (int passo = 0; passo < pontos.Count; passo++)
            {
                int melhor = -1;
                double menor = double.MaxValue;
                for (int i = 0; i < pontos.Count; i++)
                {
                    if (visitado[i])
                        continue;
                    var d = DistanciaMetros(lat, lon, pontos[i][0], pontos[i][1]);
                    // The strict comparison means that on a tie the lower index wins.
                    if (d < menor)
                    {
                        menor = d;
                        melhor = i;
                    }
                }
                visitado[melhor] = true;
                ordem.Add(melhor);
                // The chosen point becomes the origin of the next step, so the route chains from
                // point to point rather than measuring everything from the start.
                lat = pontos[melhor][0];
                lon = pontos[melhor][1];
            }

            return ordem;
        }

        public static double DistanciaMetros(double lat1, double lon1, double lat2, double lon2)
        {
            double rad(double g) => g * Math.PI / 180;
            var dLat = rad(lat2 - lat1);
            var dLon = rad(lon2 - lon1);
            // Haversine term: sin²(dLat/2) + cos(lat1)·cos(lat2)·sin²(dLon/2), which stays between
            // 0 and 1 for real coordinates.
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(rad(lat1)) * Math.Cos(rad(lat2)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * RaioTerraMetros * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }
}
