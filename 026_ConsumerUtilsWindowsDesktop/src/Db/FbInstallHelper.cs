/*
 * Keeps a JSON record at PathHelper.ArquivoInstalacaoFirebird of which Firebird instance is
 * installed and when. Gravar serializes a new FbInstallInfo stamped with the local time. Ler
 * deserializes that record and rejects it unless Instancia is set. Excluir removes the file. Each
 * public method catches exceptions and returns them in a response object instead of throwing.
 */
using System;
using System.IO;
using Consumer.Common;
using Consumer.CommonObjects.Responses;
using Consumer.Db.Firebird;
using Newtonsoft.Json;

namespace Consumer.Utils.WindowsDesktop.Db
{
    public class FbInstallHelper
    {
        /// <summary>
        /// Best-effort cleanup used only after a failed Gravar. Any error while deleting is
        /// swallowed, so the original exception still reaches the response.
        /// </summary>
        private static void ExcluirArquivoTemporario(string caminhoTemporario)
        {
            try
            {
                if (!string.IsNullOrEmpty(caminhoTemporario) && File.Exists(caminhoTemporario))
                {
                    File.Delete(caminhoTemporario);
                }
            }
            catch
            {
            }
        }

        public static SingleResponse<FbInstallInfo> Ler()
        {
            try
            {
                string caminhoCompleto = PathHelper.ArquivoInstalacaoFirebird;
                if (!File.Exists(caminhoCompleto))
                    return new SingleResponse<FbInstallInfo>(false, $"Arquivo inexistente: {caminhoCompleto}.");
                FbInstallInfo fbInstallInfo = JsonConvert.DeserializeObject<FbInstallInfo>(File.ReadAllText(caminhoCompleto));
                if (fbInstallInfo == null)
                    return new SingleResponse<FbInstallInfo>(false, $"Não foi possível interpretar o arquivo {Path.GetFileName(caminhoCompleto)}.");
                // A record whose Instancia is absent or null deserializes without error but is
                // rejected here, so a successful response always carries an instance.
                if (!fbInstallInfo.Instancia.HasValue)
                    return new SingleResponse<FbInstallInfo>(false, $"O arquivo {Path.GetFileName(caminhoCompleto)} não informa a instância instalada.");
                return new SingleResponse<FbInstallInfo>(fbInstallInfo);
            }
            catch (Exception ex)
            {
                return new SingleResponse<FbInstallInfo>(ex);
            }
        }

        public static IExecutionResponse Gravar(InstanciasFirebird instancia)
        {
            string caminhoTemporario = null;
            try
            {
                string caminhoCompleto = PathHelper.ArquivoInstalacaoFirebird;
                string diretorio = Path.GetDirectoryName(caminhoCompleto);
                if (!Directory.Exists(diretorio))
                    Directory.CreateDirectory(diretorio);

                string json = JsonConvert.SerializeObject(new FbInstallInfo(instancia, DateTime.Now), Formatting.Indented);
                // The JSON goes to a sibling .tmp file first, so a failed write does not touch the
                // existing record.
                caminhoTemporario = caminhoCompleto + ".tmp";
                File.WriteAllText(caminhoTemporario, json);
                // File.Replace needs the destination to exist, so a first write falls back to
                // File.Move. The null argument means no backup copy is kept.
                if (File.Exists(caminhoCompleto))
                    File.Replace(caminhoTemporario, caminhoCompleto, null);
                else
                    File.Move(caminhoTemporario, caminhoCompleto);
                return new ExecutionResponse(true, $"Arquivo {Path.GetFileName(caminhoCompleto)} atualizado com sucesso.");
            }
            catch (Exception ex)
            {
                // caminhoTemporario is still null if the failure happened before it was assigned,
                // and the helper skips that case.
                ExcluirArquivoTemporario(caminhoTemporario);
                return new ExecutionResponse(ex);
            }
        }

        public static IExecutionResponse Excluir()
        {
            try
            {
                string caminhoCompleto = PathHelper.ArquivoInstalacaoFirebird;
                // A missing file is not an error, so deleting twice still reports success.
                if (File.Exists(caminhoCompleto))
                    File.Delete(caminhoCompleto);
                return new ExecutionResponse(true, $"Arquivo {Path.GetFileName(caminhoCompleto)} excluído com sucesso.");
            }
            catch (Exception ex)
            {
                return new ExecutionResponse(ex);
            }
        }
    }
}
