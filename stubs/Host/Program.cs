// Stand-in for the host IDE: the command line that creates and compiles documents through the plug-in.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.CompactRio.FunctionalSafety.Common;
using NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.SourceModel;
using NationalInstruments.SourceModel;

namespace FunctionalSafety.Host
{
    public static class Program
    {
        private const string Usage =
            "usage: Host new FILE.fsp [9350|9351]\n" +
            "       Host compile FILE.fsp [OUTDIR]";

        public static async Task<int> Main(string[] args)
        {
            if (args.Length >= 2 && args.Length <= 3 && args[0] == "new")
            {
                return New(args[1], args.Length == 3 ? args[2] : "9350");
            }

            if (args.Length >= 2 && args.Length <= 3 && args[0] == "compile")
            {
                return await CompileAsync(args[1], args.Length == 3 ? args[2] : null);
            }

            Console.Error.WriteLine(Usage);
            return 2;
        }

        private static int New(string path, string moduleNumber)
        {
            if (!ModuleCapabilities.Modules.Values.Any(m => m.ModuleNumber == moduleNumber))
            {
                Console.Error.WriteLine("unknown module number: " + moduleNumber);
                Console.Error.WriteLine(Usage);
                return 2;
            }

            var folder = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!Directory.Exists(folder))
            {
                Console.Error.WriteLine("no such folder: " + folder);
                return 1;
            }

            var host = new PluginHost();
            var definition = (FiniteStateMachineDefinition)host.CreateDocument();
            definition.SetModuleType(ModuleCapabilities.GetModuleTypeFromModuleNumberString(moduleNumber));
            host.Save(definition, path);
            Console.WriteLine("wrote " + path + ": " + ModuleCapabilities.GetModuleName(definition.Configuration.ModuleType) +
                ", state machines in use: " + string.Join(", ", definition.RootDiagramsInUse.Select(d => d.Name)));
            return 0;
        }

        private static async Task<int> CompileAsync(string path, string outputDirectory)
        {
            if (!File.Exists(path))
            {
                Console.Error.WriteLine("no such document: " + path);
                return 1;
            }

            var host = new PluginHost();
            var definition = (FiniteStateMachineDefinition)host.Load(path);
            host.Open(definition, path);
            outputDirectory = Path.GetFullPath(outputDirectory ?? Path.GetDirectoryName(Path.GetFullPath(path)));
            Directory.CreateDirectory(outputDirectory);
            var baseName = Path.GetFileNameWithoutExtension(path);
            var before = DateTime.UtcNow.AddSeconds(-1);

            var outcome = await host.CompileAsync(definition, outputDirectory, baseName);

            foreach (var file in Directory.GetFiles(outputDirectory, baseName + "*").Where(f => File.GetLastWriteTimeUtc(f) >= before).OrderBy(f => f))
            {
                Console.WriteLine("wrote " + file);
            }

            foreach (var message in outcome.Messages)
            {
                var attributes = string.Concat(message.Message.Attributes.Select(a => " [" + a.Key + " " + a.Value + "]"));
                Console.WriteLine(message.Message.Severity + ": " + host.MessageText(message.Message.Descriptor, message.Message.Attributes) + attributes + " on " + Describe(message.Element));
            }

            Console.WriteLine(outcome.Succeeded ? "compile succeeded" : "compile failed");
            return outcome.Succeeded ? 0 : 1;
        }

        private static string Describe(Element element)
        {
            var name = element?.GetType().GetProperty("Name")?.GetValue(element) as string;
            return element == null ? "(document)" : element.GetType().Name + (string.IsNullOrEmpty(name) ? string.Empty : " '" + name + "'");
        }
    }
}
