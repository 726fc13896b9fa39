using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Repositories.Tables;
using ComandaApp.Domain.Services.Tables.Interfaces;
using ComandaApp.Domain.Common.Extensions;

using OpenTableResponseDto = ComandaApp.Domain.Models.Responses.OpenTableResponseDto;

namespace ComandaApp.Domain.Services.Tables
{
    /// <summary>
    /// Serviço para gerenciar operações relacionadas a mesas.
    /// </summary>
    public class TableService : ITableService
    {
        private readonly IReadOnlyTableRepository _readOnlyTableRepository;
        private readonly ISystemRepository _generalSystemRepository;
        private readonly IReadOnlyOrderRepository _orderRepository;
        /// <summary>
        /// Injected but not used by any method here.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;

        public TableService(
            IReadOnlyTableRepository readOnlyTableRepository,
            ISystemRepository generalSystemRepository,
            IReadOnlyOrderRepository orderRepository,
            IUnitOfWork unitOfWork)
        {
            _readOnlyTableRepository = readOnlyTableRepository;
            _generalSystemRepository = generalSystemRepository;
            _orderRepository = orderRepository;
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Obtém todas as mesas que estão atualmente abertas.
        /// </summary>
        /// <returns>Lista de OpenTableResponseDto representando as mesas abertas.</returns>
        public async Task<List<OpenTableResponseDto>> GetAllOpenTables()
        {
            var openOrders = await _readOnlyTableRepository.GetAllOpenTablesWithUsersAsync();

            if (openOrders.Count == 0)
                return new List<OpenTableResponseDto>();

            // Keyed by table number so a table appearing in several open orders is listed once.
            var tables = new Dictionary<int, OpenTableResponseDto>();

            foreach (var order in openOrders)
            {
                // Pattern `is > 0` also rejects a null Number, so orders without their own table
                // number only contribute through OrderTables below.
                if (order.Number is > 0)
                {
                    int tableNumber = order.Number.Value;

                    // First order seen for a table wins; later orders on the same number do not
                    // overwrite the waiter name, so the repository's ordering decides which
                    // creator is shown.
                    if (!tables.ContainsKey(tableNumber))
                        tables[tableNumber] = order.CreateOpenTableData(tableNumber, order.CreatorUser?.Contact?.Name ?? string.Empty);
                }

                // An order may span several joined tables; each extra table number gets its own
                // entry carrying the same order's creator.
                foreach (var orderTable in order.OrderTables.Where(ot => ot.Number > 0))
                {
                    int tableNumber = orderTable.Number;

                    if (!tables.ContainsKey(tableNumber))
                        tables[tableNumber] = order.CreateOpenTableData(tableNumber, order.CreatorUser?.Contact?.Name ?? string.Empty);
                }
            }

            // Dictionary enumeration order is not guaranteed to match insertion, so callers should
            // not rely on any ordering.
            return tables.Values.ToList();
        }

        /// <summary>
        /// Retorna os números das mesas bloqueadas.
        /// </summary>
        /// <returns>Lista de inteiros com os números das mesas bloqueadas.</returns>
        public async Task<List<int>> GetBlockedTables()
        {
            return await _readOnlyTableRepository.GetBlockedTableNumbersAsync();
        }

        /// <summary>
        /// Retorna apenas os números das mesas que estão em uso.
        /// </summary>
        /// <returns>Lista de inteiros com os números das mesas em uso.</returns>
        public async Task<List<int>> GetTablesInUse()
        {
            return await _readOnlyTableRepository.GetTablesInUseAsync();
        }

        /// <summary>
        /// Retorna o número total de tokens e a chave de configuração de mesa/comanda.
        /// </summary>
        /// <returns>Tupla com TokensNumber e TableOrCommand</returns>
        public async Task<(int maxTable, string type)> GetConfig()
        {
            var config = await _generalSystemRepository.GetConfigurationSystemAsync();
            
            // Missing configuration values fall back to zero tokens and "M" as the table/ticket
            // key.
            return (config.TokensNumber ?? 0, config.TableOrCommand ?? "M");
        }
    }
}
