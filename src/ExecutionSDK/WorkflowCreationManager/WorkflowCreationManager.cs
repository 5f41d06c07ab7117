using Zensaro.Common.Data.Configurations;
using Zensaro.Common.Interfaces.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Utilities;

namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// Base class of the workflow creation managers that the execution engine creates by class name.
    /// </summary>
    public abstract class WorkflowCreationManager
    {
        /// <summary>
        /// The error message of the last call; empty when there was none.
        /// </summary>
        public string ErrMsg { get; protected set; }

        /// <summary>
        /// The warnings of the last call.
        /// </summary>
        public List<string> WarningMsg { get; private set; }

        /// <summary>
        /// The workflow step parameters filled by the last call.
        /// </summary>
        public WFStepParams WFStepParams { get; private set; }

        /// <summary>
        /// The workflow input parameters handed in by the engine.
        /// </summary>
        protected IWorkflowInputParameters WFInputParams { get; private set; }

        /// <summary>
        /// Create the workflow from the input parameters.
        /// </summary>
        /// <param name="inputParams">the workflow input parameters</param>
        /// <returns>true if the workflow was created</returns>
        public bool CreateWorkflow(IWorkflowInputParameters inputParams)
        {
            // Reset on every call so a reused manager never reports the messages of an earlier
            // call.
            ErrMsg = string.Empty;
            WarningMsg = new List<string>();
            try
            {
                WFInputParams = inputParams;
                // Only the file name of the script is kept; for example "/a/dx.wfs" becomes
                // "dx.wfs".
                WFStepParams = new WFStepParams()
                {
                    LibraryPath = inputParams.LibraryPath,
                    WorkflowFolder = inputParams.WorkflowFolder,
                    LogPath = inputParams.LogPath,
                    WorkflowScriptName = Path.GetFileName(inputParams.WorkflowScript),
                    Table = inputParams.Table
                };

                // The || short-circuits, so the parameters are set only after verification passes.
                if (!OnVerification() || !OnSetWorkflowParameters())
                {
                    return false;
                }
                // Pre-workflow jobs run only when the list is non-null and non-empty. They run
                // after the parameters are set and before OnPostCreateWorkflow.
                if (inputParams.PreWorkflowJobs != null && inputParams.PreWorkflowJobs.Count > 0
                    && !OnRunPreWorkflowJobs(inputParams.PreWorkflowJobs))
                {
                    return false;
                }
                return OnPostCreateWorkflow();
            }
            catch (Exception exc)
            {
                // Any exception from the steps becomes a false return with its message in ErrMsg.
                // The method name, source and stack trace go only to the log.
                ErrMsg = exc.Message;
                string logMsg = string.Format(IxmelorResource.LogFormat, MethodBase.GetCurrentMethod().Name, exc.Message, exc.Source, exc.StackTrace);
                Logger.Write(logMsg, Category.Exception, Severity.Error);
                return false;
            }
        }

        /// <summary>
        /// The path of the APT step's log file in the log path.
        /// </summary>
        /// <param name="suffix">added to the file name before its extension</param>
        /// <returns>the log file path</returns>
        protected string FormatAPTLogFileName(string suffix)
        {
            // For example, script "single.wfs" with an empty suffix gives LogPath/single_APT.log.
            return Path.Combine(WFStepParams.LogPath, Path.GetFileNameWithoutExtension(WFStepParams.WorkflowScriptName) + "_APT" + suffix + ".log");
        }

        /// <summary>
        /// Verify the configuration of the system required to run this analysis.
        /// </summary>
        /// <returns>true if no errors</returns>
        protected abstract bool OnVerification();

        /// <summary>
        /// Set the required workflow parameters.
        /// </summary>
        /// <returns>true if no errors</returns>
        protected abstract bool OnSetWorkflowParameters();

        /// <summary>
        /// Run any pre workflow jobs.
        /// </summary>
        /// <param name="jobItems">the pre workflow jobs</param>
        /// <returns>true if no errors</returns>
        protected abstract bool OnRunPreWorkflowJobs(List<JobItem> jobItems);

        /// <summary>
        /// Run any clean up activities once the workflow is created.
        /// </summary>
        /// <returns>true if everything checks out</returns>
        protected abstract bool OnPostCreateWorkflow();
    }
}
