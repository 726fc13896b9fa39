/*
 * Returns a file's length in bytes, or -1 when it can't be read, and converts bytes to megabytes.
 */
using System;
using System.IO;

namespace Consumer.Logs.Text
{
    public static class TextFileUtils
    {
        public static long GetFileSize(string filePath)
        {
            try
            {
                FileInfo info = new FileInfo(filePath);
                return info.Length;
            }
            catch (FileNotFoundException) { }
            catch (UnauthorizedAccessException) { }
            catch (Exception) { }
            return -1;
        }

        public static double ConvertToMb(long bytes)
        {
            // For example, 5,242,880 bytes gives 5.0.
            return bytes / 1024D / 1024D;
        }
    }
}
