/*
 * Manages suppliers in SrvCreator.Db.FORNECEDORES and lists a supplier's recent payable accounts
 * from CONTASPAGAR. Every write calls SaveChanges before returning, so each method is its own unit
 * of work. Deletion is soft, setting DATADELETE: Listar hides those rows, but Selecionar, Alterar
 * and Excluir find by key and still reach them. MapToDto and MapFromDto are the two directions of
 * one field mapping, and MapFromDto never touches CODIGO or DATADELETE. Errors are returned in the
 * response rather than thrown: missing keys are logged with WriteError and other exceptions with
 * WriteException.
 */
using System;
using System.Linq;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Services.V20;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Financas.FornecedoresModels;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Consumer.Data.Entities;
using Consumer.Resources.Services;

namespace Consumer.Services.V20.Financas
{
    /// <summary>
    /// <para>Serviço de Fornecedores</para>
    /// <para>Allow CRUD operations for suppliers</para>
    /// </summary>
    public class FornecedorService : ServiceUnit, IFornecedorService
    {
        /// <summary>
        /// <para>Lista os fornecedores não deletados</para>
        /// <para>Lists the undeleted suppliers</para>
        /// </summary>
        public ListResponse<FornecedorListagemItem> Listar()
        {
            try
            {
                // Where, OrderBy and Select compose one query that runs only at ToList. Suppliers
                // whose DATADELETE is set are excluded, and the rest come back sorted by NOME.
                var list = SrvCreator.Db.FORNECEDORES
                    .Where(r => r.DATADELETE == null)
                    .OrderBy(r => r.NOME)
                    .Select(r => new FornecedorListagemItem
                    {
                        Codigo = r.CODIGO,
                        Nome = r.NOME,
                        RazaoSocial = r.RAZAOSOCIAL,
                        FonePrincipal = r.FONEPRINCIPAL,
                        Email = r.EMAIL,
                        CnpjOuCpf = r.CNPJOUCPF,
                        Cidade = r.CIDADE,
                        Uf = r.UF
                    })
                    .ToList();

                return new ListResponse<FornecedorListagemItem>(list);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<FornecedorListagemItem>(ex);
            }
        }

