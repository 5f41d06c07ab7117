using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zensaro.Common.Interfaces.Data;
using Zensaro.Common.Data.Configurations;
using Zensaro.Common.Interfaces.XML;
using Utilities;
using Zensaro.Core.Common;

namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// drive the reference model generation workflow creation
    /// </summary>
    public class WCMCytoRefModelGeneration : WorkflowCreationManager
    {

        #region implement WorkflowCreationManager abstract functions

        /// <summary>
        /// Set the required workflow parameters.
        /// </summary>
        /// <returns>true if no errors</returns>
        protected override bool OnSetWorkflowParameters()
        {
            // check library files
            string path = Path.Combine(WFStepParams.LibraryPath, WFInputParams.AnnotationFile);
            // Returns before any parameter is added when the annotation file is missing.
            if (!File.Exists(path))
            {
                string msg = string.Format(Properties.Resources.RequiredFileMissing, WFInputParams.AnnotationFile);
                ErrMsg = string.Format(Properties.Resources.WorkflowNotCreated, msg);
                return false;
            }

            // save the generated reference model in the workflow folder
            WFStepParams.AptAnalysisParams.Add("reference-output", 
                Path.Combine(WFStepParams.WorkflowFolder, Path.GetFileName(((CytoInputParameters)WFInputParams).RefModelFile)));

            //set up data set parameters
            WFStepParams.OutputFolder = WFStepParams.LibraryPath;

            // add MetaData
            WFStepParams.MetaData.Add("target-prep-type", ((CytoInputParameters)WFInputParams).AssayType);
            // add these workflow parameters
            WFStepParams.WorkflowParams.Add("workflowScript", Path.Combine(WFStepParams.LogPath,
                WFStepParams.WorkflowScriptName));
            // Reads "reference-output" back, so it must be added after that entry. Combining a
            // single path returns it unchanged.
            WFStepParams.WorkflowParams.Add("validateFile",
                Path.Combine(new string[] { WFStepParams.AptAnalysisParams["reference-output"] }));

            // set the wild card pattern for the source data files.
            var columnInformation = WFInputParams.Table.Columns.FirstOrDefault(c => (c.ColumnType == ColumnType.SourceFileName && !c.IsOptional));
            // With no required source-file column, SourceFilesDataSource keeps its previous value.
            if (columnInformation != null)
            {
                // Column name plus first extension: "Src" and ".x" give "Src.x". With no
                // extensions, only the column name is used.
                WFStepParams.SourceFilesDataSource = columnInformation.ColumnName + columnInformation.Extensions.FirstOrDefault();
            }
            return true;
        }

        /// <summary>
        /// Verify the configuration of the system required to run this analysis.
        /// Make sure the required configuration file exists and they contain what is required.
        /// </summary>
        /// <returns>true if no errors</returns>
        protected override bool OnVerification()
        {
            return true;
        }

        /// <summary>
        /// Run any pre workflow jobs including all command jobs which need to be run.
        /// </summary>
        /// <param name="preWorkflowJobs">the list of paths to the command lines</param>
        /// <returns>true if no errors</returns>
        protected override bool OnRunPreWorkflowJobs(List<JobItem> preWorkflowJobs)
        {
            // The gender check works on the copy; only ErrorMsg and WarningMsg are carried back
            // into this manager.
            WFStepParams wfsp = WFStepParams.DeepCopy();

            // Exactly one job is required; any other count returns false without setting ErrMsg.
            if (preWorkflowJobs.Count != 1)
            {
                return false;
            }
            JobItem jobItem = preWorkflowJobs[0];
            // The caller's JobItem is changed in place, and each call prefixes the library path
            // again.
            jobItem.JobParams = Path.Combine(WFStepParams.LibraryPath, preWorkflowJobs[0].JobParams);

            CytoCheckCELGender celGender = new CytoCheckCELGender();
            bool retStat = celGender.GetCELFileGenders(jobItem, wfsp);

            //global error messages
            this.ErrMsg = wfsp.ErrorMsg;
            // ErrMsg is overwritten even when the check succeeds, while warnings are appended to
            // any already held.
            wfsp.WarningMsg.ForEach(i => { this.WarningMsg.Add(i); });
            wfsp = null;

            return retStat;
        }

        /// <summary>
        /// This function allows the WCM to run any clean up activities before returning to
        /// the Exe Engine that the workflow was created successfully.
        /// </summary>
        /// <returns>true if everything checks out</returns>
        protected override bool OnPostCreateWorkflow()
        {
            return true;
        }



        #endregion
    }
}
