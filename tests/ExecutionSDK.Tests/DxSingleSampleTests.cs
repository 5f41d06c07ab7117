/*
 * Tests that the Dx single-sample workflow checks its library support files before it builds a
 * workflow. DxInput writes two support files and an AFV file that lists each one's MD5. It then
 * builds a SQLite workflow-script database from the schema script and keeps only the SupportFiles
 * rows the caller names. The success test checks the step parameters and the saved settings, then
 * reruns with empty ParamValues. The failure test makes one library problem at a time and checks
 * ErrMsg from a fresh WCMCytoDxSingleSample for each: a missing row, a deleted file, a changed
 * file and a script that is not a database.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Data.Sqlite;
using Xunit;
using Zensaro.Common.Data.Configurations;
using Zensaro.WorkflowFramework;

namespace ExecutionSDK.Tests
{
    public class DxSingleSampleTests
    {
        /// <summary>
        /// A library with the NAGA and HV regions files, an AFV file that lists both, and a database that names the support files.
        /// </summary>
        private static CytoInputParameters DxInput(TestFolder folder, params string[] supportFileTypes)
        {
            // Each returned path is hashed just below, so the AFV file records the hash of exactly
            // these bytes; any later change to a file makes its hash differ.
            string naga = folder.Write(Path.Combine(folder.Library, "na.db"), "genomic annotation");
            string hv = folder.Write(Path.Combine(folder.Library, "hv.bed"), "chr1\t1\t100");
            // Each AFV line after the header is a file name, a tab and its uppercase hex MD5, for
            // example "hv.bed\t" followed by 32 hex digits.
            folder.Write(Path.Combine(folder.Library, "lib.afv"), "#AFV 1.0\nna.db\t" + Md5(naga) + "\nhv.bed\t" + Md5(hv) + "\n");

            string db = Path.Combine(folder.Root, "dx.wfs");
            // LibraryProblemsStopTheWorkflow calls DxInput several times on one folder, so the
            // database from an earlier call is removed and the schema runs on a new file;
            // File.Delete does nothing when the file is absent.
            File.Delete(db);
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + db))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                // The schema script comes from the test output directory, and the INSERT is
                // appended so one ExecuteNonQuery creates the tables and adds all three rows.
                command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Common", "Interfaces", "Data", "WorkflowScript.sql"))
                    + "INSERT INTO SupportFiles VALUES ('AFV', 'lib.afv'), ('NAGA', 'na.db'), ('HV_REGIONS', 'hv.bed');";
                command.ExecuteNonQuery();
                // The kept types become a NOT IN list; for example, passing "AFV" and "NAGA" gives
                // NOT IN ('AFV', 'NAGA'), which deletes the HV_REGIONS row.
                command.CommandText = "DELETE FROM SupportFiles WHERE FileType NOT IN ('" + string.Join("', '", supportFileTypes) + "')";
                command.ExecuteNonQuery();
            }
            // Pooled connections can keep the database file open, which would block the
            // File.Delete in a later call and the folder delete in Dispose.
            SqliteConnection.ClearAllPools();

            CytoInputParameters input = folder.Input(db);
            // These two values are expected back in the settings saved under dx.wfs.
            input.ParamValues[IxmelorResource.UserSettingCytoRegionsFileKey] = "regions.bed";
            input.ParamValues[IxmelorResource.UserSettingOverlapMapFileKey] = "overlap.map";
            return input;
        }

        /// <summary>
        /// Returns the uppercase hex MD5 of the file's bytes, in the same form that the AFV lines
        /// use.
        /// </summary>
        private static string Md5(string path)
        {
            return Convert.ToHexString(MD5.HashData(File.ReadAllBytes(path)));
        }

        [Fact]
        public void DxSingleSampleVerifiesLibraryAndCreatesWorkflow()
        {
            using (TestFolder folder = new TestFolder())
            {
                CytoInputParameters input = DxInput(folder, "AFV", "NAGA", "HV_REGIONS");
                WCMCytoDxSingleSample wcm = new WCMCytoDxSingleSample();

                // ErrMsg is passed as the assertion message, so a failed creation shows why it
                // failed.
                Assert.True(wcm.CreateWorkflow(input), wcm.ErrMsg);
                Assert.Equal("na.db", wcm.WFStepParams.MetaData["anno-univ-file"]);
                Assert.Equal("hv.bed", wcm.WFStepParams.MetaData["hv_region_file"]);
                // The metadata holds bare file names, but the browser annotation parameter holds
                // the full path joined under LibraryPath.
                Assert.Equal(Path.Combine(folder.Library, "na.db"), wcm.WFStepParams.WorkflowParams[IxmelorResource.WFBrowserAnnotationFileKey]);
                Assert.Equal("CEL_LOCAL.CEL", wcm.WFStepParams.SourceFilesDataSource);
                var saved = folder.SavedSettings(input)["dx.wfs"];
                Assert.Equal("regions.bed", saved[IxmelorResource.UserSettingCytoRegionsFileKey]);
                Assert.Equal("overlap.map", saved[IxmelorResource.UserSettingOverlapMapFileKey]);

                // Clearing ParamValues removes the overlap map key, so the second run on a new
                // instance must leave it out of WorkflowParams.
                input.ParamValues.Clear();
                wcm = new WCMCytoDxSingleSample();
                Assert.True(wcm.CreateWorkflow(input), wcm.ErrMsg);
                Assert.False(wcm.WFStepParams.WorkflowParams.ContainsKey(IxmelorResource.UserSettingOverlapMapFileKey));
            }
        }

        [Fact]
        public void LibraryProblemsStopTheWorkflow()
        {
            using (TestFolder folder = new TestFolder())
            {
                WCMCytoDxSingleSample wcm = new WCMCytoDxSingleSample();
                // With the HV_REGIONS row deleted, creation fails and the message ends with "HV
                // Region".
                Assert.False(wcm.CreateWorkflow(DxInput(folder, "AFV", "NAGA")));
                Assert.Equal("The workflow could not be created.  HV Region", wcm.ErrMsg);

                CytoInputParameters input = DxInput(folder, "AFV", "NAGA", "HV_REGIONS");
                // The file is deleted after the AFV and the database are written, so both still
                // list na.db.
                File.Delete(Path.Combine(folder.Library, "na.db"));
                wcm = new WCMCytoDxSingleSample();
                Assert.False(wcm.CreateWorkflow(input));
                Assert.Equal("The workflow could not be created.  A required file could not be found: " + Path.Combine(folder.Library, "na.db"), wcm.ErrMsg);

                input = DxInput(folder, "AFV", "NAGA", "HV_REGIONS");
                // Appending text changes only hv.bed's hash; the next assertions expect the
                // message to name hv.bed and not na.db.
                File.AppendAllText(Path.Combine(folder.Library, "hv.bed"), "changed");
                wcm = new WCMCytoDxSingleSample();
                Assert.False(wcm.CreateWorkflow(input));
                Assert.Contains("doesn't match one specified.  Contact Zensaro support, for a reconfigured version of this file.  The file is hv.bed", wcm.ErrMsg);
                Assert.DoesNotContain("na.db", wcm.ErrMsg);

                // The same input is reused, but its script is now a plain text file, so creation
                // fails with the configuration-file message.
                input.WorkflowScript = folder.Write(Path.Combine(folder.Root, "text.wfs"), "not a database");
                wcm = new WCMCytoDxSingleSample();
                Assert.False(wcm.CreateWorkflow(input));
                Assert.Equal("The workflow could not be created.  A problem was detected with the configuration file for this analysis.", wcm.ErrMsg);
            }
        }
    }
}
