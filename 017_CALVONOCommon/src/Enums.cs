/*
 * Shared enumerations for products, business segments, platforms, statuses and login. Description
 * attributes hold Portuguese display labels, and ProdutoTipos maps many alias names onto six
 * stored values.
 */
using System.ComponentModel;

namespace CALVONO.Common
{
    /// <summary>
    /// Aliases share the numeric value of their target, so Enum.ToString on a stored value may
    /// return any of its names. Every alias repeats its target's Description, so a label read
    /// through any name stays the same.
    /// </summary>
    public enum ProdutoTipos
    {
        [Description("Produto")]
        ProdutoComum = 1,
        [Description("Insumo")]
        Insumo = 2,
        [Description("Complemento")]
        Complemento = 3,
        [Description("Combo")]
        Combo = 4,
        [Description("Produto por Tamanho")]
        ProdutoTamanho = 5,

        [Description("Serviço")]
        Servico = 6,

        // Other names the callers use for the same stored values.
        [Description("Produto")]
        Simples = ProdutoComum,
        [Description("Produto")]
        Venda = ProdutoComum,
        [Description("Complemento")]
        Cardapio = Complemento,
        [Description("Combo")]
        Kit = Combo,
        [Description("Produto por Tamanho")]
        Personalizavel = ProdutoTamanho,
        [Description("Serviço")]
        Secao = Servico,
        [Description("Produto")]
        Produto = ProdutoComum,
        [Description("Produto por Tamanho")]
        Especial = ProdutoTamanho,
        [Description("Complemento")]
        Bebida = Complemento,
        [Description("Produto por Tamanho")]
        Personalizado = ProdutoTamanho
    }

    /// <summary>
    /// Numbering starts at 1, so default(SegmentoEnum) is 0 and matches no member.
    /// </summary>
    public enum SegmentoEnum
    {
        Pizzaria = 1,
        Bar = 2,
        Restaurante = 3,
        Lanchonete = 4,
        Cafeteria = 5,
        Loja_de_Acai = 6,
        Cantina_Escolar = 7,
        Rotisserie = 8,
        Balada_e_Eventos = 9,
        Loja_de_Conveniencia = 10,
        Restaurante_Delivery = 11,
        Profissional_Autonomo = 12,
        Pastelaria = 13,
        Revenda = 14,
        Restaurante_Japones = 15,
        Outros = 16,
        Hamburgueria = 17,
        Casa_de_Espetos = 18,
        Choperia = 19,
        Pesque_Pague = 20,
        Churrascaria = 21,
        Quiosque = 22,
        FoodTruck = 23,
        Padaria = 24,
        Sorveteria = 25,
        Fast_Food = 26
    }

    public enum SistemaOperacional
    {
        Android = 1,
        Ios = 2,
        Linux = 3,
        MacOs = 4,
        Windows = 5
    }

    /// <summary>
    /// Success and Error take the implicit values 1 and 2 after Info.
    /// </summary>
    public enum StatusOptions
    {
        [Description("Informação")]
        Info = 0,
        [Description("Sucesso")]
        Success,
        [Description("Erro")]
        Error
    }

    /// <summary>
    /// Values are the implicit 0 to 3, so NaoInstalado is the default and reordering members
    /// changes the stored numbers.
    /// </summary>
    public enum StatusServicoInstalado
    {
        NaoInstalado,
        Instalado,
        EmExecucao,
        Parado
    }

    /// <summary>
    /// Local is 0 and is labeled Default through its Description.
    /// </summary>
    public enum TipoLogin
    {
        [Description("Default")]
        Local = 0,
        [Description("Facebook")]
        Facebook,
        [Description("Google")]
        Google
    }

    public enum VersoesSistema
    {
        ConsumerRede = 1,
        Consumer1Computador = 2
    }
}
