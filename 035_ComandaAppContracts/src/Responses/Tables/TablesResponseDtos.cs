/*
 * Shapes table listings: free tables with status and a default option, and open tables split into
 * all and the user's own, with counts. Each open table carries order, user, amount, bill flag and
 * optional client.
 */
namespace ComandaApp.Contracts.Responses.Tables;

public class AvailableTableResponse
{
    public int Number { get; set; }
    public string Status { get; set; } = string.Empty;
}

public class AvailableTablesResponse
{
    public int TotalCount { get; set; }
    /// <summary>
    /// Defaults to an empty string here, but to "M" in OpenTablesResponse.
    /// </summary>
    public string DefaultOption { get; set; } = string.Empty;
    public List<AvailableTableResponse> Tables { get; set; } = [];
}

public class OpenTableResponse
{
    public int Number { get; set; }
    public string Status { get; set; } = string.Empty;
    /// <summary>
    /// Nullable TableNumber sits beside the non-null Number, so both values are sent.
    /// </summary>
    public int? TableNumber { get; set; }
    public int OrderId { get; set; }
    public DateTime OpenedAt { get; set; }
    public decimal? TotalAmount { get; set; }
    public string UserName { get; set; } = string.Empty;
    public bool BillRequested { get; set; }
    public string Observation { get; set; } = string.Empty;
    public int UserId { get; set; }
    public TableClientResponse? Client { get; set; }
}

public class OpenTablesResponse
{
    public int TotalOpenTables { get; set; }
    public int TotalMyTables { get; set; }
    /// <summary>
    /// Two separate lists, each with its own count field; this type does not keep the counts in
    /// step with the lists.
    /// </summary>
    public List<OpenTableResponse> AllOpenTables { get; set; } = [];
    public List<OpenTableResponse> MyOpenTables { get; set; } = [];
    public string DefaultOption { get; set; } = "M";
}

public class TableClientResponse
{
    public string Name { get; set; } = string.Empty;
}
