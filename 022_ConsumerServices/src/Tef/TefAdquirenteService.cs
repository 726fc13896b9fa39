/*
 * Lists, reads, saves and looks up TEF acquirer records through Options.Unit.TefAdquirente,
 * mapping TEFADQUIRENTE entities to DTOs. No public method lets an exception escape; each returns
 * it inside a ListResponse or SingleResponse. Salvar wraps its writes in a transaction opened on
 * Options.Unit and commits or rolls back with the key it got. RetornarAdquirentePorCnpjOuSigla
 * builds on Pesquisar, trying the CNPJ first and falling back to the sigla.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Financas.TefAdquirente;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Tef;

public class TefAdquirenteService : ServiceUnit, ITefAdquirenteService
{
    public ListResponse<TefAdquirenteItemDto> Pesquisar(string filtroSigla, string filtroCnpj)
    {
        try
        {
            TefAdquirenteItemDto dto;
            var itens = new List<TefAdquirenteItemDto>();
            var param = new EFSelectParam<TEFADQUIRENTE>();

            // Null skips this filter. Matching is a case-insensitive substring test, done by
            // lowering both sides.
            if (filtroSigla != null)
                param.Filter = r => r.SIGLA.ToLower().Contains(filtroSigla.ToLower());

            // When both filters are given, this assignment replaces the sigla filter, so only the
            // CNPJ filter applies.
            if (filtroCnpj != null)
                param.Filter = r => r.CNPJ.ToLower().Contains(filtroCnpj.ToLower());

            // Results come sorted by SIGLA ascending, which decides which row callers taking the
            // first item receive.
            param.Order = r => r.OrderBy(p => p.SIGLA);

            foreach (var r in Options.Unit.TefAdquirente.Select(param))
            {
                dto = new TefAdquirenteItemDto { Codigo = r.CODIGO, Sigla = r.SIGLA, Cnpj = r.CNPJ };
                itens.Add(dto);
            }

            return new ListResponse<TefAdquirenteItemDto>(itens);
        }
        catch (Exception ex)
        {
            return new ListResponse<TefAdquirenteItemDto>(ex);
        }
    }

    public SingleResponse<TefAdquirenteDto> Selecionar(int codigo)
    {
        try
        {
            var entity = Options.Unit.TefAdquirente.Find(codigo);
            // A missing code becomes a RuleValidationException, so the caller gets a failed
            // response carrying the not-found message.
            if (entity == null)
                throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codigo));

            var result = new TefAdquirenteDto
            {
                Codigo                = entity.CODIGO,
                Sigla                 = entity.SIGLA,
                CodCredenciadoraCartao = entity.CODCREDENCIADORACARTAO,
                Cnpj                  = entity.CNPJ
            };

            return new SingleResponse<TefAdquirenteDto>(result);
        }
        catch (Exception ex)
        {
            return new SingleResponse<TefAdquirenteDto>(ex);
        }
    }

    public SingleResponse<int?> Salvar(TefAdquirenteDto modelo)
    {
        int? id = null;
        string transactionKey = null;

        try
        {
            // The key returned here must be handed to CommitTransaction or RollbackTransaction.
            transactionKey = Options.Unit.StartTransaction();

            TEFADQUIRENTE entity;

            // Codigo 0 means a new record, and any other value loads the existing one to update
            // it.
            if (modelo.Codigo != 0)
                entity = Options.Unit.TefAdquirente.Find(modelo.Codigo);
            else
                entity = new TEFADQUIRENTE();

            entity.SIGLA                 = modelo.Sigla;
            entity.CODCREDENCIADORACARTAO = modelo.CodCredenciadoraCartao;
            entity.CNPJ                  = modelo.Cnpj;

            // Branches on the entity's own CODIGO. At zero the entity is added and Add's return
            // value becomes the id. Otherwise the existing key is kept and the entity is modified.
            if (entity.CODIGO == 0)
            {
                id = Options.Unit.TefAdquirente.Add(entity);
            }
            else
            {
                id = entity.CODIGO;
                Options.Unit.TefAdquirente.Modify(entity);
            }

            // Re-reads the saved record by id before committing. If it cannot be found, the throw
            // sends control to the rollback.
            entity = Options.Unit.TefAdquirente.Find(id.Value);
            if (entity == null)
                throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, id));

            Options.Unit.CommitTransaction(transactionKey);

            return new SingleResponse<int?>(id);
        }
        catch (Exception ex)
        {
            // transactionKey is still null here if StartTransaction itself threw.
            Options.Unit.RollbackTransaction(transactionKey);
            return new SingleResponse<int?>(ex);
        }
    }

    /// <summary>
    /// Returns a successful response whose model is null when neither search yields a row.
    /// </summary>
    public SingleResponse<TefAdquirenteItemDto> RetornarAdquirentePorCnpjOuSigla(string cnpj, string sigla)
    {
        SingleResponse<TefAdquirenteItemDto> result = null;
        ListResponse<TefAdquirenteItemDto> consulta = null;
        TefAdquirenteItemDto dto = null;

        try
        {
            if (!string.IsNullOrWhiteSpace(cnpj))
            {
                consulta = Pesquisar(null, cnpj);
            }

            // Falls back to the sigla when the CNPJ was blank, or when the CNPJ search failed or
            // found nothing. Example: a blank cnpj and sigla "ABC" run only Pesquisar("ABC",
            // null).
            if (consulta == null || !consulta.Success || consulta.Model.Count() == 0)
            {
                if (!string.IsNullOrWhiteSpace(sigla))
                {
                    consulta = Pesquisar(sigla, null);
                }
            }

            // If the sigla is blank too, a failed or empty CNPJ result is kept as is, and dto
            // stays null.
            if (consulta != null && consulta.Success && consulta.Model.Count() > 0)
            {
                // Takes the first match, which is the lowest SIGLA given Pesquisar's ordering.
                dto = consulta.Model.FirstOrDefault();
            }

            result = new SingleResponse<TefAdquirenteItemDto>(dto);
        }
        catch (Exception ex) 
        {
            // Unlike the other methods, this one also logs the error, when a Logger is set.
            Logger?.WriteError(ex);
            result = new SingleResponse<TefAdquirenteItemDto>(ex);
        }

        return result;
    }
}
