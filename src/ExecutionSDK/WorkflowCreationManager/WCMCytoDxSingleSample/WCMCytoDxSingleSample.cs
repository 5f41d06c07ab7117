using Zensaro.AFV.Lib;
using Zensaro.Common.Data.Configurations;
using Zensaro.Common.Interfaces.Data;
using Zensaro.Common.Interfaces.XML;
using Zensaro.Core.Common;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using Utilities;

namespace Zensaro.WorkflowFramework
{
    ///<summary>
    /// This is the WorkflowCreationManager used to create CytoChp Dx Workflows
    /// </summary>
    public class WCMCytoDxSingleSample : WorkflowCreationManager
    {
        /// <summary>
        /// Stays empty until SupportFilesAreValid finds the AFV entry; LibFilesAreValid validates
        /// whatever path is held here.
        /// </summary>
        private string _afvFile = string.Empty;
        /// <summary>
        /// Filled only by SupportFilesAreValid and never cleared. If OnSetWorkflowParameters runs
        /// before verification, no metadata entries are copied, and each further verification adds
        /// the entries again.
        /// </summary>
        private List<KeyValuePair<string, string>> _metaDataLibFiles = new
            List<KeyValuePair<string, string>>();
        /// <summary>
        /// Created on first use in InitWorkflowScriptDBAccess, then reused for later calls.
        /// </summary>
        private DBWorkflowDataAccess _wfScriptDB;

