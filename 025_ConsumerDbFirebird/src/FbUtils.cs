/*
 * Pulls the directory of an executable out of a Windows service command line, optionally wrapped
 * in single quotes. Any error is returned as a failed response rather than thrown.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using System;
using System.IO;

namespace Consumer.Db.Firebird
{
    public static class FbUtils
    {
        public static SingleResponse<string> ExtractServicePath(string fbServicePath, bool enclose)
        {
            try
            {
                int indiceI;
                string resultPath;
                int indiceF = 0;

                indiceI = fbServicePath.IndexOf(":") - 1;
                indiceF = -1;

                indiceF = fbServicePath.IndexOf(".exe");

                if (indiceI < 0 || indiceF < 0)
                {
                    throw new RuleValidationException("Conteúdo do caminho inválido.");
                }

                // The start is one character before the first colon (the drive letter), and the
                // length is the index of ".exe" plus 3. For "\"C:\Firebird\bin\fbserver.exe\" -a"
                // this gives start 1 and length 28, so "C:\Firebird\bin\fbserver.exe", and
                // GetDirectoryName then gives "C:\Firebird\bin".
                var searchPath = fbServicePath.Substring(indiceI, indiceF + 3);
                searchPath = Path.GetDirectoryName(searchPath);

                if (enclose)
                {
                    resultPath = "'" + searchPath + "'";
                }
                else
                {
                    resultPath = searchPath;
                }

                return new SingleResponse<string>(resultPath);
            }
            catch (Exception ex)
            {
                return new SingleResponse<string>(ex);
            }
        }
    }
}
