using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Zensaro.AFV.Lib
{
    /// <summary>
    /// Checks the library files listed in an AFV file.
    /// An AFV file is text: the header line, then one line a file: its name, relative to the AFV file's
    /// folder, a tab, and the regular expression that the file's MD5 hash (in hex) must match.
    /// </summary>
    public static class AFVLib
    {
        /// <summary>
        /// The first line of an AFV file.
        /// </summary>
        private const string Header = "#AFV 1.0";

        /// <summary>
        /// Check that every file that the AFV file lists is there and that its hash matches.
        /// </summary>
        /// <param name="afvFile">the AFV file</param>
        /// <param name="files">each listed file: null when good, else the problem found</param>
        /// <returns>true if the AFV file and all the files that it lists are valid</returns>
        public static bool IsValid(string afvFile, out Dictionary<string, Exception> files)
        {
            files = new Dictionary<string, Exception>();
            string[] lines;
            try
            {
                lines = File.ReadAllLines(afvFile);
            }
            catch (Exception)
            {
                return false;
            }
            if (lines.Length == 0 || lines[0].Trim() != Header)
            {
                return false;
            }

            string folder = Path.GetDirectoryName(Path.GetFullPath(afvFile));
            bool valid = true;
            for (int i = 1; i < lines.Length; i++)
            {
                string[] fields = lines[i].Trim().Split('\t');
                if (fields.Length != 2)
                {
                    continue;
                }
                files[fields[0]] = CheckFile(Path.Combine(folder, fields[0]), fields[1]);
                valid = valid && files[fields[0]] == null;
            }
            return valid;
        }

        /// <summary>
        /// Check one listed file.
        /// </summary>
        /// <param name="path">the file's path</param>
        /// <param name="hashPattern">the regular expression that its hash must match</param>
        /// <returns>null when good, else the problem found</returns>
        private static Exception CheckFile(string path, string hashPattern)
        {
            if (!File.Exists(path))
            {
                return new FileNotFoundException(string.Format("The file {0} could not be found.", path), path);
            }
            string hash;
            using (FileStream stream = File.OpenRead(path))
            {
                hash = Convert.ToHexString(MD5.HashData(stream));
            }
            if (!Regex.IsMatch(hash, "^(?:" + hashPattern + ")$", RegexOptions.IgnoreCase))
            {
                return new InvalidDataException(string.Format("Hash of {0} does not match {1}.", path, hashPattern));
            }
            return null;
        }
    }
}
