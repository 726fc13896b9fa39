/*
 * Parses the XML return message given at construction, copies four tag values out of it and wraps
 * them in a SingleResponse. Any failure becomes an unsuccessful response carrying a message, so no
 * exception leaves the method. The message is set only in the constructor, so derived classes set
 * it there and then call TratarRetornoComponente.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common.Extensions;
using System;
using System.Xml.Linq;

namespace CYSAREX.Componente.Fiscal
{
    public abstract class ComponenteTratamentoRetorno
    {
        protected ILogger logger;

        public string MensagemOriginal { get; private set; }

        public ComponenteTratamentoRetorno(ILogger logger, string mensagemOriginal) 
        { 
            this.logger = logger;
            MensagemOriginal = mensagemOriginal;
        }

        protected SingleResponse<string[]> TratarRetornoComponente()
        {
            SingleResponse<string[]> _response = null;

            // Slots are fixed by position: 0 nProt, 1 chNFe, 2 cStat, 3 xMotivo; a tag that is not
            // found leaves its slot empty.
            string[] retorno = { "", "", "", "" };

            try
            {
                if (string.IsNullOrEmpty(MensagemOriginal))
                    throw new ResponseException("Mensagem original inválida!");

                XDocument _xDocRet = XDocument.Parse(MensagemOriginal);

                // Descendants walks the whole tree and matches by local name, so namespaces are
                // ignored, and when a tag occurs more than once the last one in document order
                // wins.
                foreach (var tag in _xDocRet.Descendants())
                {
                    if (tag.Name.LocalName == "nProt") 
                        retorno[0] = tag.Value;

                    if (tag.Name.LocalName == "chNFe") 
                        retorno[1] = tag.Value;

                    if (tag.Name.LocalName == "cStat") 
                        retorno[2] = tag.Value;

                    if (tag.Name.LocalName == "xMotivo") 
                        retorno[3] = tag.Value;
                }

                // A missing or empty cStat makes ToInt16 throw FormatException, and a value above
                // 32767 throws OverflowException; both reach the general catch below. For example,
                // cStat 100 passes, while 0 or -5 is rejected here.
                if (Convert.ToInt16(retorno[2]) <= 0) 
                    throw new ResponseException("Tipo de retorno inválido: '" + MensagemOriginal + "'");

                // ToUpper makes the comparison case-insensitive, so an xMotivo of "Exception" or
                // "exception" is also treated as a failure.
                if (retorno[3].ToUpper() == "EXCEPTION") 
                    throw new ResponseException("Retorno com exceção: '" + MensagemOriginal + "'");

                _response = new SingleResponse<string[]> { Model = retorno };
            }
            catch (ResponseException ex)
            {
                logger?.WriteError(ex.Message, memberName: "TratarRetornoComponente");

                _response = new SingleResponse<string[]>(false, ex.Message);
            }
            catch (NullReferenceException ex)
            {
                logger?.WriteError(ex, "NullReference", memberName: "TratarRetornoComponente");

                _response = new SingleResponse<string[]>(false, "Erro de referênca nula: " + ex.GetInnerMostExceptionMessage());
            }
            catch (Exception ex)
            {
                logger?.WriteError(ex, "General", memberName: "TratarRetornoComponente");

                _response = new SingleResponse<string[]>(false, "Erro no tratamento do retorno do componente CYSAREX: " + MensagemOriginal + " " + ex.GetInnerMostExceptionMessage());
            }

            // Every catch assigns _response, so it is not null here, and the raw message is logged
            // once for any failed result.
            if (!_response.Success && MensagemOriginal != null)
                logger?.WriteInfo("Mensagem original: " + MensagemOriginal, memberName: "TratarRetornoComponente");

            return _response;
        }
    }
}