        /// <summary>
        /// Set the required workflow parameters.
        /// </summary>
        /// <returns>true if no errors</returns>
        protected override bool OnSetWorkflowParameters()
        {
            // check library files
            string path = Path.Combine(WFStepParams.LibraryPath, WFInputParams.AnnotationFile);
            // The annotation file is checked before anything is added, so a missing file leaves
            // the step parameters untouched.
            if (!File.Exists(path))
            {
                string msg = string.Format(Properties.Resources.RequiredFileMissing, WFInputParams.AnnotationFile);
                ErrMsg = string.Format(Properties.Resources.WorkflowNotCreated, msg);
                return false;
            }

            // The cast throws InvalidCastException unless the input parameters are
            // CytoInputParameters.
            WFStepParams.AptAnalysisParams.Add("reference-input", ((CytoInputParameters)WFInputParams).RefModelFile);

            // add these workflow parameters
            WFStepParams.AptAnalysisParams.Add("analysis-files-path", WFStepParams.LibraryPath);

            //Load the LOGFile name of the apt-sdk step
            WFStepParams.WorkflowParams.Add("LogFile", FormatAPTLogFileName(string.Empty));

            // Add User's cyto regions file
            if (WFInputParams.ParamValues.ContainsKey(IxmelorResource.UserSettingCytoRegionsFileKey))
            {
                // The same key is written again into the user settings in SetUserSettings.
                WFStepParams.WorkflowParams.Add(IxmelorResource.UserSettingCytoRegionsFileKey,  WFInputParams.ParamValues[IxmelorResource.UserSettingCytoRegionsFileKey]);
            }

            // Add user's Overlap map file.
            if (WFInputParams.ParamValues.ContainsKey(IxmelorResource.UserSettingOverlapMapFileKey))
            {
                WFStepParams.WorkflowParams.Add(IxmelorResource.UserSettingOverlapMapFileKey,  WFInputParams.ParamValues[IxmelorResource.UserSettingOverlapMapFileKey]);
            }


            WFStepParams.SourceFilesDataSource = "CEL_LOCAL.CEL";
            WFStepParams.ResultsFilesDataSource = "RESULT.cyto.dxchp";

            // add the metadata files
            foreach (KeyValuePair<string, string> metadata in _metaDataLibFiles)
            {
                // Entries come from SupportFilesAreValid: the bare file names from the database,
                // not full paths.
                WFStepParams.MetaData.Add(metadata.Key, metadata.Value);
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
            // check library files are valid
            if (!LibFilesAreValid())
            {
                //ErrMsg is already created in LibFilesAreValid() and set
                return false;
            }

            return true;
        }

        /// <summary>
        /// Run any pre workflow jobs including all command jobs which need to be run.
        /// </summary>
        /// <param name="jobItems">the list of paths to the command lines</param>
        /// <returns>true if no errors</returns>
        protected override bool OnRunPreWorkflowJobs(List<JobItem> jobItems)
        {
            // Throws instead of returning false, so a caller that passes jobs gets an exception,
            // not a failed result.
            throw new Exception("CytoDxSingleSample does not support pre-workflow jobs.");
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
        /// Initialize access to the workflow script database.
        /// </summary>
        /// <returns>true if the database could be opened</returns> 
        private bool InitWorkflowScriptDBAccess()
        {
            if (_wfScriptDB == null)
            {
                _wfScriptDB = new DBWorkflowDataAccess();
            }

            // The workflow script path is used as the database name.
            return InitWorkflowScriptAccess(_wfScriptDB, WFInputParams.WorkflowScript);
        }

        /// <summary>
        /// Initialize the workflow database access and verify that it can be opened.
        /// </summary>
        /// <param name="dataAccess">data access</param>    
        /// <param name="dbName">database file name</param>  
        /// <returns>true if successful</returns> 
        private bool InitWorkflowScriptAccess(DBWorkflowDataAccess dataAccess, string dbName)
        {
            try
            {
                // An already-initialized instance returns true without reopening, so a different
                // dbName passed later is ignored.
                if (dataAccess.Initialized)
                {
                    return true;
                }

                NameValueCollection Cfg = new NameValueCollection();
                Cfg.Add(DBWorkflowResource.DBNVColumnName, dbName);
                dataAccess.Initialize(Cfg);

                return true;
            }
            catch (Exception exc)
            {
                // The exception is logged and swallowed; control falls through to the generic
                // error message below.
                string logMsg = string.Format(IxmelorResource.LogFormat, MethodBase.GetCurrentMethod().Name, exc.Message, exc.Source, exc.StackTrace);
                Logger.Write(logMsg, Category.Exception, Severity.Error);
            }

            // Reached only when Initialize threw.
            ErrMsg = string.Format("A problem was detected with initializing this analysis. The file {0} could not be open.  Please contact Zensaro for support.", dbName);
            return false;
        }


        /// <summary>
        /// Read Support Files from DB.
        /// If found, build library files names and set values.
        /// </summary>
        /// <returns>true if read worked, false if not</returns> 
        private bool SupportFilesAreValid()
        {
            // On failure, the message set by InitWorkflowScriptAccess is replaced by the generic
            // configuration message below.
            if (InitWorkflowScriptDBAccess())
            {
                Dictionary<string, string> fileItemDictionary = new Dictionary<string, string>();

                // get the list of support files
                if (_wfScriptDB.GetSupportFiles(ref fileItemDictionary))
                {
                    //get metadata items from DB
                    //afv-ref-file
                    if (!fileItemDictionary.ContainsKey(Properties.Resources.SupportFilesAFVFile))
                    {
                        ErrMsg = string.Format(Properties.Resources.WorkflowNotCreated, Properties.Resources.NoAFVFile);
                        return false;
                    }
                    // Assigned before the existence check, so on failure _afvFile still holds the
                    // missing path.
                    _afvFile = Path.Combine(WFInputParams.LibraryPath, fileItemDictionary[Properties.Resources.SupportFilesAFVFile]);

                    //confirm existence of library files.
                    if (!File.Exists(_afvFile))
                    {
                        string msg = string.Format(Properties.Resources.RequiredFileMissing, _afvFile);
                        ErrMsg = string.Format(Properties.Resources.WorkflowNotCreated, msg);
                        return false;
                    }

                    // anno-univ-file
                    if (!fileItemDictionary.ContainsKey(Properties.Resources.SupportFilesNAGAFile))
                    {
                        ErrMsg = string.Format(Properties.Resources.WorkflowNotCreated, Properties.Resources.NoBrowserFile);
                        return false;
                    }
                    // Checks run in a fixed order: AFV file, browser annotation file, HV regions
                    // file. The first failure returns.
                    string gaFile = Path.Combine(WFInputParams.LibraryPath, fileItemDictionary[Properties.Resources.SupportFilesNAGAFile]);

                    //confirm existence of library files.
                    if (!File.Exists(gaFile))
                    {
                        string msg = string.Format(Properties.Resources.RequiredFileMissing, gaFile);
                        ErrMsg = string.Format(Properties.Resources.WorkflowNotCreated, msg);
                        return false;
                    }
                    // Metadata keeps the name as stored in the database, while the workflow
                    // parameter below gets the combined path.
                    _metaDataLibFiles.Add(new KeyValuePair<string, string>(AptConst.ANNO_UNIV_FILE, fileItemDictionary[Properties.Resources.SupportFilesNAGAFile]));
                    WFStepParams.WorkflowParams.Add(IxmelorResource.WFBrowserAnnotationFileKey, Path.Combine(WFStepParams.LibraryPath, gaFile));

                    // Cyto specific library files
                    // hv_region_file
                    if (!fileItemDictionary.ContainsKey(Properties.Resources.SupportFilesHvRegionsFile))
                    {
                        ErrMsg = string.Format(Properties.Resources.WorkflowNotCreated, Properties.Resources.NoHVRegionsFile);
                        return false;
                    }
                    // gaFile is reused here for the HV regions path.
                    gaFile = Path.Combine(WFInputParams.LibraryPath, fileItemDictionary[Properties.Resources.SupportFilesHvRegionsFile]);

                    //confirm existence of library files.
                    if (!File.Exists(gaFile))
                    {
                        string msg = string.Format(Properties.Resources.RequiredFileMissing, gaFile);
                        ErrMsg = string.Format(Properties.Resources.WorkflowNotCreated, msg);
                        return false;
                    }
                    // Entries added for the browser annotation file are not removed if this step
                    // fails, so they stay in the list and in WorkflowParams.
                    _metaDataLibFiles.Add(new KeyValuePair<string, string>(AptConst.HV_REGION_FILE, fileItemDictionary[Properties.Resources.SupportFilesHvRegionsFile]));

                    return true;
                }
            }
            else
            {
                ErrMsg = string.Format(Properties.Resources.WorkflowNotCreated, "A problem was detected with the configuration file for this analysis.");
            }

            // Also reached when GetSupportFiles returns false; ErrMsg is not set in that case.
            return false;
        }


        
        /// <summary>
        /// Verify that the library files are valid
        /// The file is present
        /// The file has a valid header
        /// The hash value match the regular expression in the file
        /// </summary>
        /// <returns>true if the library files are valid</returns>
        protected bool LibFilesAreValid()
        {
            // check DB to see if all the support files can be found.
            if (!SupportFilesAreValid())
            {
                return false;
            }

            Dictionary<string, Exception> afvFiles;
            // afvFiles maps each checked file to its exception; a null exception means that file
            // is not reported.
            bool valid = AFVLib.IsValid(_afvFile, out afvFiles);

            string logPre = WFStepParams.WorkflowScriptName + ":" + MethodBase.GetCurrentMethod().Name + ": ";
            if (!valid)
            {
                // Set for any key, even one whose exception is null, so such entries suppress the
                // generic line below.
                bool hasErr = false;
                string nl = "\n\r";
                ErrMsg = "The workflow could not be created because the following issues were detected:";
                foreach (string p in afvFiles.Keys)
                {
                    hasErr = true;
                    if (afvFiles[p] != null)
                    {
                        // The check is case-sensitive. Messages containing "Hash" are replaced by
                        // the resource text naming the file; all others are shown verbatim.
                        if (afvFiles[p].Message.Contains("Hash"))
                        {
                            ErrMsg = ErrMsg + nl + string.Format(Properties.Resources.AFVHashErrMsg, p);
                        }
                        else
                        {
                            ErrMsg = ErrMsg + nl + afvFiles[p].Message;
                        }

                    }
                    
                }
                // With an empty afvFiles, the message becomes the header plus "\n\rThe file
                // <_afvFile> could not be read."
                if (!hasErr)
                {
                    ErrMsg = ErrMsg + nl + string.Format("The file {0} could not be read.", _afvFile);
                }
                string logMsg = logPre + ErrMsg;
                Logger.Write(logMsg, Category.Exception, Severity.Error);
            }
            else
            {
                Logger.Write("Library files are valid.", Category.Debug, Severity.Informational);
            }
            return valid;
        }


        /// <summary>
        /// Set the user and DX setting for the test
        /// </summary>
        /// <param name="inputParams">The workflow input parameters to use for the test</param>
        private void SetUserSettings(IWorkflowInputParameters inputParams)
        {
            // The cast throws InvalidCastException for any other IWorkflowInputParameters type.
            CytoInputParameters cytoParams = (CytoInputParameters)inputParams;

            // The settings support is disposed once SetParameters returns or throws.
            using (IUserSettingSupport settingSupport = new UserSettingSupportXML())
            {
                UserSetting setting = new UserSetting()
                {
                    ArrayType = inputParams.ArrayType,
                    WorkflowScript = Path.GetFileName(inputParams.WorkflowScript),
                    AnalysisType = inputParams.AnalysisType,
                    SubmitTime = DateTime.Now
                };

                // Add Zensaro reference model file that comes with DX access.
                List<KeyValuePair<string, string>> settings = new  List<KeyValuePair<string, string>>();
                // Only the file name is stored, and only when a reference model was given.
                if (!string.IsNullOrEmpty(cytoParams.RefModelFile))
                {
                    settings.Add(new KeyValuePair<string, string>(IxmelorResource.UserSettingReferenceModelFileKey, Path.GetFileName(cytoParams.RefModelFile)));
                }

                // Add User's regions file.
                if (inputParams.ParamValues.ContainsKey(IxmelorResource.UserSettingCytoRegionsFileKey))
                {
                    settings.Add(new KeyValuePair<string, string>(IxmelorResource.UserSettingCytoRegionsFileKey, inputParams.ParamValues[IxmelorResource.UserSettingCytoRegionsFileKey]));
                }
                // Add user's Overlap map file if present.
                if (inputParams.ParamValues.ContainsKey(IxmelorResource.UserSettingOverlapMapFileKey))
                {
                    settings.Add(new KeyValuePair<string, string>(IxmelorResource.UserSettingOverlapMapFileKey, inputParams.ParamValues[IxmelorResource.UserSettingOverlapMapFileKey]));
                }

                setting.Settings = settings;
                ((IConfigurationCommon)settingSupport).ConfigurationFile = cytoParams.UserSettingsFile;
                // The target configuration file is assigned before the settings are written.
                settingSupport.SetParameters(setting);

            }
        }

    }

}
