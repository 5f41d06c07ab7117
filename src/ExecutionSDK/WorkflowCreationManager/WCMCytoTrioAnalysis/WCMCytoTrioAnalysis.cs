using Zensaro.Common.Data.Configurations;
using Zensaro.Common.Interfaces.Data;
using Zensaro.Common.Interfaces.XML;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utilities;

namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// drive the CytoTrioAnalysis workflow creation
    /// </summary>
    public class WCMCytoTrioAnalysis : WorkflowCreationManager
    {
        /// <summary>
        /// Set the required workflow parameters.
        /// </summary>
        /// <returns>true if no errors</returns>
        protected override bool OnSetWorkflowParameters()
        {
            // Only the first row of the table is read, so one trio per workflow.
            foreach (InputColumn column in WFInputParams.Table.Columns)
            {
                // Branches are tried in order, so a column name containing "Child" is never
                // treated as Mother or Father. Only the Child value is used without an empty
                // check.
                if (column.ColumnName.Contains("Child"))  // this is the only columns that must contain a value.
                {
                    // The value is the cell plus the first extension: "S1" and ".x" give "S1.x".
                    // The column must have at least one extension.
                    WFStepParams.AptAnalysisParams.Add("index-cychp-file", WFInputParams.Table.Rows[0][column] + column.Extensions[0]);
                }
                else if (column.ColumnName.Contains("Mother") && !string.IsNullOrEmpty(WFInputParams.Table.Rows[0][column]))
                {
                    WFStepParams.AptAnalysisParams.Add("mother-cychp-file", WFInputParams.Table.Rows[0][column] + column.Extensions[0]);
                }
                else if (column.ColumnName.Contains("Father") && !string.IsNullOrEmpty(WFInputParams.Table.Rows[0][column]))
                {
                    WFStepParams.AptAnalysisParams.Add("father-cychp-file", WFInputParams.Table.Rows[0][column] + column.Extensions[0]);
                }
                else if (column.ColumnName == "RESULT")
                {
                    // RESULT holds a full path. "D:\runs\trio1.res" gives "trio1.res" for
                    // familial-file and "D:\runs" as the output folder.
                    WFStepParams.AptAnalysisParams.Add("familial-file", Path.GetFileName(WFInputParams.Table.Rows[0][column]));
                    WFStepParams.OutputFolder = Path.GetDirectoryName(WFInputParams.Table.Rows[0][column]);
                }
            }

            // add the Allele Frequency file.
            if (WFInputParams.ParamValues.ContainsKey(IxmelorResource.UserSettingsAlleleFreqFileKey))
            {
                WFStepParams.AptAnalysisParams.Add("allele-frequency-file",  WFInputParams.ParamValues[IxmelorResource.UserSettingsAlleleFreqFileKey]);
                return true;
            }
            else{
                // A missing allele frequency key throws rather than returning false.
                throw new Exception("The name of the Allele Frequency file must be provided.");
            }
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
            throw new Exception("Cyto Trio Analysis does not support pre-workflow jobs.");
        }


        /// <summary>
        /// This function allows the WCM to run any clean up activities before returning to
        /// the Exe Engine that the workflow was created successfully.
        /// </summary>
        /// <returns>true if everything checks out</returns>
        protected override bool OnPostCreateWorkflow()
        {

            SetUserSettings(WFInputParams);

            return true;
        }


        /// <summary>
        /// Set the user settings
        /// </summary>
        /// <param name="inputParams">The workflow input parameters to use for the test</param>
        private void SetUserSettings(IWorkflowInputParameters inputParams)
        {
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

                // Add the Allele Frequency file.
                List<KeyValuePair<string, string>> settings = new  List<KeyValuePair<string, string>>();

                // After a successful OnSetWorkflowParameters this key is always present, since its
                // absence throws there.
                if (WFInputParams.ParamValues.ContainsKey(IxmelorResource.UserSettingsAlleleFreqFileKey))
                {
                    settings.Add(new KeyValuePair<string, string>(IxmelorResource.UserSettingsAlleleFreqFileKey, WFInputParams.ParamValues[IxmelorResource.UserSettingsAlleleFreqFileKey]));
                }

                // An empty analysis type is not stored as a setting.
                if (!string.IsNullOrEmpty(inputParams.AnalysisType))
                {
                    settings.Add(new KeyValuePair<string, string>(IxmelorResource.UserSettingAnalysisTypeKey, inputParams.AnalysisType));
                }

                setting.Settings = settings;
                ((IConfigurationCommon)settingSupport).ConfigurationFile = cytoParams.UserSettingsFile;
                settingSupport.SetParameters(setting);

            }
        }

    }
}
