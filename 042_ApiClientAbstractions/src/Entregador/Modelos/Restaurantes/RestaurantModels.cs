using System.Collections.Generic;

namespace ApiClient.Abstractions.Entregador.Modelos.Restaurantes
{
    /// <summary>Perfil do restaurante enviado à API (criação, atualização e endereço).</summary>
    public class UpdateRestaurant
    {
        public string Id { get; set; }
    }

    /// <summary>Resposta da criação ou atualização do perfil do restaurante.</summary>
    public class PerfilRestauranteResponse : DefaultResponse
    {
    }

    /// <summary>Resposta da sincronização: o status atual de cada pedido enviado.</summary>
    public class SyncOrderStatusResponse : GenericResponse<List<StatusModel>>
    {
    }
}