        public SingleResponse<FornecedorDto> Selecionar(int codigo)
        {
            try
            {
                // Find looks up by primary key alone, so a soft-deleted supplier is still returned
                // here.
                var entity = SrvCreator.Db.FORNECEDORES.Find(codigo);
                if (entity == null) throw new Common.Db.DBKeyNotFoundException(codigo.ToString());

                return new SingleResponse<FornecedorDto>(MapToDto(entity));
            }
            catch (Common.Db.DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                return new SingleResponse<FornecedorDto>(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<FornecedorDto>(ex);
            }
        }

        public SingleResponse<int> Inserir(FornecedorDto dto)
        {
            try
            {
                // The entity is created, filled, added and saved in that order. CODIGO is read
                // only after SaveChanges, once the database has had the chance to assign the key.
                var entity = SrvCreator.Db.FORNECEDORES.Create();
                MapFromDto(dto, entity);

                SrvCreator.Db.FORNECEDORES.Add(entity);
                SrvCreator.Db.SaveChanges();

                return new SingleResponse<int>(entity.CODIGO);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int>(ex);
            }
        }

        public IExecutionResponse Alterar(FornecedorDto dto)
        {
            try
            {
                // The record is located by dto.Codigo. Every other field is then copied from the
                // DTO, so null DTO fields clear the stored values.
                var entity = SrvCreator.Db.FORNECEDORES.Find(dto.Codigo);
                if (entity == null) throw new Common.Db.DBKeyNotFoundException(dto.Codigo.ToString());

                MapFromDto(dto, entity);
                // The entity came from Find and is tracked by the context, so SaveChanges persists
                // the new values without an explicit update call.
                SrvCreator.Db.SaveChanges();

                return new ExecutionResponse(true, PadraoRes.SalvoComSucesso);
            }
            catch (Common.Db.DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                return new ExecutionResponse(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        public IExecutionResponse Excluir(int codigo)
        {
            try
            {
                var existe = SrvCreator.Db.FORNECEDORES.Find(codigo);
                if (existe == null) throw new Common.Db.DBKeyNotFoundException(codigo.ToString());

                // Soft delete
                existe.DATADELETE = DateTime.Today;
                SrvCreator.Db.SaveChanges();

                return new ExecutionResponse(true, PadraoRes.ExcluidoComSucesso);
            }
            catch (Common.Db.DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                return new ExecutionResponse(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        public ListResponse<HistoricoContaFornecedorItem> ListarHistoricoContas(int codFornecedor, int quantidade)
        {
            try
            {
                // Today's date is captured once so every item in the loop is compared against the
                // same day.
                var dataAtual = DateTime.Today;

                // The query keeps the supplier's undeleted payables, newest due date first, and
                // limits them to quantidade rows; zero gives an empty list. A missing category or
                // supplier relation yields an empty string instead of failing.
                var lista = SrvCreator.Db.CONTASPAGAR
                    .Where(cp => cp.CODIGOFORNECEDOR == codFornecedor && cp.DATADELETE == null)
                    .OrderByDescending(cp => cp.DATAVENCIMENTO)
                    .Take(quantidade)
                    .Select(cp => new HistoricoContaFornecedorItem
                    {
                        Codigo = cp.CODIGO,
                        Descricao = cp.DESCRICAO,
                        DataVencimento = cp.DATAVENCIMENTO,
                        Valor = cp.VALOR,
                        DataPagamento = cp.DATAPAGAMENTO,
                        Descontos = cp.DESCONTOS,
                        JurosMulta = cp.JUROSMULTA,
                        ValorPago = cp.VALORPAGO,
                        Parcela = cp.PARCELA,
                        TotalParcelas = cp.TOTALPARCELAS,
                        DescricaoCategoria = cp.CATEGORIACONTAS != null ? cp.CATEGORIACONTAS.DESCRICAO : "",
                        NomeFornecedor = cp.FORNECEDORES != null ? cp.FORNECEDORES.NOME : ""
                    })
                    .ToList();

                // Building the text and setting the status happen in memory after ToList. For
                // example, Descricao "Rent" with Parcela 2 and TotalParcelas 3 becomes "Rent
                // (2/3)", while TotalParcelas 1 keeps just "Rent".
                lista.ForEach(item =>
                {
                    item.DescricaoCompleta = item.TotalParcelas > 1
                        ? $"{item.Descricao} ({item.Parcela}/{item.TotalParcelas})"
                        : item.Descricao;

                    // Payment wins over due date: a paid account is Quitada even if it was paid
                    // late. If today is the 10th, an unpaid account due on the 9th becomes
                    // Vencida, while one due on the 10th keeps the item's default Status.
                    if (item.DataPagamento != null)
                    {
                        item.Status = Consumer.ServiceAbstractions.Services.Financas.Status.Quitada;
                    }
                    else if (dataAtual.Date > item.DataVencimento.Date)
                    {
                        item.Status = Consumer.ServiceAbstractions.Services.Financas.Status.Vencida;
                    }
                });

                return new ListResponse<HistoricoContaFornecedorItem>(lista);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<HistoricoContaFornecedorItem>(ex);
            }
        }

        /// <summary>
        /// Used only by Selecionar; unlike the reverse mapping, it includes CODIGO.
        /// </summary>
        private static FornecedorDto MapToDto(FORNECEDORES source) => new FornecedorDto
        {
            Codigo = source.CODIGO,
            Nome = source.NOME,
            RazaoSocial = source.RAZAOSOCIAL,
            FonePrincipal = source.FONEPRINCIPAL,
            FoneSecundario = source.FONESECUNDARIO,
            Email = source.EMAIL,
            Endereco = source.ENDERECO,
            Numero = source.NUMERO,
            Complemento = source.COMPLEMENTO,
            Bairro = source.BAIRRO,
            Cidade = source.CIDADE,
            Cep = source.CEP,
            Uf = source.UF,
            CnpjOuCpf = source.CNPJOUCPF,
            RgOuIe = source.RGOUIE
        };

        /// <summary>
        /// CODIGO is not copied, so Alterar cannot change a supplier's key and Inserir leaves the
        /// key to the database. DATADELETE is also left alone, so saving a soft-deleted supplier
        /// does not restore it.
        /// </summary>
        private static void MapFromDto(FornecedorDto source, FORNECEDORES dest)
        {
            dest.NOME = source.Nome;
            dest.RAZAOSOCIAL = source.RazaoSocial;
            dest.FONEPRINCIPAL = source.FonePrincipal;
            dest.FONESECUNDARIO = source.FoneSecundario;
            dest.EMAIL = source.Email;
            dest.ENDERECO = source.Endereco;
            dest.NUMERO = source.Numero;
            dest.COMPLEMENTO = source.Complemento;
            dest.BAIRRO = source.Bairro;
            dest.CIDADE = source.Cidade;
            dest.CEP = source.Cep;
            dest.UF = source.Uf;
            dest.CNPJOUCPF = source.CnpjOuCpf;
            dest.RGOUIE = source.RgOuIe;
        }
    }
}
