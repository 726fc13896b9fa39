/*
 * Loads one NFINFO invoice header by code and copies it into an NFeInfo model through the
 * name-based MapObject, together with its recipient, intermediary, references, payments and items
 * with their tax groups. Fields that the copy by name cannot match are assigned by hand
 * afterwards. A missing header or any error during the copy comes back as a failed response rather
 * than an exception.
 */
using System;
using System.Linq;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels;
using Consumer.Services.Fiscal.Info.Modelos;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Context;

namespace Consumer.Services.Fiscal.Info
{
    /// <summary>
    /// Legacy service of the stored invoice headers (NFINFO), built over the caller's context.
    /// </summary>
    public class InfoService : ServiceContext
    {
        public InfoService() { }

        public InfoService(ILogger logger, ConsumerContext context) : base(logger, context) { }

        /// <summary>
        /// Reads one NFINFO with its recipient, intermediary, references, items (with their tax
        /// groups) and payments into the model. Fields are copied by name, ignoring case.
        /// </summary>
        public SingleResponse<NFeInfo> SelecionarDto(long codNFInfo)
        {
            try
            {
                var nfinfo = Db.NFINFO.Where(r => r.CODIGO == codNFInfo).FirstOrDefault();
                // Throwing here sends the not-found case to the catch below, so it returns as a
                // failed response carrying the not-found message.
                if (nfinfo == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codNFInfo));

                var dto = nfinfo.MapObject<NFeInfo>();
                // Set by hand because the model names (vDevTtrib) differ from the columns
                // (VDEVTRIB), so the name-based copy would leave them unset.
                dto.W44_vDevTtrib = nfinfo.W44_VDEVTRIB;
                dto.W54_VDevTtrib = nfinfo.W54_VDEVTRIB;
                // The optional one-to-one parts stay null on the model when the header has none.
                dto.Destinatario = nfinfo.NFINFODEST?.MapObject<NFeInfoDestinatario>();
                dto.Intermediador = nfinfo.NFINFOINTERMED?.MapObject<NFeInfoIntermediador>();
                dto.Referencias = nfinfo.NFREFERENCIA.Select(r => r.MapObject<NFeReferencia>()).ToList();
                dto.Pagamentos = nfinfo.NFPAGAMENTO.Select(r => r.MapObject<NFePagamento>()).ToList();
                // Items are ordered by H02_NITEM, so the list follows the note's item numbers
                // whatever order the rows load in.
                dto.Itens = nfinfo.NFITEM.OrderBy(r => r.H02_NITEM).Select(r =>
                {
                    var item = r.MapObject<NFeItem>();
                    item.Icms = r.NFITEMICMS?.MapObject<NFeItemIcms>();
                    item.Pis = r.NFITEMPIS?.MapObject<NFeItemPis>();
                    item.Cofins = r.NFITEMCOFINS?.MapObject<NFeItemCofins>();
                    item.ImpostoSeletivo = r.NFITEMIS?.MapObject<NFeItemIs>();
                    item.IbsCbs = r.NFITEMIBSCBS?.MapObject<NFeItemIbsCbs>();
                    // UB23_VDIF is nullable and copied separately, with null turned into 0.
                    if (item.IbsCbs != null)
                        item.IbsCbs.UB23vDif = r.NFITEMIBSCBS.UB23_VDIF ?? 0;
                    return item;
                }).ToList();

                return new SingleResponse<NFeInfo>(dto);
            }
            catch (Exception ex)
            {
                // Errors are returned in the response without being written to the Logger.
                return new SingleResponse<NFeInfo>(ex);
            }
        }
    }
}
