/*
 * Provides contact and user lookups, counts, listings, saves and soft deletes, reading through the
 * repositories on Options.Unit and the command objects on Options.CmdUnit. Most methods wrap a
 * single data call in try/catch and always hand back a SingleResponse, ListResponse or
 * ExecutionResponse instead of letting an exception escape. A ResponseException already carries a
 * response, which is logged and converted to the needed response type, while other exceptions are
 * wrapped whole. Entities become view models through MapperContato, MapperUsuario or the
 * MapToDetalhe extension. The only state shared between methods is Options and Logger, and no call
 * order is needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions;
using Consumer.Common.Db;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions;
using Consumer.ServiceAbstractions.Commom;
using Consumer.ServiceAbstractions.Services.Credenciais;
using Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ClienteModels;
using Consumer.CommonObjects.Responses;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using Consumer.Services.V20.Credenciais.Mappers;

namespace Consumer.Services.V20.Credenciais
{
    /// <summary>
    /// Options and Logger are not declared in this class, so they come from the ServiceUnit base;
    /// every method reads its data through them.
    /// </summary>
    public class ContatoService : ServiceUnit, IContatoService
    {
        /// <summary>
        /// Loads one contact by key with Find and maps it to ContatoInfo. Because Excluir catches
        /// ResponseException before RuleValidationException, the language rules out
        /// RuleValidationException deriving from ResponseException, so the not-found error thrown
        /// here lands in the general catch and is wrapped as a failed response.
        /// </summary>
        public SingleResponse<ContatoInfo> SelecionarInfo(int codContato)
        {
            try
            {
                var entity = Options.Unit.Contato.Find(codContato);

                if (entity == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codContato));

                return new SingleResponse<ContatoInfo>(MapperContato.Map(entity));
            }
            catch (ResponseException e)
            {
                // The null-conditional call skips logging when no Logger is set, and the response
                // is still returned.
                Logger?.WriteResponse(e.Response);
                return e.Response.ToSingleResponse<ContatoInfo>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<ContatoInfo>(e);
            }
        }
        /// <summary>
        /// Uses SelecionarColaborador with the same arguments as VerificarEntregadorAtivo, so both
        /// methods accept exactly the same contacts; a null result here becomes a failed response
        /// rather than false.
        /// </summary>
        public SingleResponse<ContatoInfo> SelecionarEntregador(int codContato) 
        {
            try
            {
                var entity = Options.Unit.Contato.SelecionarColaborador(codContato, true, 3);

                if (entity == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codContato));

                return new SingleResponse<ContatoInfo>(MapperContato.Map(entity));
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToSingleResponse<ContatoInfo>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<ContatoInfo>(e);
            }
        }

        public ListResponse<KeyValuePair<int, string>> ListarColaboradoresChaveValor(FuncoesColaborador? funcao)
        {
            try
            {
                // Turns the optional enum into an optional int; a null funcao stays null instead
                // of becoming 0.
                var listaFuncoes = funcao.HasValue ? (int?)funcao.Value : null;
                // The first argument is true whenever funcao is not Entregador, including when
                // funcao is null, because a lifted comparison of null with a value gives
                // not-equal. For example, null sends (true, null), and Entregador sends (false,
                // the Entregador value as int).
                var listaEntregadores = Options.Unit.Contato.ListarColaboradores(funcao != FuncoesColaborador.Entregador, listaFuncoes);

                var lista = new List<KeyValuePair<int, string>>();
                // elto is declared outside the lambda and overwritten on every row; each pair is
                // added to the list before the next overwrite, so reusing it does no harm. The
                // list keeps the order the repository returns.
                KeyValuePair<int, string> elto;
                listaEntregadores.ForEach(r =>
                {
                    elto = new KeyValuePair<int, string>(r.CODIGO, r.NOME);
                    lista.Add(elto);
                });

                return new ListResponse<KeyValuePair<int, string>>(lista);
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToListResponse<KeyValuePair<int, string>>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ListResponse<KeyValuePair<int, string>>(e);
            }
        }

        /// <summary>
        /// Counts users whose ATIVO equals OpcoesSN.Sim. This catch does not log, so a failure
        /// shows up only inside the returned response.
        /// </summary>
        public SingleResponse<int?> ContarUsuariosAtivos() 
        {

            try
            {
                var filtro = new EFFilterParam<USUARIOS>();
                filtro.Filter = p => p.ATIVO == OpcoesSN.Sim;
                return new SingleResponse<int?>(Options.Unit.Usuario.Count(filtro));
            }
            catch (Exception e)
            {
                return new SingleResponse<int?>(e);
            }
        }
        /// <summary>
        /// Filters by CODIGO alone, so an inactive user is still found here, unlike the login
        /// overload and SelecionarUsuarioInfo, which also require ATIVO to be Sim.
        /// </summary>
        public SingleResponse<UsuarioViewModel> SelecionarUsuario(int codUsuario)
        {
            try
            {
                var filtro = new EFFilterParam<USUARIOS>();
                filtro.Filter = p => p.CODIGO == codUsuario;

                var usuario = Options.Unit.Usuario.FindFirst(filtro);

                // The missing code is passed as a string. The error is handled by whichever of the
                // two catches below matches its type.
                if (usuario == null)
                    throw new DBKeyNotFoundException(codUsuario.ToString());

                return new SingleResponse<UsuarioViewModel>(MapperUsuario.Map(usuario));
            }
            catch (RuleValidationException e)
            {
                return new SingleResponse<UsuarioViewModel>(false, e.Message);
            }
            catch (Exception e)
            {
                return new SingleResponse<UsuarioViewModel>(e);
            }
        }
        /// <summary>
        /// Finds a user by login, and only an active one; an inactive or unknown login both give
        /// the not-found path.
        /// </summary>
        public SingleResponse<UsuarioViewModel> SelecionarUsuario(string login)
        {
            try
            {
                var filtro = new EFFilterParam<USUARIOS>();
                filtro.Filter = p => p.LOGIN == login && p.ATIVO == OpcoesSN.Sim;
                
                var usuario = Options.Unit.Usuario.FindFirst(filtro);
                
                if (usuario == null)
                    throw new System.Collections.Generic.KeyNotFoundException(login);

                return new SingleResponse<UsuarioViewModel>(MapperUsuario.Map(usuario));
            }
            catch (RuleValidationException e)
            {
                // Unlike the code-based overload, both catches here log before returning.
                Logger?.WriteException(e);
                return new SingleResponse<UsuarioViewModel>(false, e.Message);
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<UsuarioViewModel>(e);
            }
        }
        /// <summary>
        /// Matches on code and on ATIVO being Sim, then maps to the lighter UsuarioInfoViewModel
        /// shape.
        /// </summary>
        public SingleResponse<UsuarioInfoViewModel> SelecionarUsuarioInfo(int codUsuario)
        {
            try
            {
                var filtro = new EFFilterParam<USUARIOS>();
                filtro.Filter = p => p.CODIGO == codUsuario && p.ATIVO == OpcoesSN.Sim;

                var usuario = Options.Unit.Usuario.FindFirst(filtro);

                if (usuario == null)
                    throw new DBKeyNotFoundException(codUsuario.ToString());

                return new SingleResponse<UsuarioInfoViewModel>(MapperUsuario.MapToUsuarioInfoViewModel(usuario));
            }
            catch (RuleValidationException e)
            {
                return new SingleResponse<UsuarioInfoViewModel>(false, e.Message);
            }
            catch (Exception e)
            {
                return new SingleResponse<UsuarioInfoViewModel>(e);
            }
        }
        public SingleResponse<UsuarioInfoViewModel> SelecionarUsuarioInfo(string login)
        {
            try
            {
                var filtro = new EFFilterParam<USUARIOS>();
                filtro.Filter = p => p.LOGIN == login && p.ATIVO == OpcoesSN.Sim;

                // The first query decides the not-found case and throws DBKeyNotFoundException
                // carrying the login.
                if (Options.Unit.Usuario.FindFirst(filtro) == null)
                    throw new DBKeyNotFoundException(login);

                // The same filter is queried again, and that second result is the one mapped.
                var usuario = Options.Unit.Usuario.FindFirst(filtro);

                if (usuario == null)
                    throw new System.Collections.Generic.KeyNotFoundException();

                return new SingleResponse<UsuarioInfoViewModel>(MapperUsuario.MapToUsuarioInfoViewModel(usuario));
            }
            catch (RuleValidationException e)
            {
                return new SingleResponse<UsuarioInfoViewModel>(false, e.Message);
            }
            catch (Exception e)
            {
                return new SingleResponse<UsuarioInfoViewModel>(e);
            }
        }

        /// <summary>
        /// Lists only active users sorted by LOGIN, and asks the select to include each user's
        /// CONTATOS navigation. The result is mapped one by one with MapperUsuario.Map.
        /// </summary>
        public ListResponse<UsuarioViewModel> ListarUsuarios()
        {
            try
            {
                var filtro = new EFSelectParam<USUARIOS>();
                // Dropping this filter would also return users whose ATIVO is not Sim.
                filtro.Filter = p => p.ATIVO == OpcoesSN.Sim;//retorno somente de usuarios ativos

                filtro.Order = r => r.OrderBy(p => p.LOGIN);
                // Adds CONTATOS to the includes so the linked contact data comes back together
                // with each user.
                filtro.SelectOptions.Includes.Add(r => r.CONTATOS);

                var usuarios = Options.Unit.Usuario.Select(filtro);

                var lista = new List<UsuarioViewModel>();
                UsuarioViewModel model = null;
  
                foreach (var usuario in usuarios)
                {
                    model = MapperUsuario.Map(usuario);
                    lista.Add(model);
                }
                return new ListResponse<UsuarioViewModel>(lista);
            }
            catch (RuleValidationException e)
            {
                return new ListResponse<UsuarioViewModel>(false, e.Message);
            }
            catch (Exception e)
            {
                return new ListResponse<UsuarioViewModel>(e);
            }
        }
        /// <summary>
        /// Returns the first contact whose TIPO is TiposContatos.iFood, chosen by FindFirst with no
        /// ordering set. When none exists, the not-found message is formatted with a fixed label
        /// instead of a code.
        /// </summary>
        public SingleResponse<ContatoInfo> SelecionarPrimeiroPorTipo(string tipo)
        {
            try
            {
                var filtro = new EFSelectParam<CONTATOS>();
                filtro.Filter = x => x.TIPO == TiposContatos.iFood;

                var contato = Options.Unit.Contato.FindFirst(filtro);

                if (contato == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, "Entrega Fácil"));

                return new SingleResponse<ContatoInfo>(MapperContato.Map(contato));
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToSingleResponse<ContatoInfo>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<ContatoInfo>(e);
            }

        }

        /// <summary>
        /// Reports whether SelecionarColaborador finds the contact with the same arguments as
        /// SelecionarEntregador. A missing contact gives a successful response holding false, not
        /// an error.
        /// </summary>
        public SingleResponse<bool> VerificarEntregadorAtivo(int codContato)
        {
            try
            {
                var retorno = false;
                var contato = Options.Unit.Contato.SelecionarColaborador(codContato, true, 3);
                if (contato != null)
                    retorno = true;

                return new SingleResponse<bool>(retorno);
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToSingleResponse<bool>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<bool>(e);
            }
        }
        /// <summary>
        /// Passes dataRef unchanged to the repository; null is the default and is forwarded as
        /// null.
        /// </summary>
        public ListResponse<ClienteSearchView> ListarClientesDelivery(DateTime? dataRef = null)
        {
            try
            {
                return new ListResponse<ClienteSearchView>(Options.Unit.Contato.ListarClientesDelivery(dataRef));
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToListResponse<ClienteSearchView>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ListResponse<ClienteSearchView>(e);
            }
        }
        /// <summary>
        /// When exibirExcluidos is true, it counts every ClienteFornecedor contact, including those
        /// soft-deleted by Excluir. When it is false, it counts only those whose DATADELETE is
        /// still null.
        /// </summary>
        public SingleResponse<int> ContarClientes(bool exibirExcluidos)
        {
            try
            {
                var filtro = new EFFilterParam<CONTATOS>();

                if (exibirExcluidos)
                    filtro.Filter = c => c.TIPO == TiposContatos.ClienteFornecedor;
                else
                    filtro.Filter = c => c.TIPO == TiposContatos.ClienteFornecedor && c.DATADELETE == null;

                return new SingleResponse<int>(Options.Unit.Contato.Count(filtro));
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<int>(e);
            }
        }
        /// <summary>
        /// Builds a fixed list of six filter options with no data access, so it has no try/catch.
        /// The order shown, starting with BuscaPadrao, is the order callers receive.
        /// </summary>
        public ListResponse<FiltroClienteItem> ListarFiltrosCliente()
        {
            return new ListResponse<FiltroClienteItem>(new List<FiltroClienteItem>
            {
                new FiltroClienteItem
                {
                    Descricao = "Busca Padrão",
                    FiltroCliente = TipoFiltroCliente.BuscaPadrao
                },
                new FiltroClienteItem
                {
                    Descricao = "Nome",
                    FiltroCliente = TipoFiltroCliente.Nome
                },
                new FiltroClienteItem
                {
                    Descricao = "Endereço",
                    FiltroCliente = TipoFiltroCliente.Endereco
                },
                new FiltroClienteItem
                {
                    Descricao = "Telefone",
                    FiltroCliente = TipoFiltroCliente.Telefone
                },
                new FiltroClienteItem
                {
                    Descricao = "CPF/CNPJ",
                    FiltroCliente = TipoFiltroCliente.CpfCnpj
                },
                new FiltroClienteItem
                {
                    Descricao = "E-mail",
                    FiltroCliente = TipoFiltroCliente.Email
                }
            }); ;
        }

        /// <summary>
        /// Forwards the listing parameters to the ContatoCmd command object on CmdUnit instead of a
        /// repository, and wraps the result.
        /// </summary>
        public ListResponse<ClienteListagemItem> ListarClientes(ListagemClienteParam param)
        {
            try
            {
                return new ListResponse<ClienteListagemItem>(Options.CmdUnit.ContatoCmd.ListarClientes(param));
            }

            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToListResponse<ClienteListagemItem>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ListResponse<ClienteListagemItem>(e);
            }
        }

        /// <summary>
        /// Finds the contact by key and maps it with the MapToDetalhe extension. A missing key
        /// throws DBKeyNotFoundException with the int code.
        /// </summary>
        public SingleResponse<ContatoDetalheModel> SelecionarDetalhe(int codContato)
        {
            try
            {
                var entity = Options.Unit.Contato.Find(codContato);

                if (entity == null)
                    throw new DBKeyNotFoundException(codContato);

                return new SingleResponse<ContatoDetalheModel>(entity.MapToDetalhe());
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToSingleResponse<ContatoDetalheModel>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<ContatoDetalheModel>(e);
            }
        }

        /// <summary>
        /// Passes both arguments to ContatoCmd and calls ToList inside the try. If the command
        /// returns a deferred sequence, ToList makes it run here, so its errors are caught and
        /// turned into a response.
        /// </summary>
        public ListResponse<int> ListarClientesPorCnpjCpf(string cnpjCpf, int codigoDesconsiderar)
        {
            try
            {
                return new ListResponse<int>(Options.CmdUnit.ContatoCmd.ListarCodigosPorCnpjCpf(cnpjCpf, codigoDesconsiderar).ToList());
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToListResponse<int>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ListResponse<int>(e);
            }
        }

        /// <summary>
        /// Same flow as the CNPJ/CPF lookup, using ListarCodigosPorTelefonePrincipal, with ToList
        /// run inside the try.
        /// </summary>
        public ListResponse<int> ListarClientesPorTelefonePrincipal(string telefone, int codigoDesconsiderar)
        {
            try
            {
                return new ListResponse<int>(Options.CmdUnit.ContatoCmd.ListarCodigosPorTelefonePrincipal(telefone, codigoDesconsiderar).ToList());
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToListResponse<int>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ListResponse<int>(e);
            }
        }
    
        /// <summary>
        /// Same flow again with ListarCodigosPorEmail; an empty result gives an empty successful
        /// list.
        /// </summary>
        public ListResponse<int> ListarClientesPorEmail(string email, int codigoDesconsiderar)
        {
            try
            {
                return new ListResponse<int>(Options.CmdUnit.ContatoCmd.ListarCodigosPorEmail(email, codigoDesconsiderar).ToList());
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToListResponse<int>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ListResponse<int>(e);
            }
        }
        /// <summary>
        /// Performs a soft delete: the row stays, and only its name, DATADELETE and possibly
        /// ARQUIVARFIADO change. RuleValidationException gets its own catch, so rule failures
        /// return false with their plain message instead of a wrapped exception.
        /// </summary>
        public IExecutionResponse Excluir(int codContato)
        {
            try
            {
                var filtroUsuario = new EFFilterParam<USUARIOS>();
                filtroUsuario.Filter = u => u.CODIGOCONTATO == codContato;

                // Refuses the delete when any user's CODIGOCONTATO points to this contact. This
                // check runs before the contact is even loaded, so a linked but missing code
                // reports the link error.
                if (Options.Unit.Usuario.Count(filtroUsuario) > 0)
                    throw new RuleValidationException("Não é possível excluir este contato porque ele " +
                        "está vinculado a um usuário.");

                var entity = Options.Unit.Contato.Find(codContato);

                if (entity == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codContato));

                // Prefixes the name on every call, so a second delete stacks the marker. For
                // example, "Ana" becomes "*Excluído * Ana" and then "*Excluído * *Excluído * Ana".
                entity.NOME = "*Excluído * " + entity.NOME;
                // The timestamp comes from Options.Unit.Db.ObterDataHoraServidor rather than
                // DateTime.Now. ContarClientes tells deleted rows apart by this column being
                // non-null.
                entity.DATADELETE = Options.Unit.Db.ObterDataHoraServidor();

                // An empty or null ARQUIVARFIADO is set to OpcoesSN.Nao before saving; any value
                // already present is kept.
                if (string.IsNullOrEmpty(entity.ARQUIVARFIADO))
                    entity.ARQUIVARFIADO = OpcoesSN.Nao;

                // Modify saves the changed entity loaded above, so the name, date and flag changes
                // are persisted together.
                Options.Unit.Contato.Modify(entity);

                return new ExecutionResponse();
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response;
            }
            catch (RuleValidationException e)
            {
                Logger?.WriteException(e);
                return new ExecutionResponse(false, e.Message);
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ExecutionResponse(e);
            }
        }

        /// <summary>
        /// A Codigo of exactly 0 means insert, and any other value, negative ones included, takes
        /// the update path. An insert returns the int that Add gives back, and an update returns
        /// param.Codigo.
        /// </summary>
        public SingleResponse<int> Salvar(ContatoDto param)
        {
            try
            {

                if (param.Codigo == 0)
                {
                    // New contacts are built entirely by MapperContato.MapToEntity from the dto.
                    var contato = MapperContato.MapToEntity(param);
                    return new SingleResponse<int>(Options.Unit.Contato.Add(contato));
                }
                else
                {
                    // Updates start from the stored entity, so fields that ApplyTo does not copy
                    // keep their stored values.
                    var contato = Options.Unit.Contato.Find(param.Codigo);
                    if (contato == null)
                        throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, param.Codigo));

                    // ApplyTo writes the dto values onto the loaded entity, and Modify then
                    // persists that same instance.
                    MapperContato.ApplyTo(param, contato);
                    Options.Unit.Contato.Modify(contato);
                    return new SingleResponse<int>(param.Codigo);
                }
            }
            catch (ResponseException e)
            {
                Logger?.WriteResponse(e.Response);
                return e.Response.ToSingleResponse<int>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<int>(e);
            }
        }

    }
}
