/*
 * Tests reference-model workflow creation, including the gender check run on the CEL files.
 * RefModelInput adds a CEL_LOCAL column with one row for each gender string. It writes each
 * sample's CEL file holding that string, and writes the given command line to gender.job in the
 * library, which it registers as a pre-workflow job. The success test checks where the reference
 * model goes and which step parameters are set. The problem test covers an unreadable gender (a
 * warning), a failing command (an error) and an optional source column (an error).
 */
using System;
using System.IO;
using Xunit;
using Zensaro.Common.Data.Configurations;
using Zensaro.WorkflowFramework;

namespace ExecutionSDK.Tests
{
    public class RefModelGenerationTests
    {
        /// <summary>
        /// A reference-model input whose CEL files state the genders given, and whose job file holds the command line.
        /// </summary>
        private static CytoInputParameters RefModelInput(TestFolder folder, string commandLine, params string[] genders)
        {
            CytoInputParameters input = folder.Input("refmodel.wfs");
            input.RefModelFile = "new.REF_MODEL";
            input.AssayType = "CytoScan";
            // The column name and its ".CEL" extension together give the source data source
            // "CEL_LOCAL.CEL" that the tests assert.
            input.Table.Columns.Add(new InputColumn() { ColumnName = "CEL_LOCAL", Extensions = { ".CEL" } });
            for (int i = 0; i < genders.Length; i++)
            {
                // Sample i is written as "sample" + i + ".CEL", while the row stores the path
                // without the extension; the second sample is sample1.CEL.
                string cel = Path.Combine(folder.Root, "sample" + i);
                folder.Write(cel + ".CEL", "cel data\n" + genders[i] + "\n");
                input.Table.Rows.Add(new InputRow() { { "CEL_LOCAL", cel } });
            }
            // The job item refers to the job file only by name, so the command line must sit in
            // the library folder.
            folder.Write(Path.Combine(folder.Library, "gender.job"), commandLine);
            input.PreWorkflowJobs.Add(new JobItem() { JobParams = "gender.job" });
            return input;
        }

        private static string CelGenderStub()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test output directory until a folder has stubs/cel-gender; the
            // stub must exist under one of its ancestors.
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "cel-gender")))
            {
                dir = dir.Parent;
            }
            // The result is a command line, "bash " followed by the stub path, which is written as
            // the job file's text.
            return "bash " + Path.Combine(dir.FullName, "stubs", "cel-gender");
        }

        [Fact]
        public void RefModelChecksGendersAndCreatesWorkflow()
        {
            using (TestFolder folder = new TestFolder())
            {
                CytoInputParameters input = RefModelInput(folder, CelGenderStub(), "gender=male", "gender=female");
                WCMCytoRefModelGeneration wcm = new WCMCytoRefModelGeneration();

                Assert.True(wcm.CreateWorkflow(input), wcm.ErrMsg);
                // Both CEL files carry a gender line, so no warning is expected.
                Assert.Empty(wcm.WarningMsg);
                string refModel = Path.Combine(input.WorkflowFolder, "new.REF_MODEL");
                Assert.Equal(refModel, wcm.WFStepParams.AptAnalysisParams["reference-output"]);
                Assert.Equal(refModel, wcm.WFStepParams.WorkflowParams["validateFile"]);
                Assert.Equal("CytoScan", wcm.WFStepParams.MetaData["target-prep-type"]);
                Assert.Equal("CEL_LOCAL.CEL", wcm.WFStepParams.SourceFilesDataSource);
                Assert.Equal(folder.Library, wcm.WFStepParams.OutputFolder);
            }
        }

        [Fact]
        public void GenderCheckProblems()
        {
            using (TestFolder folder = new TestFolder())
            {
                WCMCytoRefModelGeneration wcm = new WCMCytoRefModelGeneration();
                // The second file holds "no gender", yet creation still succeeds with exactly one
                // warning, and that warning names sample1.CEL.
                Assert.True(wcm.CreateWorkflow(RefModelInput(folder, CelGenderStub(), "gender=male", "no gender")), wcm.ErrMsg);
                string warning = Assert.Single(wcm.WarningMsg);
                Assert.Contains(Path.Combine(folder.Root, "sample1.CEL"), warning);

                wcm = new WCMCytoRefModelGeneration();
                // "false" is a command that always exits with status 1, so the gender job fails
                // and ErrMsg contains "failed".
                Assert.False(wcm.CreateWorkflow(RefModelInput(folder, "false", "gender=male")));
                Assert.Contains("failed", wcm.ErrMsg);

                CytoInputParameters input = RefModelInput(folder, CelGenderStub(), "gender=male");
                // Making the only CEL column optional leaves no column to supply source files.
                input.Table.Columns[0].IsOptional = true;
                wcm = new WCMCytoRefModelGeneration();
                Assert.False(wcm.CreateWorkflow(input));
                Assert.StartsWith("No input column holds the source files", wcm.ErrMsg);
            }
        }
    }
}
