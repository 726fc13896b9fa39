/*
 * Records an app by name with its visibility, or reads back its stored flag, and returns the
 * result in a SingleResponse. Atualizar validates the input and looks up an APPS row by name
 * without regard to case. It then updates, reads or creates that row and saves it through
 * Options.Unit.App. Any exception is logged and returned as an error response.
 */
using System;
using System.Linq;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Geral.AppModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Geral;

public class AppService : ServiceUnit, IAppService
{
    public SingleResponse<bool?> Atualizar(AppInfo info)
    {
        SingleResponse<bool?> resp;
        bool? bloqueado = null;
        APPS db;
        bool novo = false;
        try
        {
            info.GetValidationResponse().ThrowWhenFalse();

            EFSelectParam<APPS> filtro = new EFSelectParam<APPS>
            {
                Filter = r => r.NOMEAPPMENU.Equals(info.Nome, StringComparison.InvariantCultureIgnoreCase)
            };

            var registros = Options.Unit.App.Select(filtro);
            // When rows match, only the first is used. With Bloqueado set, the visibility is
            // overwritten; otherwise the stored VISIVEL value, converted by
            // Helper.ToBooleanOrNull, becomes the response value and the row's fields stay as they
            // were.
            if (registros.Count() > 0)
            {
                db = registros.FirstOrDefault();
                if (info.Bloqueado)
                {
                    db.VISIVEL = info.Visivel ? OpcoesSN.Sim : OpcoesSN.Nao;
                    db.DATAUPDATE = DateTime.Now;
                }
                else
                {
                    bloqueado = Helper.ToBooleanOrNull(db.VISIVEL);
                }
            }
            else
            {
                // A new row leaves bloqueado null, so a created app always gets a null response
                // value.
                db = new APPS
                {
                    NOMEAPPMENU = info.Nome,
                    VISIVEL = info.Visivel ? OpcoesSN.Sim : OpcoesSN.Nao,
                    OBSERVACAO = "",
                    DATAINSERT = DateTime.Now
                };
                novo = true;
            }

            db.GetValidationResponse().ThrowWhenFalse();

            if (novo)
            {
                Options.Unit.App.Add(db);
            }
            else
            {
                // Modify runs for every existing row, including the branch that changed no field.
                Options.Unit.App.Modify(db);
            }

            resp = new SingleResponse<bool?>(bloqueado);
        }
        catch (ResponseException rex)
        {
            Logger?.WriteException(rex);
            resp = rex.Response.ToSingleResponse<bool?>();
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            resp = new SingleResponse<bool?>(ex);
        }

        return resp;
    }
}
