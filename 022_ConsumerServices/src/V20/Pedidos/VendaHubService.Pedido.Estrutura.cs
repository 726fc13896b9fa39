/*
 * Sets the collaborator code across order item structures and offers two item queries.
 * AtribuirColaboradorEstrutura walks each structure's principal item, its complements, each child
 * item and that child's complements, and writes the same collaborator code to all of them. It then
 * returns clones of the updated structures. The two query methods open a unit, delegate to the
 * order item service, disconnect in finally, and map exceptions to failed responses.
 */
using System;
using System.Collections.Generic;
using Consumer.Abstractions.Data.V2;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Db;
using Consumer.Common.Misc.Sequences;
using Consumer.ServiceAbstractions.RepositoriesCmd.PedidoItem;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Geral.LogGeralModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.Pedidos.WizardModels;
using Consumer.ServiceAbstractions.Services.Promocoes.FidelidadeModels;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects.Logging;
using Consumer.Utils.Extensions.Responses;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Pedidos
{
    public partial class VendaHubService
    {
        /// <summary>
        /// CodColaborador is written into the input objects themselves before cloning, so the
        /// caller's structures change as well as the returned list. A null code is written as null
        /// and clears any earlier value. Principal and Principal.Item must be non-null;
        /// Complementos and Filhos may be null and are then skipped.
        /// </summary>
        private List<ItemEstruturaModel> AtribuirColaboradorEstrutura(IEnumerable<ItemEstruturaModel> estruturas,
            int? CodColaborador)
        {
            List<ItemEstruturaModel> list = new List<ItemEstruturaModel>();
            foreach (ItemEstruturaModel estrutura in estruturas)
            {
                estrutura.Principal.Item.CodigoColaborador = CodColaborador;

                if (estrutura.Principal.Complementos != null)
                {
                    foreach (var item in estrutura.Principal.Complementos)
                    {
                        item.Content.CodigoColaborador = CodColaborador;
                    }
                }
                if (estrutura.Filhos != null)
                {
                    foreach (var item in estrutura.Filhos)
                    {
                        // Child items hold their item under Content.Item, while complements hold
                        // the model directly in Content.
                        item.Content.Item.CodigoColaborador = CodColaborador;
                        if (item.Content.Complementos != null)
                        {
                            foreach (var complementos in item.Content.Complementos)
                            {
                                complementos.Content.CodigoColaborador = CodColaborador;
                            }
                        }
                    }
                }
                // The clone is taken after all assignments, so it carries the new code; an empty
                // input gives an empty list.
                list.Add(estrutura.Clone());
            }
            return list;
        }

        /// <inheritdoc />
        public ListResponse<RespostasEscolhidasEdicao> SelecionarRespostasItemEdicao(int codPedidoItem)
        {
            ListResponse<RespostasEscolhidasEdicao> response;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                // The item code goes straight to the service, and the edit answers come back
                // exactly as the service returns them.
                response = Factory.CriarItemPedidoService(options)
                    .SelecionarRespostasItemEdicao(codPedidoItem);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ListResponse<RespostasEscolhidasEdicao>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return response;
        }

        /// <inheritdoc />
        public SingleResponse<ResumoItens> SelecionarResumoItens(int codPedido)
        {
            SingleResponse<ResumoItens> response;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                // The summary for the whole order comes from the item service unchanged; only a
                // thrown exception is converted here.
                response = Factory.CriarItemPedidoService(options)
                    .SelecionarResumoItens(codPedido);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<ResumoItens>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return response;
        }
    }
}
