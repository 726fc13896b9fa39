/*
 * Reads table state for the ordering screens: open tables are built from the orders the table
 * repository returns with their creator users, while blocked tables, tables in use and the system
 * configuration come straight from the repositories. GetAllOpenTables gathers each order's own
 * table number and each linked table number into one dictionary keyed by number, so a table
 * appears only once even when several orders or links name it. GetConfig replaces missing
 * configuration values with fixed defaults, so callers get a tuple with no nulls.
 */
using ComandaApp.Application.Common.Extensions;
using ComandaApp.Contracts.Responses.Tables;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Repositories.Tables;

namespace ComandaApp.Application.Services.Tables;

public class TableService(
    IReadOnlyTableRepository readOnlyTableRepository,
    ISystemRepository generalSystemRepository,
    IReadOnlyOrderRepository orderRepository,
    IUnitOfWork unitOfWork) : ITableService
{
    private readonly IReadOnlyTableRepository _readOnlyTableRepository = readOnlyTableRepository;
    private readonly ISystemRepository _generalSystemRepository = generalSystemRepository;
    private readonly IReadOnlyOrderRepository _orderRepository = orderRepository;
    private readonly IUnitOfWork _unitOfWork = unitOfWork;

    public async Task<List<OpenTableResponse>> GetAllOpenTables()
    {
        var orders = await _readOnlyTableRepository.GetAllOpenTablesWithUsersAsync();

        if (orders.Count == 0)
            return [];

        // The first order seen for a number wins. Example: order A with Number 5 and linked tables
        // 6 and 7, followed by order B with Number 6, yields tables 5, 6 and 7, and table 6 is
        // built from A.
        var tableDict = new Dictionary<int, OpenTableResponse>();

        foreach (var order in orders)
        {
            // Adiciona a mesa do Order
            if (order.Number is > 0)
            {
                // The pattern above rejects both null and non-positive numbers, so Value cannot
                // throw here.
                var orderTable = order.Number.Value;

                if (!tableDict.ContainsKey(orderTable))
                {
                    tableDict[orderTable] = TableExtensions.CreateOpenTableData(
                        order,
                        orderTable,
                        order.CreatorUser?.Contact?.Name ?? string.Empty);
                }
            }

            // Adiciona as mesas do OrderTable com Number > 0
            foreach (var orderTableItem in order.OrderTables.Where(ot => ot.Number > 0))
            {
                var tableNumber = orderTableItem.Number;
                if (!tableDict.ContainsKey(tableNumber))
                {
                    tableDict[tableNumber] = TableExtensions.CreateOpenTableData(
                        order,
                        tableNumber,
                        order.CreatorUser?.Contact?.Name ?? string.Empty);
                }
            }
        }

        return [.. tableDict.Values];
    }

    public async Task<List<int>> GetBlockedTables()
    {
        return await _readOnlyTableRepository.GetBlockedTableNumbersAsync();
    }

    public async Task<List<int>> GetTablesInUse()
    {
        return await _readOnlyTableRepository.GetTablesInUseAsync();
    }

    public async Task<(int, string)> GetConfig()
    {
        var config = await _generalSystemRepository.GetConfigurationSystemAsync();
        // A null token count becomes 0 and a null table-or-command value becomes "M".
        return (config.TokensNumber ?? 0, config.TableOrCommand ?? "M");
    }
}
