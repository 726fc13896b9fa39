using System;
using System.Collections.Generic;

namespace ApiClient.Abstractions.Entregador.Modelos.Entregadores
{
    /// <summary>Resposta da consulta de um entregador cadastrado no aplicativo.</summary>
    public class DeliverymanResponse : DefaultResponse
    {
    }

    /// <summary>Resposta do cadastro de um novo entregador.</summary>
    public class NewDeliverymanResponse : DefaultResponse
    {
    }

    /// <summary>Resposta do desvínculo de um entregador do restaurante.</summary>
    public class RemoveDeliverymanLinkResponse : DefaultResponse
    {
    }

    /// <summary>Um entregador do restaurante e a última posição dele.</summary>
    public class RestaurantDeliverymanPositionResponse
    {
        /// <summary>Identificador do entregador no aplicativo.</summary>
        public string Id { get; set; }

        /// <summary>Última posição registrada; null quando o entregador ainda não enviou nenhuma.</summary>
        public GeolocationResponse LastGeolocation { get; set; }
    }

    /// <summary>Uma posição registrada de um entregador.</summary>
    public class GeolocationResponse
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public DateTime? DateTimeInsert { get; set; }
    }

    /// <summary>Resposta da posição de todos os entregadores do restaurante.</summary>
    public class RestaurantDeliverymanPositionResponseListGenericResponse : GenericResponse<List<RestaurantDeliverymanPositionResponse>>
    {
    }
}
