/*
 * Checks user credentials and permissions against the USUARIOS data, and stores each user's
 * remember-password choice, reaching the data through the Options.Unit repositories. Each method
 * catches its own exceptions and turns them into a response object, so callers read success or
 * error from what is returned instead of handling throws. The two permission checks follow one
 * rule: an "Administrador" type passes at once, and otherwise a stored permission lookup decides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.Services.Credenciais;
using Consumer.Common.Db;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Consumer.Data.Enumeradores;
using Consumer.Services.V20.Credenciais.Mappers;
using Consumer.ServiceAbstractions.Services.Credenciais.AcessoModels;
using Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels;

namespace Consumer.Services.V20.Credenciais
{
    public class AcessoService : ServiceUnit, IAcessoService
    {

        /// <summary>
        /// Looks up an active user whose login and password both match exactly. A match yields
        /// Autenticado true with the user's codes, contact name and type. No match yields
        /// Autenticado false with a message rather than an error response.
        /// </summary>
        public SingleResponse<AutenticacaoInfo> Autenticar(string login, string senha)
        {

            try
            {
                AutenticacaoInfo autenticado = null;
                
                
                EFSelectParam<USUARIOS> seletor = new EFSelectParam<USUARIOS>();
                seletor.Filter = r =>
                    r.LOGIN == login
                    && r.SENHA == senha
                    && r.ATIVO == OpcoesSN.Sim;
                // Ordering by CODIGO makes FindFirst pick the lowest code when more than one
                // active row matches the same login and password.
                seletor.Order = r => r.OrderBy(p => p.CODIGO);
                var user = Options.Unit.Usuario.FindFirst(seletor);
                
                if (user != null)
                {
                    // NomeContatoLogado reads through the CONTATOS navigation, so a user without a
                    // loaded contact throws here and ends in the general catch as an error
                    // response.
                    autenticado = new AutenticacaoInfo {Autenticado = true, Acesso = new AcessoInfo
                    {
                        CodigoUsuario = user.CODIGO,
                        CodigoContatoLogado = user.CODIGOCONTATO,
                        NomeContatoLogado = user.CONTATOS.NOME,
                        Tipo = user.TIPO
                    } };
                }
                else
                {
                    autenticado = new AutenticacaoInfo {Autenticado = false, Mensagem = "Usuário ou senha inválidos"};
                }
                               
                return new SingleResponse<AutenticacaoInfo>(autenticado);
            }
            catch (RuleValidationException e)
            {
                // Rule violations become a failed response that carries only the message, while
                // any other exception is wrapped whole below.
                return new SingleResponse<AutenticacaoInfo>(false, e.Message);
            }
            catch (Exception ex)
            {
                return new SingleResponse<AutenticacaoInfo>(ex);
            }

        }

        /// <summary>
        /// Sets MEMORIZARSENHA for the user with the given code and saves it through Modify. An
        /// unknown code throws KeyNotFoundException, which the general catch logs and returns as an
        /// error response.
        /// </summary>
        public IExecutionResponse MemorizarSenha(int codUsuario, bool opcao)
        {
            try
            {
                var seletor = new EFFilterParam<USUARIOS>();
                seletor.Filter = r => r.CODIGO == codUsuario;
                var user = Options.Unit.Usuario.FindFirst(seletor);
                if (user == null)throw new KeyNotFoundException();
                
                user.MEMORIZARSENHA = opcao;
                Options.Unit.Usuario.Modify(user);
                
                return new ExecutionResponse();

            }
            catch (RuleValidationException e)
            {
                // Logger may be null here, and the null-conditional call then skips logging
                // instead of throwing inside the catch.
                Logger?.WriteException(e);
                return new SingleResponse<UsuarioViewModel>(false, e.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<UsuarioViewModel>(ex);
            }
        }
        
        /// <summary>
        /// Decides access for a user code. A missing user, or one whose Ativo is "N", becomes an
        /// error response. An "Administrador" type is granted without checking the permission.
        /// Otherwise the permission's integer value is looked up for that user.
        /// </summary>
        public SingleResponse<bool> VerificarPermissaoOuAdmin(int codUsuario, Permissoes permissao)
        {
            try
            {
                var adm = Options.Unit.Acesso.VerificarAdministrador(codUsuario);

                if (adm == null) throw new DBKeyNotFoundException(codUsuario.ToString());
                if (adm.Ativo == "N") throw new RuleValidationException($"Usuário {codUsuario} não está ativo.");
                if (adm.Tipo == "Administrador")
                    return new SingleResponse<bool>(true);

                if (Options.Unit.Acesso.VerificarPermissao(codUsuario, (int) permissao))
                {
                    return new SingleResponse<bool>(true);
                }
                
                // Neither rule granted access, so the response carries the denial message with a
                // false value instead of being an error.
                return new SingleResponse<bool>(true, "Usuário não possui permissão.", false);
            }
            catch (DBKeyNotFoundException e)
            {
                Logger.WriteException(e);
                return new SingleResponse<bool>(e); 
            }
            catch (RuleValidationException e)
            {
                Logger.WriteException(e);
                return new SingleResponse<bool>(e);
            }
            catch (Exception e)
            {
                return new SingleResponse<bool>(e);
            }  
        }

        /// <summary>
        /// Applies the same rule keyed by login, but the filter already requires ATIVO equal to
        /// Sim. An inactive user therefore falls into the not-found case rather than getting a
        /// separate inactive message.
        /// </summary>
        public SingleResponse<bool> VerificarPermissaoOuAdmin(string login, Permissoes permissao)
        {
            try
            {
                var seletor = new EFFilterParam<USUARIOS>();
                seletor.Filter = r =>
                    r.LOGIN == login
                    && r.ATIVO == OpcoesSN.Sim;
                var user = Options.Unit.Usuario.FindFirst(seletor);
                if (user == null) throw new DBKeyNotFoundException(login);
                if (user.TIPO == "Administrador")
                    return new SingleResponse<bool>(true);

                // The lookup uses the CODIGO found by login, and the enum is passed as its integer
                // value.
                if (Options.Unit.Acesso.VerificarPermissao(user.CODIGO, (int) permissao))
                {
                    return new SingleResponse<bool>(true);
                }
                
                return new SingleResponse<bool>(true, "Usuário não possui permissão.", false);
            }
            catch (DBKeyNotFoundException e)
            {
                Logger.WriteException(e);
                return new SingleResponse<bool>(e); 
            }
            catch (RuleValidationException e)
            {
                Logger.WriteException(e);
                return new SingleResponse<bool>(e);
            }
            catch (Exception e)
            {
                return new SingleResponse<bool>(e);
            }  
        }
    }
}
