/*
 * File-system helpers: finding files in one directory by the part of their name before the first
 * dot, building a target path that keeps a source file's extension, copying and deleting directory
 * trees recursively, and formatting a caller's member, file and line for log text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace CALVONO.Common.Extensions
{
    public static class FileExtensions
    {
        public static string[] GetFiles(string directory, string name)
        {

            List<string> fileNames = new List<string>();
            DirectoryInfo d = new DirectoryInfo(directory);

            FileInfo[] Files = d.GetFiles();
            foreach (var file in Files)
            {
                var fileName = file.FullName;
                string fileNameOnly = Path.GetFileName(fileName);
                // The base name is the text before the first dot, so "nota.v2.xml" matches "nota";
                // matching is ordinal and case-sensitive, and only the top directory is searched.
                var split = fileNameOnly.Split('.');
                if (split[0].Equals(name))
                {
                    fileNames.Add(file.FullName);
                }
            }

            return fileNames.ToArray();
        }

        public static string BuildFileName(String directory, String name, String originalFile)
        {
            // Only the last extension is kept: original "a.tar.gz" with name "x" gives "x.gz".
            var ext = Path.GetExtension(originalFile);

            // The extension is appended directly to the name.
            var fileName = name + ext;

            return Path.Combine(directory, fileName);
        }

        public static void CopyDirectory(string sourceDir, string destinationDir, bool recursive, bool overwrite)
        {
            var dir = new DirectoryInfo(sourceDir);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory not found: " + dir.FullName);
            }

            // Subdirectories are listed before the destination is created, so copying into a
            // folder inside the source does not pick up that new folder in this pass.
            DirectoryInfo[] dirs = dir.GetDirectories();

            // Create the destination directory
            Directory.CreateDirectory(destinationDir);

            // Get the files in the source directory and copy to the destination directory
            foreach (FileInfo file in dir.GetFiles())
            {
                var targetFilePath = Path.Combine(destinationDir, file.Name);
                // With overwrite false an existing target file throws IOException, leaving the
                // copy partly done.
                file.CopyTo(targetFilePath, overwrite);
            }

            // If recursive then call the method recursively to copy the subdirectories
            if (recursive)
            {
                foreach (var subDir in dirs)
                {
                    var newDestinationDir = Path.Combine(destinationDir, subDir.Name);
                    // recursive and overwrite pass down unchanged to every level.
                    FileExtensions.CopyDirectory(subDir.FullName, newDestinationDir, recursive, overwrite);
                }
            }

        }

        public static void DeleteDirectory(string targetDir)
        {
            // Works bottom-up: files first, then each subdirectory recursively, then the emptied
            // directory, since Directory.Delete with false fails on a non-empty folder.
            string[] files = Directory.GetFiles(targetDir);
            string[] dirs = Directory.GetDirectories(targetDir);

            foreach (string file in files)
            {
                // Clearing attributes lets read-only files be deleted; File.Delete throws
                // UnauthorizedAccessException on them otherwise.
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (string dir in dirs)
            {
                FileExtensions.DeleteDirectory(dir);
            }

            Directory.Delete(targetDir, false);
        }

        /// <summary>
        /// Caller-info attributes fill the arguments from the call site when omitted, e.g.
        /// "Salvar[PedidoService:42]" for a call inside Salvar in PedidoService.cs.
        /// </summary>
        public static string FormatSource([CallerMemberName] string memberName = "", [CallerFilePath] string fileName = "", [CallerLineNumber] int lineNumber = 0)
        {
            string nameWithoutExtension;
            try
            {
                nameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
            }
            catch (Exception)
            {
                // If the name cannot be extracted, the full path text is used.
                nameWithoutExtension = fileName;
            }

            return string.Format("{0}[{1}:{2}]", memberName, nameWithoutExtension, lineNumber);
        }
    }
}
