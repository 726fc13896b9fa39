/*
 * Reads and writes contact addresses (ENDERECO rows) through the Options.Unit repositories and
 * returns each result wrapped in a ListResponse or SingleResponse. Exceptions are logged and
 * turned into an error response instead of escaping. Deletion is soft: Excluir stamps DATADELETE,
 * and most queries skip rows where it is set. Salvar and DefinirPrincipal keep at most one
 * PRINCIPAL row per contact among the rows they touch, and copy the main address data onto the
 * matching Contato row.
 */
using Consumer.CommonObjects;
using Consumer.ServiceAbstractions.Services.Credenciais;
using Consumer.ServiceAbstractions.Services.Credenciais.EnderecoModels;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using static CALVONO.Common.Helper;
using CALVONO.Consumer.Data.Entities;
using Consumer.Utils.Extensions.Responses;
using Consumer.CommonObjects.Responses;
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Credenciais
{
    public class EnderecoService : ServiceUnit, IEnderecoService
    {
        /// <summary>
        /// Value written to DESCRICAO on the address that becomes main; it is compared by exact
        /// text to tell whether a row still carries the main label.
        /// </summary>
        private const string DESCRICAO_PRINCIPAL = "Principal";
        /// <summary>
        /// Replacement DESCRICAO for a demoted row, used only when the old description was exactly
        /// DESCRICAO_PRINCIPAL, so custom descriptions survive demotion.
        /// </summary>
        private const string DESCRICAO_OUTROS = "Outros";

        public ListResponse<OpcaoEnderecoModel> ListarOpcaoEndereco(int codCliente)
        {
            try
            {
                // Main addresses come first, then the rest by description. Soft-deleted rows are
                // filtered out here.
                var param = new EFSelectParam<ENDERECO>
                {
                    Filter = r => r.CODIGOCONTATO == codCliente && !r.DATADELETE.HasValue,
                    Order = r => r.OrderByDescending(s => s.PRINCIPAL).ThenBy(s => s.DESCRICAO)
                };

                var lista = new List<OpcaoEnderecoModel>();
                // Each row is converted with MapperEndereco.Map, which yields OpcaoEnderecoModel,
                // unlike the MapToInfo and MapToDto calls used elsewhere.
                Options.Unit.Endereco.Select(param).ForEach(r =>
                {
                    var elto = Mappers.MapperEndereco.Map(r);
                    lista.Add(elto);
                });

                return new ListResponse<OpcaoEnderecoModel>(lista);
            }
            catch (ResponseException ex)
            {
                // A ResponseException already carries a response, so that response is logged and
                // passed back as a list response rather than wrapping the exception.
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<OpcaoEnderecoModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<OpcaoEnderecoModel>(ex);
            }
        }

        public ListResponse<EnderecoInfo> Listar(int codColaborador)
        {
            try
            {
                // Row selection here depends entirely on the repository's Listar; no DATADELETE or
                // PRINCIPAL filter is added in this method.
                var tbl = Options.Unit.Endereco.Listar(codColaborador);

                var lista = new List<EnderecoInfo>();
                tbl.ForEach(r =>
                {
                    var elto = Mappers.MapperEndereco.MapToInfo(r);
                    lista.Add(elto);
                });

                return new ListResponse<EnderecoInfo>(lista);
            }
            catch (ResponseException ex)
            {
                // Unlike ListarOpcaoEndereco, this logs the exception itself, but it still returns
                // the response carried by the exception.
                Logger?.WriteException(ex);
                return ex.Response.ToListResponse<EnderecoInfo>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<EnderecoInfo>(ex);
            }
        }

        public SingleResponse<EnderecoDto> Selecionar(int codEndereco)
        {
            try
            {
                // Find looks up by key without a DATADELETE filter, so a soft-deleted address is
                // still returned here; a missing key yields a successful response with a null
                // value.
                var dbreg = Options.Unit.Endereco.Find(codEndereco);
                var result = dbreg == null ? null : Mappers.MapperEndereco.MapToDto(dbreg);
                return new SingleResponse<EnderecoDto>(result);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<EnderecoDto>(ex);
            }
        }

        public SingleResponse<EnderecoDto> SelecionarPrincipal(int codContato)
        {
            try
            {
                EnderecoDto result = null;
                // Takes the first undeleted main address of the contact; none found gives a
                // successful response with null.
                var filter = new EFFilterParam<ENDERECO> { Filter = e => e.CODIGOCONTATO == codContato && e.PRINCIPAL && !e.DATADELETE.HasValue };
                var contatoEndereco = Options.Unit.Endereco.FindFirst(filter);
                if (contatoEndereco != null)
                {
                    result = Mappers.MapperEndereco.MapToDto(contatoEndereco);
                }

                return new SingleResponse<EnderecoDto>(result);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<EnderecoDto>(ex);
            }
        }

        public SingleResponse<EnderecoInfo> SelecionarInfo(int codEndereco)
        {
            try
            {
                EnderecoInfo result = null;
                // Unlike Selecionar, a soft-deleted row counts as not found and gives a null
                // result.
                var filter = new EFFilterParam<ENDERECO> { Filter = e => e.CODIGO == codEndereco && !e.DATADELETE.HasValue };
                var dbreg = Options.Unit.Endereco.FindFirst(filter);
                if (dbreg != null)
                {
                    result = Mappers.MapperEndereco.MapToInfo(dbreg);
                }

                return new SingleResponse<EnderecoInfo>(result);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<EnderecoInfo>(ex);
            }
        }

        public ListResponse<EnderecoInfo> ListarAdicionais(int codContato)
        {
            try
            {
                // Returns only the undeleted non-main addresses, ordered by key, which is the
                // complement of SelecionarPrincipal for the same contact.
                var param = new EFSelectParam<ENDERECO> { Filter = e => e.CODIGOCONTATO == codContato && !e.PRINCIPAL && !e.DATADELETE.HasValue, Order = q => q.OrderBy(e => e.CODIGO) };
                var result = Options.Unit.Endereco.Select(param)
                    .Select(e => Mappers.MapperEndereco.MapToInfo(e)).ToList();
                return new ListResponse<EnderecoInfo>(result);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<EnderecoInfo>(ex);
            }
        }

        public SingleResponse<bool> PermiteAtualizarLatLon(EnderecoDto dto)
        {
            try
            {
                bool resul;
                // Codigo 0 means an unsaved address: coordinates may be refreshed as soon as
                // street, city and UF are all filled in.
                if (dto.Codigo == 0)
                {
                    resul = !string.IsNullOrEmpty(dto.Logradouro) && !string.IsNullOrEmpty(dto.Cidade)
                        && !string.IsNullOrEmpty(dto.UF);
                }
                else
                {
                    var filter = new EFFilterParam<ENDERECO> { Filter = e => e.CODIGO == dto.Codigo && !e.DATADELETE.HasValue };
                    var registroAtual = Options.Unit.Endereco.FindFirst(filter);

                    // For a stored address the three fields must still be filled, and at least one
                    // of these must hold: the street differs in its Truncate(80) form, the number
                    // differs, or no LAT is stored yet. Example: same street and number with LAT
                    // already set gives false.
                    resul = !string.IsNullOrEmpty(dto.Logradouro) && !string.IsNullOrEmpty(dto.Cidade) && !string.IsNullOrEmpty(dto.UF) &&
                        (dto.Logradouro.Truncate(80) != registroAtual.LOGRADOURO ||
                        dto.Numero != registroAtual.NUMERO ||
                        !registroAtual.LAT.HasValue);
                }

                return new SingleResponse<bool>(resul);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // Any failure, including in the stored-row lookup, yields false with a fixed
                // message instead of the exception.
                return new SingleResponse<bool>(false, "Ocorreu um erro ao verificar se é permitido atualizar a latitude e longitude.");
            }
        }

        public SingleResponse<bool> ValidarRemocaoLatLon(EnderecoDto dto)
        {
            bool resul = false;
            try
            {
                // The result is true when street, city or UF is empty, the inverse of the field
                // check in PermiteAtualizarLatLon.
                if (string.IsNullOrEmpty(dto.Logradouro) || string.IsNullOrEmpty(dto.Cidade)
                    || string.IsNullOrEmpty(dto.UF))
                {
                    resul = true;
                }

                return new SingleResponse<bool>(resul);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool>(false, "Ocorreu um erro ao verificar se é permitido atualizar a latitude e longitude.");
            }
        }

        public SingleResponse<int?> Salvar(EnderecoDto dto)
        {
            try
            {
                // The DTO is validated before anything is loaded or mapped; ThrowWhenFalse stops
                // the save on a failed validation, and the catch below turns that into an error
                // response.
                dto.GetValidationResponse().ThrowWhenFalse();

                ENDERECO dbreg;
                if (dto.Codigo != 0)
                {
                    // For an existing code the tracked row is loaded so that the mapping
                    // overwrites it in place.
                    dbreg = Options.Unit.Endereco.Find(dto.Codigo);
                }
                else
                {
                    dbreg = new ENDERECO { };
                }
                Mappers.MapperEndereco.Map(dto, dbreg);

                // A main address always gets the main label, and a row losing main status drops
                // that label. Example: a stored row with DESCRICAO "Principal" saved with
                // Principal false becomes "Outros".
                if (dto.Principal)
                {
                    dbreg.DESCRICAO = DESCRICAO_PRINCIPAL;
                }
                else if (dbreg.DESCRICAO == DESCRICAO_PRINCIPAL)
                {
                    dbreg.DESCRICAO = DESCRICAO_OUTROS;
                }

                // The entity is validated again after mapping and label changes, since those steps
                // can alter its fields.
                dbreg.GetValidationResponse().ThrowWhenFalse();

                int codigo;
                // The branch follows dbreg.CODIGO after mapping: zero means insert with DATAINSERT
                // set, otherwise update with DATAUPDATE. Both timestamps come from the database
                // server clock.
                if (dbreg.CODIGO == 0)
                {
                    dbreg.DATAINSERT = Options.Unit.Db.ObterDataHoraServidor();
                    codigo = Options.Unit.Endereco.Add(dbreg);
                }
                else
                {
                    dbreg.DATAUPDATE = Options.Unit.Db.ObterDataHoraServidor();
                    codigo = dbreg.CODIGO;
                    Options.Unit.Endereco.Modify(dbreg);
                }

                // The demotion runs after Add or Modify so that codigo is known; for a new row
                // this excludes the row just inserted from the query.
                if (dbreg.PRINCIPAL)
                {
                    var param = new EFSelectParam<ENDERECO>
                    {
                        Filter = e => e.CODIGOCONTATO == dbreg.CODIGOCONTATO && e.CODIGO != codigo && e.PRINCIPAL && e.DATADELETE == null
                    };
                    // Every other undeleted main address of the same contact is demoted, and its
                    // label is switched only if it was exactly the main label.
                    foreach (var o in Options.Unit.Endereco.Select(param))
                    {
                        o.PRINCIPAL = false;
                        if (o.DESCRICAO == DESCRICAO_PRINCIPAL)
                        {
                            o.DESCRICAO = DESCRICAO_OUTROS;
                        }

                        Options.Unit.Endereco.Modify(o);
                    }

                    // The contact's coordinates follow its main address; an empty ARQUIVARFIADO is
                    // filled with OpcoesSN.Nao on the same write.
                    var ct = Options.Unit.Contato.Find(dbreg.CODIGOCONTATO);
                    if (ct != null)
                    {
                        ct.LAT = dbreg.LAT;
                        ct.LON = dbreg.LON;
                        if (string.IsNullOrEmpty(ct.ARQUIVARFIADO))
                        {
                            ct.ARQUIVARFIADO = OpcoesSN.Nao;
                        }
                        Options.Unit.Contato.Modify(ct);
                    }
                }

                return new SingleResponse<int?>(codigo);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int?>(ex);
            }
        }

        public SingleResponse<bool> DefinirPrincipal(int codContato, int codEndereco)
        {
            try
            {
                // Every row that Listar returns for the contact is visited. Example: with rows 5
                // (main) and 7, calling it for 7 demotes 5 to "Outros", marks 7 as main, and
                // copies 7's address onto the contact.
                foreach (var o in Options.Unit.Endereco.Listar(codContato))
                {
                    if (o.CODIGO == codEndereco)
                    {
                        // When the target is already main, continue also skips the Modify below,
                        // so that row and the contact are left unchanged, while other rows are
                        // still processed.
                        if (o.PRINCIPAL)
                        {
                            continue;
                        }

                        o.PRINCIPAL = true;
                        o.DESCRICAO = DESCRICAO_PRINCIPAL;
                        // The full address fields and coordinates are copied onto the contact, not
                        // only LAT and LON as in Salvar.
                        var ct = Options.Unit.Contato.Find(codContato);
                        if (ct != null)
                        {
                            ct.ENDERECO = o.LOGRADOURO;
                            ct.NUMERO = o.NUMERO;
                            ct.COMPLEMENTO = o.COMPLEMENTO;
                            ct.REFERENCIA = o.REFERENCIA;
                            ct.BAIRRO = o.BAIRRO;
                            ct.CIDADE = o.CIDADE;
                            ct.UF = o.UF;
                            ct.CODIGOMUNICIPIO = o.CODIGOMUNICIPIO;
                            ct.LAT = o.LAT;
                            ct.LON = o.LON;
                            if (string.IsNullOrEmpty(ct.ARQUIVARFIADO))
                            {
                                ct.ARQUIVARFIADO = OpcoesSN.Nao;
                            }
                            Options.Unit.Contato.Modify(ct);
                        }
                    }
                    else if (o.PRINCIPAL || o.DESCRICAO == DESCRICAO_PRINCIPAL)
                    {
                        o.PRINCIPAL = false;
                        if (o.DESCRICAO == DESCRICAO_PRINCIPAL)
                        {
                            o.DESCRICAO = DESCRICAO_OUTROS;
                        }
                    }
                    // Modify is called for every visited row, changed or not, except a target that
                    // was already main.
                    Options.Unit.Endereco.Modify(o);
                }

                return new SingleResponse<bool>(true);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool>(ex);
            }
        }

        public SingleResponse<bool> Excluir(int codEndereco)
        {
            try
            {
                var dbreg = Options.Unit.Endereco.Find(codEndereco);
                // Soft delete: the row stays in the table, and the queries here that filter on
                // DATADELETE stop returning it.
                dbreg.DATADELETE = Options.Unit.Db.ObterDataHoraServidor();
                Options.Unit.Endereco.Modify(dbreg);

                return new SingleResponse<bool>(true);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool>(ex);
            }
        }
    }
}
