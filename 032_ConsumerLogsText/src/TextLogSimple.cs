/*
 * Appends a block to a text file: a line with the current time, then each item. It returns an
 * ExecutionResponse that carries any exception instead of throwing it.
 */
using Consumer.CommonObjects.Responses;
using CALVONO.Common.Extensions;
using System;
using System.IO;
using System.Text;

namespace Consumer.Logs.Text
{
    public class TextLogSimple
    {
        private readonly string filePath;

        public TextLogSimple(string filePath)
        {
            this.filePath = filePath;
        }


        public IExecutionResponse Write(string[] itens)
        {
            IExecutionResponse response = null;
            string content;
            // The time is read once, before the file is opened, so the whole block shares one
            // timestamp.
            string data = DateTime.Now.ToStringUniversal();

            try
            {
                // StreamWriter já faz a operação de dispose do arquivo.
                using (StreamWriter sw = new StreamWriter(filePath, true, Encoding.UTF8))
                {
                    sw.WriteLine(data);
                    foreach (string item in itens)
                    {
                        // WriteLine adds a second line break after this one, so each item is
                        // followed by a blank line.
                        content = item + Environment.NewLine;
                        sw.WriteLine(content);
                    }
                }
                response = new ExecutionResponse();
            }
            catch (Exception ex)
            {
                response = new ExecutionResponse(ex);
            }
            return response;
        }
    }
}
