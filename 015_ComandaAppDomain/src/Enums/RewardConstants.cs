namespace ComandaApp.Domain.Enums;

/// <summary>
/// These strings must match the TIPOEVENTO and SITUACAO column values exactly, since queries filter
/// on them.
/// </summary>
public class RewardConstants
{
    /// <summary>Campaign status: Active (SITUACAO='Ativa')</summary>
    public const string CampaignActive = "Ativa";

    /// <summary>Campaign type: Points (TIPOEVENTO='Pontos')</summary>
    public const string CampaignTypePoints = "Pontos";

    /// <summary>Campaign type: Stamps (TIPOEVENTO='Carimbos')</summary>
    public const string CampaignTypeStamps = "Carimbos";

    /// <summary>Campaign type: Cashback (TIPOEVENTO='Cashback')</summary>
    public const string CampaignTypeCashback = "Cashback";
}

/// <summary>
/// Plain English labels used as question type names; changing them changes the stored or compared
/// text.
/// </summary>
public class QuestionTypeDescription
{
    /// <summary>Question type: Notes (NOTAS)</summary>
    public const string Notes = "Notes";

    /// <summary>Question type: Complements (COMPLEMENTOS)</summary>
    public const string Complements = "Complements";

    /// <summary>Question type: Products (PRODUTOS)</summary>
    public const string Products = "Products";
}
