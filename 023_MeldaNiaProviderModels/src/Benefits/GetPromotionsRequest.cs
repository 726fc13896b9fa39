using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.Benefits
{
    /// <summary>
    /// A GET for promotions, filtered by whichever properties are set after construction.
    /// </summary>
    public class GetPromotionsRequest : Request
    {
        /// <summary>
        /// Identificador do Estabelecimento para recuperar as promoções.
        /// </summary>
        public string MerchantId { get; set; }
        /// <summary>
        /// Identificador da Promoção de desconto para recuperar os dados.
        /// </summary>
        public string PromotionId { get; set; }
        /// <summary>
        /// Identificador do Dia da Semana para recuperar as promoções que ocorram no dia informado.
        /// </summary>
        public DayOfWeek? DayOfWeek { get; set; }
        /// <summary>
        /// Identificador da Hora do dia para recuperar as promoções que ocorram no horário informado.
        /// </summary>
        public TimeSpan? TimeOfDay { get; set; }
        /// <summary>
        /// Recupera as promocões de um determinado produto.
        /// </summary>
        public string ProductId { get; set; }
        /// <summary>
        /// Recupera as Promocoes que tenham ao menos esse nivel de visibilidade. Ex: Recupera as promoções que são VISIBLE e HIDDEN
        /// </summary>
        public PromotionVisibleLevel? VisibleLevel { get; set; }
        /// <summary>
        /// Filtra as promoções para retornar apenas as promoções com dependencias de itens ou de categorias que são válidasa.
        /// Promoções com dependências de itens, apenas retorna se o item estiver em algum combo.
        /// Promoções com dependências de categrias, apenas retorna se algum item pertencer a uma determinada categoria.
        /// </summary>
        public bool FilterDependencies { get; set; }

        /// <summary>
        /// Recupera as promoções de desconto de acordo com os filtros infomardos.
        /// </summary>
        /// <param name="accessToken">Token de acesso à API.</param>
        /// <param name="merchantId">Identificador do Estabelecimento</param>
        public GetPromotionsRequest(string accessToken, string merchantId) : this(accessToken)
        {
            MerchantId = merchantId;
        }

        /// <summary>
        /// Recupera todas as Promoções.
        /// </summary>
        /// <param name="accessToken">Token de acesso à API.</param>
        public GetPromotionsRequest(string accessToken) : this()
        {
            AddBearerAuthentication(accessToken);
        }

        /// <summary>
        /// Sets no token.
        /// </summary>
        public GetPromotionsRequest()
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;
        }
    }
}
