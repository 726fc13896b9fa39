/*
 * Runs PowerShell script text in a fresh runspace and reports its output item by item, marking
 * which items came from errors. ExecuteScriptContent is the entry point. It calls ExecuteInternal,
 * then returns a failed response when any item is an error, or an exception response when the run
 * throws. When report is true, the optional logger records the start time, the end time and each
 * output item.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Management.Automation;

namespace Consumer.Utils.WindowsDesktop.PS
{
    public class PSExecution
    {
        private readonly ILogger logger;

        public PSExecution(ILogger logger)
        {
            this.logger = logger;
        }

        #region Métodos privados

        #region ExecuteInternal
        private PSExecutionResponse ExecuteInternal(string scriptContent, Dictionary<string, object> scriptParams, bool report)
        {
            PSExecutionResponse response = new PSExecutionResponse(DateTime.Now);

            if(report)
                logger?.WriteInfo($"Início:{response.StartedAt.ToString()}");

            string outputString;
            PSOutput outputItem;
            // Passing true makes the text run as a script, and each dictionary entry below is
            // bound as a named parameter of that script.
            Command command = new Command(scriptContent, true);
            CommandParameter param;
            Collection<PSObject> results;

            //Montagem dos parâmetros
            foreach (var item in scriptParams)
            {
                param = new CommandParameter(item.Key, item.Value);
                command.Parameters.Add(param);
            }

            //Execução
            using (Runspace runspace = RunspaceFactory.CreateRunspace())
            {
                runspace.Open();
                Pipeline pipeline = runspace.CreatePipeline();                
                pipeline.Commands.Add(command);
                // Merging all streams into output puts error records into results next to normal
                // objects; the ErrorRecord check below depends on this.
                pipeline.Commands[0].MergeMyResults(PipelineResultTypes.All, PipelineResultTypes.Output);
                results = pipeline.Invoke();

            }

            response.FinishedAt = DateTime.Now;

            if(report)
                logger?.WriteInfo($"Término:{response.FinishedAt.ToString()}");

            response.Output = new List<PSOutput>();            

            foreach (PSObject item in results)
            {
                if (item == null)
                    continue;

                outputString = item.ToString();

                if(report)
                    logger?.WriteInfo($"Type: {item.ImmediateBaseObject} - Content: {outputString}");

                outputItem = new PSOutput { Content = outputString };
                
                // Only ErrorRecord items are flagged; other merged records are kept as plain
                // content.
                switch (item.ImmediateBaseObject)
                {                    
                    case ErrorRecord:
                        outputItem.IsError = true;
                        break;
                    default:
                        break;
                }

                response.Output.Add(outputItem);                
                                
            }           
                

            return response;
        }
        #endregion

        #endregion

        #region Métodos públicos

        #region ExecuteScriptContent
        public SingleResponse<PSExecutionResponse> ExecuteScriptContent(string scriptContent, Dictionary<string, object> scriptParams, bool report)
        {
            SingleResponse<PSExecutionResponse> result;
            bool hasError = false;
            try
            {             
                var response = ExecuteInternal(scriptContent, scriptParams, report);

                if(response.Output != null)
                {
                    // A single error item fails the whole run, but the response still carries
                    // every output item for diagnosis.
                    hasError = response.Output.Any(x => x.IsError);
                }

                if(hasError)
                {
                    result = new SingleResponse<PSExecutionResponse>(false, "Ocorreu algum erro na execução do script PS.", response);
                }
                else
                {
                    result = new SingleResponse<PSExecutionResponse>(response);
                }
            }
            catch(Exception ex)
            {
                // Exceptions from opening the runspace or invoking the pipeline are logged and
                // returned, never rethrown.
                logger?.WriteException(ex);
                result = new SingleResponse<PSExecutionResponse>(ex);
            }
            return result;
        }
        #endregion

        #endregion
    }
}
