/*
 * One output item of a script run, flagged when it was an error record.
 */
namespace Consumer.Utils.WindowsDesktop.PS
{
    public class PSOutput
    {        
        public string Content { get; set; }        
        public bool IsError { get; set; }
    }
}
