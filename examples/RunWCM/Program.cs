using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using Zensaro.Common.Data.Configurations;
using Zensaro.WorkflowFramework;

namespace RunWCM
{
    /// <summary>
    /// Does the execution engine's part: creates the WCM named in the input file by its class name,
    /// hands it the input parameters and asks it to create the workflow.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The input file: the WCM's class name and its input parameters.
        /// </summary>
        public class EngineInput
        {
            /// <summary>
            /// The WCM's class name.
            /// </summary>
            public string WCM { get; set; }

            /// <summary>
            /// The workflow input parameters.
            /// </summary>
            public CytoInputParameters Input { get; set; }
        }

        /// <summary>
        /// Run the WCM named in the input file given as the only argument.
        /// </summary>
        /// <param name="args">the input file</param>
        /// <returns>0 if the workflow was created</returns>
        public static int Main(string[] args)
        {
            JsonSerializerOptions options = new JsonSerializerOptions() { WriteIndented = true };
            options.Converters.Add(new JsonStringEnumConverter());
            EngineInput input = JsonSerializer.Deserialize<EngineInput>(File.ReadAllText(args[0]), options);

            Type wcmType = typeof(WorkflowCreationManager).Assembly.GetType("Zensaro.WorkflowFramework." + input.WCM, true);
            WorkflowCreationManager wcm = (WorkflowCreationManager)Activator.CreateInstance(wcmType);
            bool created = wcm.CreateWorkflow(input.Input);

            Console.WriteLine(created ? "Workflow created." : "Workflow not created.");
            if (!string.IsNullOrEmpty(wcm.ErrMsg))
            {
                Console.WriteLine("ErrMsg: " + wcm.ErrMsg);
            }
            foreach (string warning in wcm.WarningMsg)
            {
                Console.WriteLine("Warning: " + warning);
            }
            Console.WriteLine(JsonSerializer.Serialize(wcm.WFStepParams, options));
            return created ? 0 : 1;
        }
    }
}
