using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Zensaro.Common.Data.Configurations;

namespace Zensaro.Core.Common
{
    /// <summary>
    /// The pre-workflow job that calls the gender of each source CEL file.
    /// </summary>
    public class CytoCheckCELGender
    {
        /// <summary>
        /// Run the command line held in the job's library file with the workflow's source CEL files added,
        /// and read back one line "CEL file, tab, gender" a file from its output.
        /// </summary>
        /// <param name="jobItem">the job; JobParams is the library file that holds the command line</param>
        /// <param name="stepParams">the workflow step parameters; receives ErrorMsg and WarningMsg</param>
        /// <returns>true if every CEL file's gender was called</returns>
        public bool GetCELFileGenders(JobItem jobItem, WFStepParams stepParams)
        {
            InputColumn column = stepParams.Table.Columns.FirstOrDefault(c => c.ColumnName + c.Extensions.FirstOrDefault() == stepParams.SourceFilesDataSource);
            if (column == null)
            {
                stepParams.ErrorMsg = string.Format("No input column holds the source files {0}.", stepParams.SourceFilesDataSource);
                return false;
            }
            List<string> celFiles = stepParams.Table.Rows.Select(r => r[column]).Where(v => !string.IsNullOrEmpty(v))
                .Select(v => v + column.Extensions.FirstOrDefault()).ToList();

            string[] commandLine = File.ReadAllText(jobItem.JobParams).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            ProcessStartInfo startInfo = new ProcessStartInfo(commandLine[0])
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            commandLine.Skip(1).Concat(celFiles).ToList().ForEach(a => startInfo.ArgumentList.Add(a));

            Dictionary<string, string> genders = new Dictionary<string, string>();
            try
            {
                using (Process process = Process.Start(startInfo))
                {
                    string line;
                    while ((line = process.StandardOutput.ReadLine()) != null)
                    {
                        string[] fields = line.Split('\t');
                        if (fields.Length == 2)
                        {
                            genders[fields[0].Trim()] = fields[1].Trim();
                        }
                    }
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        stepParams.ErrorMsg = string.Format("The CEL gender check {0} failed with exit code {1}.", commandLine[0], process.ExitCode);
                        return false;
                    }
                }
            }
            catch (Exception exc)
            {
                stepParams.ErrorMsg = string.Format("The CEL gender check {0} could not be run: {1}", commandLine[0], exc.Message);
                return false;
            }

            foreach (string celFile in celFiles)
            {
                string gender;
                if (!genders.TryGetValue(celFile, out gender))
                {
                    stepParams.ErrorMsg = string.Format("The CEL gender check gave no gender for {0}.", celFile);
                    return false;
                }
                if (!gender.Equals("male", StringComparison.OrdinalIgnoreCase) && !gender.Equals("female", StringComparison.OrdinalIgnoreCase))
                {
                    stepParams.WarningMsg.Add(string.Format("The gender of CEL file {0} is {1}.", celFile, gender));
                }
            }
            return true;
        }
    }
}
