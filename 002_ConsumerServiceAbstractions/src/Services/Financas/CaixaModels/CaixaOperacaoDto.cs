/*
 * Defines the one-letter codes for cash movement types and the record of a single cash operation
 * whose Tipo holds such a code. Each code has a Description attribute with a readable label for
 * display.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Financas.CaixaModels;

public class TiposMovimentacaoCaixa
{
    public TiposMovimentacaoCaixa()
    {

    }

    /// <summary>
    /// Every code is one character, which fits the StringLength(1) limit on CaixaOperacaoDto.Tipo;
    /// the Description text can be read through reflection.
    /// </summary>
    [Description("Entrada - Acréscimo")]
    public static string EntradaAcrescimo = "A";

    [Description("Saída - Sangria")]
    public static string SaidaSangria = "S";

    [Description("Saída - Exclusão/Estorno")]
    public static string SaidaExclusaoEstorno = "E";

    [Description("Saída - Despesa")]
    public static string SaidaDespesa = "D";
}

[Serializable]
public class CaixaOperacaoDto
{
    [Key]
    public int Codigo { get; set; }

    public int CodigoCaixa { get; set; }
    public int CodigoFormaPagamento { get; set; }

    public int? CodigoContasPagar { get; set; }

    /// <summary>
    /// Defaults to "E", the same code as SaidaExclusaoEstorno; the attributes reject a missing
    /// value or one longer than one character.
    /// </summary>
    [Required]
    [StringLength(1)]
    public string Tipo { get; set; } = "E";

    public DateTime DataOperacao { get; set; }

    public decimal? ValorEntrada { get; set; }

    public decimal? ValorSaida { get; set; }

    [StringLength(200)]
    public string Observacao { get; set; }

    public int? CodigoCategoriaContas { get; set; }

    public int? CodigoFornecedor { get; set; }
}
