/*
 * Reads and writes client contacts (CONTATOS rows whose TIPO is TiposContatos.ClienteFornecedor)
 * and their addresses through the repositories on Options.Unit and Options.CmdUnit, converting
 * rows to and from service models with MapperCliente and MapperEndereco. Most list and lookup
 * queries start from CriarSelParam, which fixes the eager loads, and then replace its filter and
 * usually its order. Every public method, directly or through AtualizarContato, wraps its work in
 * the same handler shape: a ResponseException is logged and its own Response is converted to the
 * method's return type, and any other exception is logged and wrapped in a new response. Callers
 * therefore get failures as response objects, not as thrown exceptions. The write methods follow
 * one sequence: load the row, change it, validate the entity and only then call Modify or Add.
 */
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Db;
using Consumer.ServiceAbstractions;
using Consumer.ServiceAbstractions.RepositoriesCmd.Cliente;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ClienteModels;
using Consumer.Services.V20.Pedidos.Mappers;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Commom;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Consumer.Services.V20.Pedidos
{
    /// <summary>
    /// Logger and Options are not declared in this class, so they come from ServiceUnit. Logger is
    /// always called with ?., so logging is skipped when it is null.
    /// </summary>
    public class ClienteService : ServiceUnit, IClienteService
    {
        /// <summary>
        /// Each call builds a new parameter object, so callers can overwrite Filter and Order
        /// without affecting other queries. The default order by NOME is kept only by Pesquisar;
        /// every other caller resets it to CODIGO.
        /// </summary>
        private static EFSelectParam<CONTATOS> CriarSelParam()
        {
            var selParam = new EFSelectParam<CONTATOS>()
            {
                Order = r => r.OrderBy(s => s.NOME)
            };
            // The includes are given as strings, so renaming the ENDERECOS or TAXAENTREGA
            // navigation property is not caught by the compiler.
            selParam.SelectOptions.IncludeProperties.Add("ENDERECOS");
            selParam.SelectOptions.IncludeProperties.Add("TAXAENTREGA");
            return selParam;
        }

        /// <summary>
        /// Searches clients by name. This filter has no DATADELETE test, so rows with DATADELETE
        /// set are returned too, unlike the phone, document and WhatsApp lookups. A null Conteudo
        /// leaves only the TIPO test, so every client is listed, ordered by NOME.
        /// </summary>
        public ListResponse<ClienteModel> Pesquisar(PesquisaClienteParam param)
        {
            try
            {
                var selParam = CriarSelParam();
                selParam.Filter = r => r.TIPO == TiposContatos.ClienteFornecedor;

                if (param.Conteudo != null)
                {
                    // And combines the two expressions into one predicate, so both conditions
                    // reach the repository as a single filter.
                    selParam.Filter = selParam.Filter.And(r => r.NOME.Contains(param.Conteudo));
                }

                // Each row is mapped one at a time with MapperCliente.Map. An empty result gives a
                // successful response with an empty list, not an error.
                IEnumerable<CONTATOS> registros = Options.Unit.Contato.Select(selParam);
                var models = new List<ClienteModel>();
                foreach (var dbreg in registros)
                {
                    var model = MapperCliente.Map(dbreg);
                    models.Add(model);
                }

                return new ListResponse<ClienteModel>(models);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ClienteModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ClienteModel>(ex);
            }
        }

        /// <summary>
        /// Matches fone exactly against FONEPRINCIPAL or FONECELULAR and skips rows with DATADELETE
        /// set. It gives the same rows as the overload below called with completo true, ordered by
        /// CODIGO.
        /// </summary>
        public ListResponse<ClienteModel> ListarPorTelefone(string fone)
        {
            try
            {
                var selParam = CriarSelParam();
                selParam.Order = r => r.OrderBy(s => s.CODIGO);
                selParam.Filter = r => r.TIPO == TiposContatos.ClienteFornecedor && r.DATADELETE == null
                                      && (r.FONEPRINCIPAL == fone || r.FONECELULAR == fone);

                IEnumerable<CONTATOS> registros = Options.Unit.Contato.Select(selParam);
                var models = new List<ClienteModel>();
                foreach (var dbreg in registros)
                {
                    var model = MapperCliente.Map(dbreg);
                    models.Add(model);
                }

                return new ListResponse<ClienteModel>(models);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ClienteModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ClienteModel>(ex);
            }
        }

        /// <summary>
        /// Returns one client by phone. completo chooses between an exact match and a substring
        /// match on either phone column. When nothing matches, the response is still a success
        /// whose value is null.
        /// </summary>
        public SingleResponse<ClienteModel> SelecionarPorTelefone(string fone, bool completo)
        {
            try
            {
                var selParam = CriarSelParam();
                selParam.Order = r => r.OrderBy(s => s.CODIGO);
                selParam.Filter = r => r.TIPO == TiposContatos.ClienteFornecedor && r.DATADELETE == null;

                if (completo)
                {
                    selParam.Filter = selParam.Filter.And(r => r.FONEPRINCIPAL == fone || r.FONECELULAR == fone);
                }
                else
                {
                    // A substring can match several clients. For example, "9876" matches both "11
                    // 99876-0000" and "98765-4321". The order by CODIGO set above makes the lowest
                    // code win.
                    selParam.Filter = selParam.Filter.And(r => r.FONEPRINCIPAL.Contains(fone) 
                                                               || r.FONECELULAR.Contains(fone));
                }

                CONTATOS dbreg = Options.Unit.Contato.Select(selParam).FirstOrDefault();

                ClienteModel? model = null;
                if (dbreg != null)
                {
                    model = MapperCliente.Map(dbreg);
                }

                return new SingleResponse<ClienteModel>(model);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<ClienteModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ClienteModel>(ex);
            }
        }

        /// <summary>
        /// Looks up a client by CNPJ or CPF. An input that is null or empty after normalization
        /// returns a successful response with a null value, not an error.
        /// </summary>
        public SingleResponse<ClienteModel> SelecionarPorDocumento(string documento)
        {
            try
            {
                // The ?. turns a null documento into null, so the IsNullOrEmpty check below
                // returns early instead of throwing.
                var documentoNormalizado = documento?.SelecionarApenasNumeros();
                if (string.IsNullOrEmpty(documentoNormalizado))
                {
                    return new SingleResponse<ClienteModel>(null);
                }

                // Keeps the last digit as a coarse database-side filter, so a stored document
                // with punctuation anywhere still matches. Example: "123.456.789-09" normalizes to
                // "12345678909" and gives "9".
                var finalDocumento = documentoNormalizado.Substring(Math.Max(0, documentoNormalizado.Length - 1));
                var selParam = CriarSelParam();
                selParam.Order = r => r.OrderBy(s => s.CODIGO);
                // The CNPJOUCPF != null test also keeps rows with no document out of the set that
                // the in-memory digit comparison below runs on.
                selParam.Filter = r => r.TIPO == TiposContatos.ClienteFornecedor && r.DATADELETE == null
                                       && r.CNPJOUCPF != null
                                       && (r.CNPJOUCPF == documentoNormalizado || r.CNPJOUCPF.Contains(finalDocumento));

                // The exact match on digits only runs in memory, after the rows come back, because
                // SelecionarApenasNumeros cannot be translated into SQL. The coarse filter above
                // narrows this set. The first match by CODIGO wins when there are duplicates.
                var dbreg = Options.Unit.Contato.Select(selParam).FirstOrDefault(r =>
                    r.CNPJOUCPF.SelecionarApenasNumeros() == documentoNormalizado);

                // A stored document whose digits differ from the input gives a null value, even if
                // it passed the coarse filter.
                return new SingleResponse<ClienteModel>(dbreg != null ? MapperCliente.Map(dbreg) : null);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<ClienteModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ClienteModel>(ex);
            }
        }

        /// <summary>
        /// Same filter as SelecionarPorTelefone, but it returns every match ordered by CODIGO
        /// instead of only the first. It returns an empty list when nothing matches.
        /// </summary>
        public ListResponse<ClienteModel> ListarPorTelefone(string fone, bool completo)
        {
            try
            {
                var selParam = CriarSelParam();
                selParam.Order = r => r.OrderBy(s => s.CODIGO);
                selParam.Filter = r => r.TIPO == TiposContatos.ClienteFornecedor && r.DATADELETE == null;

                if (completo)
                {
                    selParam.Filter = selParam.Filter.And(r => r.FONEPRINCIPAL == fone || r.FONECELULAR == fone);
                }
                else
                {
                    selParam.Filter = selParam.Filter.And(r => r.FONEPRINCIPAL.Contains(fone)
                                                               || r.FONECELULAR.Contains(fone));
                }

                IEnumerable<CONTATOS> registros = Options.Unit.Contato.Select(selParam);
                ClienteModel? model = null;
                var models = new List<ClienteModel>();
                foreach (var dbreg in registros)
                {
                    model = MapperCliente.Map(dbreg);
                    models.Add(model);
                }

                return new ListResponse<ClienteModel>(models);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ClienteModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ClienteModel>(ex);
            }
        }

        /// <summary>
        /// FindFirst is given no order here, so the repository decides which client comes first.
        /// Rows with DATADELETE set are excluded.
        /// </summary>
        public SingleResponse<ClienteModel> SelecionarPrimeiro()
        {
            try
            {
                // FindFirst takes an EFFilterParam, so CriarSelParam cannot be reused. The two
                // includes are repeated here and in Selecionar, and must be kept in step with
                // CriarSelParam.
                var selParam = new EFFilterParam<CONTATOS>();
                selParam.Filter = r => r.TIPO == TiposContatos.ClienteFornecedor && r.DATADELETE == null;
                selParam.SelectOptions.IncludeProperties.Add("ENDERECOS");
                selParam.SelectOptions.IncludeProperties.Add("TAXAENTREGA");

                return new SingleResponse<ClienteModel>(MapperCliente.Map(Options.Unit.Contato.FindFirst(selParam)));
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<ClienteModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ClienteModel>(ex);
            }
        }

        /// <summary>
        /// Finds a client by code. There is no DATADELETE test, so a client with DATADELETE set is
        /// still returned. A missing code raises RuleValidationException with
        /// PadraoRes.NaoLocalizado formatted with the code. One of the handlers below turns that
        /// exception into the failure response.
        /// </summary>
        public SingleResponse<ClienteModel> Selecionar(int codCliente)
        {
            try
            {
                var selParam = new EFFilterParam<CONTATOS>();
                selParam.Filter = r => r.CODIGO == codCliente && r.TIPO == TiposContatos.ClienteFornecedor;
                selParam.SelectOptions.IncludeProperties.Add("ENDERECOS");
                selParam.SelectOptions.IncludeProperties.Add("TAXAENTREGA");

                CONTATOS dbreg = Options.Unit.Contato.FindFirst(selParam);
                if (dbreg == null) throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codCliente));

                return new SingleResponse<ClienteModel>(MapperCliente.Map(dbreg));
            }
            catch (ResponseException ex)
            {
                Logger?.WriteException(ex);
                return ex.Response.ToSingleResponse<ClienteModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<ClienteModel>(ex);
            }
        }

        public SingleResponse<int?> SelecionarProximoCodigo(int codCliente)        
        {
            try
            {
                // The next-code lookup is done by the command repository, scoped to the client
                // contact type. Its int? result is passed through unchanged.
                return new SingleResponse<int?>(Options.CmdUnit.ContatoCmd.SelecionarProximoCodigo(codCliente, TiposContatos.ClienteFornecedor));
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<int?>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int?>(ex);
            }
        }

        /// <summary>
        /// Returns the client of an order. A missing order raises DBKeyNotFoundException. An order
        /// whose CONTATOS navigation is null gives a successful response with a null value.
        /// </summary>
        public SingleResponse<ClienteModel> SelecionarPorPedido(int codPedido)
        {
            try
            {
                var dbreg = Options.Unit.Pedido.Find(codPedido);
                if (dbreg == null) throw new DBKeyNotFoundException(codPedido.ToString());

                ClienteModel? model = null;
                if (dbreg.CONTATOS != null)
                {
                    model = MapperCliente.Map(dbreg.CONTATOS);
                }

                return new SingleResponse<ClienteModel>(model);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteException(ex);
                return ex.Response.ToSingleResponse<ClienteModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<ClienteModel>(ex);
            }
        }

        /// <summary>
        /// Exact match on WHATSAPPID among clients without DATADELETE. If several share the id, the
        /// lowest CODIGO is returned.
        /// </summary>
        public SingleResponse<ClienteModel> SelecionarPorWhatsAppId(string id)
        {
            try
            {
                var selParam = CriarSelParam();
                selParam.Order = r => r.OrderBy(s => s.CODIGO);
                selParam.Filter = r => r.TIPO == TiposContatos.ClienteFornecedor && r.DATADELETE == null
                                                                                     && r.WHATSAPPID == id;

                CONTATOS dbreg = Options.Unit.Contato.Select(selParam).FirstOrDefault();

                ClienteModel? model = null;
                if (dbreg != null)
                {
                    model = MapperCliente.Map(dbreg);
                }

                return new SingleResponse<ClienteModel>(model);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<ClienteModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ClienteModel>(ex);
            }
        }

        /// <summary>
        /// Returns the first phone of the client that passes ValidarCelular, or null when none
        /// does. No related data is included here, because MapTelefone and the phone columns are
        /// all that is read.
        /// </summary>
        public SingleResponse<ClienteTelefoneModel> SelecionarCelular(int codCliente)
        {
            try
            {
                var selParam = new EFFilterParam<CONTATOS>();
                selParam.Filter = r => r.CODIGO == codCliente && r.TIPO == TiposContatos.ClienteFornecedor;

                CONTATOS dbreg = Options.Unit.Contato.FindFirst(selParam);
                if (dbreg == null) throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codCliente));

                var model = MapperCliente.MapTelefone(dbreg);
                // The columns are checked in a fixed priority: FONEPRINCIPAL, then FONECELULAR,
                // then FONERECADOS. For example, a landline in FONEPRINCIPAL with a valid mobile
                // in FONECELULAR yields FONECELULAR.
                if (dbreg.FONEPRINCIPAL.ValidarCelular()) model.Telefone = dbreg.FONEPRINCIPAL;
                else if (dbreg.FONECELULAR.ValidarCelular()) model.Telefone = dbreg.FONECELULAR;
                else if (dbreg.FONERECADOS.ValidarCelular()) model.Telefone = dbreg.FONERECADOS;
                else model.Telefone = null;

                return new SingleResponse<ClienteTelefoneModel>(model);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteException(ex);
                return ex.Response.ToSingleResponse<ClienteTelefoneModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<ClienteTelefoneModel>(ex);
            }
        }

        /// <summary>
        /// Creates or updates a client from the DTO and returns its code. The DTO is validated
        /// before any database access, so an invalid DTO never loads or creates a row. A nonzero
        /// Codigo means the existing row is loaded and edited.
        /// </summary>
        public SingleResponse<int?> Salvar(ClienteDto dto)
        {
            try
            {
                dto.GetValidationResponse().ThrowWhenFalse();
                CONTATOS dbreg;
                if (dto.Codigo != 0)
                {
                    dbreg = Options.Unit.Contato.Find(dto.Codigo, true);
                }
                else
                {
                    // New rows get TIPO fixed to the client type, and DATAINSERT is set from
                    // Options.Unit.Db.ObterDataHoraServidor.
                    dbreg = new CONTATOS
                    {
                        TIPO = TiposContatos.ClienteFornecedor,
                        DATAINSERT = Options.Unit.Db.ObterDataHoraServidor()
                    };
                }

                MapperCliente.Map(dto, dbreg);
                // The entity is validated again after mapping, so its rules check the merged
                // state, including fields the DTO left unchanged on an existing row.
                dbreg.GetValidationResponse().ThrowWhenFalse();

                int? codCliente;
                // Add or Modify is chosen from dbreg.CODIGO after mapping, not from dto.Codigo. On
                // insert, the code returned by Add becomes the response value.
                if (dbreg.CODIGO == 0) codCliente = Options.Unit.Contato.Add(dbreg);
                else
                {
                    Options.Unit.Contato.Modify(dbreg);
                    codCliente = dbreg.CODIGO;
                }

                return new SingleResponse<int?>(codCliente);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<int?>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // Failures that are not ResponseException get the PadraoRes.ErroAoSalvar message
                // in the response.
                return new SingleResponse<int?>(ex, PadraoRes.ErroAoSalvar);
            }
        }

        /// <summary>
        /// Renames a client. The flow matches AtualizarContato: load by code, change, default
        /// ARQUIVARFIADO, validate, then Modify. A missing code gives the NaoLocalizado failure.
        /// </summary>
        public IExecutionResponse AtualizarNome(int codCliente, string nome)
        {
            try
            {
                var dbreg = Options.Unit.Contato.Find(codCliente, true);
                if (dbreg == null) throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codCliente));
                dbreg.NOME = nome;
                // When ARQUIVARFIADO is null or empty, it is filled with OpcoesSN.Nao before
                // validation runs, so the validation and the saved row see a value there.
                if (String.IsNullOrEmpty(dbreg.ARQUIVARFIADO))
                {
                    dbreg.ARQUIVARFIADO = OpcoesSN.Nao;
                }

                var response = dbreg.GetValidationResponse();
                response.ThrowWhenFalse();
                Options.Unit.Contato.Modify(dbreg);
                response =  new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex, PadraoRes.ErroAoSalvar);
            }

            return new ExecutionResponse();
        }

        /// <summary>
        /// Sets only WHATSAPPID, using the shared load, validate and save path.
        /// </summary>
        public IExecutionResponse AtualizarWhatsAppId(int codCliente, string whatsAppId)
        {
            return AtualizarContato(codCliente, dbreg => dbreg.WHATSAPPID = whatsAppId);
        }

        /// <summary>
        /// Overwrites only FONEPRINCIPAL, leaving FONECELULAR and FONERECADOS unchanged.
        /// </summary>
        public IExecutionResponse AtualizarTelefone(int codCliente, string telefone)
        {
            return AtualizarContato(codCliente, dbreg => dbreg.FONEPRINCIPAL = telefone);
        }

        /// <summary>
        /// Shared update path: alterar edits the loaded row, and the row is then validated and
        /// saved. alterar runs before the ARQUIVARFIADO default, so a delegate that sets that field
        /// keeps its own value.
        /// </summary>
        private IExecutionResponse AtualizarContato(int codCliente, Action<CONTATOS> alterar)
        {
            try
            {
                var dbreg = Options.Unit.Contato.Find(codCliente, true);
                if (dbreg == null) throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codCliente));
                alterar(dbreg);
                if (String.IsNullOrEmpty(dbreg.ARQUIVARFIADO))
                {
                    dbreg.ARQUIVARFIADO = OpcoesSN.Nao;
                }

                var response = dbreg.GetValidationResponse();
                response.ThrowWhenFalse();
                Options.Unit.Contato.Modify(dbreg);
                response =  new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex, PadraoRes.ErroAoSalvar);
            }

            return new ExecutionResponse();
        }

        /// <summary>
        /// Lists the main addresses of clients without DATADELETE that need geocoding. Such an
        /// address has a non-empty LOGRADOURO, and its LAT or LON is missing, or either coordinate
        /// lies outside the DefinicoesEndereco bounds, or its contact code is in codigosInclusos.
        /// For example, an address with valid coordinates is still listed when its CODIGOCONTATO
        /// appears in codigosInclusos.
        /// </summary>
        public ListResponse<ClienteGeolocalizacaoModel> ListarSemGeolocalizacao(
            IEnumerable<int> codigosInclusos)
        {
            try
            {
                var selParam = new EFSelectParam<ENDERECO>();
                selParam.Order = r => r.OrderBy(s => s.CODIGOCONTATO);
                // The bounds test covers each coordinate on both sides, so LAT below LatMinima or
                // LON above LonMaxima is enough to include the address. An empty codigosInclusos
                // leaves only the missing and out-of-range cases.
                selParam.Filter = r => r.PRINCIPAL == true && r.DATADELETE == null && r.LOGRADOURO != null && r.LOGRADOURO != ""
                                       && (r.LAT == null || r.LON == null
                                           || (r.LAT < DefinicoesEndereco.LatMinima || r.LAT > DefinicoesEndereco.LatMaxima
                                              || r.LON < DefinicoesEndereco.LonMinima || r.LON > DefinicoesEndereco.LonMaxima)
                                           || codigosInclusos.Contains(r.CODIGOCONTATO))
                                       && r.CONTATOS.DATADELETE == null
                                       && r.CONTATOS.TIPO == TiposContatos.ClienteFornecedor;
                IEnumerable<ENDERECO> registros = Options.Unit.Endereco.Select(selParam);
                var models = new List<ClienteGeolocalizacaoModel>();
                foreach (var dbreg in registros)
                {
                    // Each address is mapped with MapperEndereco, so the list holds one model per
                    // address, ordered by CODIGOCONTATO.
                    var model = MapperEndereco.Map(dbreg);
                    models.Add(model);
                }

                return new ListResponse<ClienteGeolocalizacaoModel>(models);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ClienteGeolocalizacaoModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ClienteGeolocalizacaoModel>(ex);
            }
        }

        /// <summary>
        /// Writes new coordinates to one address, found by its own code, not the client code. A
        /// missing address raises DBKeyNotFoundException. LAT and LON are both overwritten with the
        /// values in param, then the entity is validated before Modify.
        /// </summary>
        public IExecutionResponse AtualizarGeolocalizacao(int codEndereco, AtualizacaoGeolocalizacaoParam param)
        {
            try
            {
                var dbreg = Options.Unit.Endereco.Find(codEndereco, true);
                if (dbreg == null) throw new DBKeyNotFoundException(codEndereco);

                dbreg.LAT = param.Latitude;
                dbreg.LON = param.Longitude;

                dbreg.GetValidationResponse().ThrowWhenFalse();
                Options.Unit.Endereco.Modify(dbreg);

                return new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<int?>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int?>(ex, PadraoRes.ErroAoSalvar);
            }
        }
    }
}
