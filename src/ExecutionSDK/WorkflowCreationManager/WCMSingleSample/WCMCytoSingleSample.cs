using Zensaro.Common.Data.Configurations;
using Zensaro.Common.Interfaces.Data;
using Zensaro.Common.Interfaces.XML;
using System;
using System.Collections.Generic;
using System.IO;
using Utilities;

namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// drive the CytoSingleSample workflow creation
    /// </summary>
    public class WCMCytoSingleSample : WorkflowCreationManager
    {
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

            // The cast throws InvalidCastException unless the input parameters are
            // CytoInputParameters. This workflow uses the key "reference-file", not
            // "reference-input".
            WFStepParams.AptAnalysisParams.Add("reference-file", ((CytoInputParameters)WFInputParams).RefModelFile);

            //Load the LOGFile name of the apt-sdk step
            WFStepParams.WorkflowParams.Add("LogFile", FormatAPTLogFileName(string.Empty));

            return true;
        }

        /// <summary>
        /// Verify the configuration of the system required to run this analysis.
        /// Make sure the required configuration file exists and they contain what is required.
        /// </summary>
        /// <returns>true if no errors</returns>
        protected override bool OnVerification()
        {
                // No system checks are made for this workflow.
                return true;
        }

        /// <summary>
        /// Run any pre workflow jobs including all command jobs which need to be run.
        /// </summary>
        /// <param name="jobItems">the list of paths to the command lines</param>
        /// <returns>true if no errors</returns>
        protected override bool OnRunPreWorkflowJobs(List<JobItem> jobItems)
        {
            // Throws instead of returning false, so a caller that passes jobs gets an exception.
            throw new Exception("CytoSingleSample does not support pre-workflow jobs.");
        }


        /// <summary>
        /// This function allows the WCM to run any clean up activities before returning to
        /// the Exe Engine that the workflow was created successfully.
        /// </summary>
        /// <returns>true if everything checks out</returns>
        protected override bool OnPostCreateWorkflow()
        {

            // Any exception from writing the settings file propagates; otherwise this always
            // reports success.
            SetUserSettings(WFInputParams);

            return true;
        }

        /// <summary>
        /// Set the user settings
        /// </summary>
        /// <param name="inputParams">The workflow input parameters to use for the test</param>
        private void SetUserSettings(IWorkflowInputParameters inputParams)
        {
            // The cast throws InvalidCastException for any other IWorkflowInputParameters type.
            CytoInputParameters cytoParams = (CytoInputParameters)inputParams;

            using (IUserSettingSupport settingSupport = new UserSettingSupportXML())
            {
                UserSetting setting = new UserSetting()
                {
                    ArrayType = inputParams.ArrayType,
                    WorkflowScript = Path.GetFileName(inputParams.WorkflowScript),
                    AnalysisType = inputParams.AnalysisType,
                    SubmitTime = DateTime.Now
                };

                // Add Zensaro reference model file that comes with workflow.
                List<KeyValuePair<string, string>> settings = new  List<KeyValuePair<string, string>>();
                // Only the file name is stored, and only when a reference model was given.
                if (!string.IsNullOrEmpty(cytoParams.RefModelFile))
                {
                    settings.Add(new KeyValuePair<string, string>(IxmelorResource.UserSettingReferenceModelFileKey, Path.GetFileName(cytoParams.RefModelFile)));
                }

                // An empty analysis type is not stored as a setting.
                if (!string.IsNullOrEmpty(inputParams.AnalysisType))
                {
                    settings.Add(new KeyValuePair<string, string>(IxmelorResource.UserSettingAnalysisTypeKey, inputParams.AnalysisType));
                }

                setting.Settings = settings;
                ((IConfigurationCommon)settingSupport).ConfigurationFile = cytoParams.UserSettingsFile;
                // The settings support is disposed right after this write, even if it throws.
                settingSupport.SetParameters(setting);

            }
        }

    }
}
