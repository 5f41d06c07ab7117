/*
 * Tests single-sample and trio workflow creation, and how user settings are saved per workflow
 * script. Each test builds its inputs from TestFolder.Input, runs CreateWorkflow on a new
 * instance, and then reads WFStepParams or the saved settings XML. The trio tests use TrioInput,
 * which describes a family row with only the child and mother files. The error test checks that a
 * failed single-sample run writes no settings file and that a trio needs an allele frequency file.
 * The last test saves three times under two scripts and checks that one entry is replaced while
 * the other stays.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;
using Zensaro.Common.Data.Configurations;
using Zensaro.WorkflowFramework;

namespace ExecutionSDK.Tests
{
    public class SingleSampleAndTrioTests
    {
        [Fact]
        public void SingleSampleCreatesWorkflowAndSavesSettings()
        {
            using (TestFolder folder = new TestFolder())
            {
                CytoInputParameters input = folder.Input("single.wfs");
                WCMCytoSingleSample wcm = new WCMCytoSingleSample();

                Assert.True(wcm.CreateWorkflow(input), wcm.ErrMsg);
                // The reference file is the bare RefModelFile name from TestFolder.Input, not
                // joined to the library.
                Assert.Equal("ref.REF_MODEL", wcm.WFStepParams.AptAnalysisParams["reference-file"]);
                // The log name comes from the script name: "single.wfs" gives "single_APT.log"
                // inside LogPath.
                Assert.Equal(Path.Combine(input.LogPath, "single_APT.log"), wcm.WFStepParams.WorkflowParams["LogFile"]);
                Dictionary<string, string> saved = folder.SavedSettings(input)["single.wfs"];
                Assert.Equal("ref.REF_MODEL", saved[IxmelorResource.UserSettingReferenceModelFileKey]);
                Assert.Equal("Single", saved[IxmelorResource.UserSettingAnalysisTypeKey]);
            }
        }

        [Fact]
        public void TrioCreatesWorkflowAndSavesSettings()
        {
            using (TestFolder folder = new TestFolder())
            {
                CytoInputParameters input = TrioInput(folder);
                // The allele frequency key is required; ErrorsStopTheWorkflow shows that a trio
                // without it fails.
                input.ParamValues[IxmelorResource.UserSettingsAlleleFreqFileKey] = "allele.freq";
                WCMCytoTrioAnalysis wcm = new WCMCytoTrioAnalysis();

                Assert.True(wcm.CreateWorkflow(input), wcm.ErrMsg);
                Dictionary<string, string> apt = wcm.WFStepParams.AptAnalysisParams;
                // The Child cell "/data/child" plus the column extension ".cychp" gives
                // "/data/child.cychp".
                Assert.Equal("/data/child.cychp", apt["index-cychp-file"]);
                Assert.Equal("/data/mother.cychp", apt["mother-cychp-file"]);
                // The row has no Father cell, so no father key is expected.
                Assert.False(apt.ContainsKey("father-cychp-file"));
                // The RESULT cell "/results/trio.familial" is expected to split into this file
                // name and the "/results" output folder.
                Assert.Equal("trio.familial", apt["familial-file"]);
                Assert.Equal("allele.freq", apt["allele-frequency-file"]);
                Assert.Equal("/results", wcm.WFStepParams.OutputFolder);
                Assert.Equal("allele.freq", folder.SavedSettings(input)["trio.wfs"][IxmelorResource.UserSettingsAlleleFreqFileKey]);
            }
        }

        [Fact]
        public void ErrorsStopTheWorkflow()
        {
            using (TestFolder folder = new TestFolder())
            {
                CytoInputParameters input = folder.Input("single.wfs");
                // No anno.db is replaced here; the annotation file is just named "missing.db",
                // which the library lacks, and the message quotes the bare name.
                input.AnnotationFile = "missing.db";
                WCMCytoSingleSample single = new WCMCytoSingleSample();
                Assert.False(single.CreateWorkflow(input));
                Assert.Equal("The workflow could not be created.  A required file could not be found: missing.db", single.ErrMsg);
                // A failed creation must leave no settings file.
                Assert.False(File.Exists(input.UserSettingsFile));

                WCMCytoTrioAnalysis trio = new WCMCytoTrioAnalysis();
                Assert.False(trio.CreateWorkflow(TrioInput(folder)));
                Assert.Contains("Allele Frequency file must be provided", trio.ErrMsg);
            }
        }

        [Fact]
        public void SecondSaveKeepsOtherWorkflowsAndReplacesItsOwn()
        {
            using (TestFolder folder = new TestFolder())
            {
                // Both inputs share one UserSettingsFile and differ only in script name, so each
                // script gets its own entry in that file.
                CytoInputParameters first = folder.Input("single.wfs");
                CytoInputParameters other = folder.Input("other.wfs");
                other.RefModelFile = "other.REF_MODEL";
                Assert.True(new WCMCytoSingleSample().CreateWorkflow(first));
                Assert.True(new WCMCytoSingleSample().CreateWorkflow(other));
                first.RefModelFile = "new.REF_MODEL";
                // The third save under single.wfs must replace its entry; since SavedSettings keys
                // entries by script, a duplicate entry would make it throw.
                Assert.True(new WCMCytoSingleSample().CreateWorkflow(first));

                Dictionary<string, Dictionary<string, string>> saved = folder.SavedSettings(first);
                Assert.Equal(2, saved.Count);
                Assert.Equal("new.REF_MODEL", saved["single.wfs"][IxmelorResource.UserSettingReferenceModelFileKey]);
                Assert.Equal("other.REF_MODEL", saved["other.wfs"][IxmelorResource.UserSettingReferenceModelFileKey]);
            }
        }

        /// <summary>
        /// Builds three ".cychp" columns and a ResultFileName column; the single row fills only
        /// Child, Mother and RESULT.
        /// </summary>
        private static CytoInputParameters TrioInput(TestFolder folder)
        {
            CytoInputParameters input = folder.Input("trio.wfs");
            foreach (string name in new string[] { "Child", "Mother", "Father" })
            {
                input.Table.Columns.Add(new InputColumn() { ColumnName = name, Extensions = { ".cychp" } });
            }
            input.Table.Columns.Add(new InputColumn() { ColumnName = "RESULT", ColumnType = ColumnType.ResultFileName });
            input.Table.Rows.Add(new InputRow() { { "Child", "/data/child" }, { "Mother", "/data/mother" }, { "RESULT", "/results/trio.familial" } });
            return input;
        }
    }
}
