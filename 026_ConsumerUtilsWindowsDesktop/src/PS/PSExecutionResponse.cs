/*
 * Timing and output of one script run. StartedAt defaults to construction time unless the caller
 * supplies it, and PSExecution fills FinishedAt and Output after the pipeline finishes.
 */
using System;
using System.Collections.Generic;

namespace Consumer.Utils.WindowsDesktop.PS
{
    public class PSExecutionResponse
    {
        public DateTime? StartedAt { get; set; }
        public DateTime? FinishedAt { get; set; }
        public bool HasExited { get; set; }
        public int ExitCode { get; set; }
        public List<PSOutput> Output { get; set; }        

        public PSExecutionResponse()
        {
            StartedAt = DateTime.Now;            
        }
        
        public PSExecutionResponse(DateTime starting)
        {
            StartedAt = starting;            
        }


    }
}
