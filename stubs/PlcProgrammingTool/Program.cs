// Stand-in for the PLC programming tool, a host program that cannot be had
// here. Cyrenia starts the tool with one of its scripts (Scripts/CreateProject.py,
// UpdateProject.py, OpenProject.py) and the script's arguments; the tool runs the script in its
// own scripting host. This stand-in does only the part Cyrenia reads back: it gives every device,
// network and remote of the integration files that has none an IntegrationGuid and writes the
// files back, writes the project file (a JSON record of what was integrated) and answers with an
// exit code: 0 when done, 1 (a generic error) otherwise.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IntegrationTools.CyreniaToMasterTool;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlcProgrammingTool
{
    public static class Program
    {
        private const int Done = 0;

        private const int GenericError = 1;

        public static int Main(string[] args)
        {
            try
            {
                // On Windows the script arguments come quoted as the caller wrote them; Mono's
                // launcher has already taken the single quotes off.
                var commandLine = Type.GetType("Mono.Runtime") == null ? Environment.CommandLine : string.Join(" ", args);
                var script = Regex.Match(commandLine, @"--runscript='?(?<path>.+?\.py)").Groups["path"].Value;
                var scriptArgs = Regex.Match(commandLine, @"--scriptargs:'?(?<args>.*?)'?(?=\s+--noUI|\s*$)").Groups["args"].Value;
                var values = Regex.Matches(scriptArgs, "\"(?<value>[^\"]*)\"|(?<value>\\S+)").Cast<Match>().Select(match => match.Groups["value"].Value).ToList();

                switch (Path.GetFileNameWithoutExtension(script))
                {
                    case "CreateProject":
                        // rack, profile, language, project folder, project file, project information
                        return Integrate(values[3], values[4], values[5], values[2].Replace("%", " "));
                    case "UpdateProject":
                        // rack, profile, project folder, project file, project information
                        return File.Exists(Path.Combine(values[2], values[3])) ? Integrate(values[2], values[3], values[4], null) : GenericError;
                    case "OpenProject":
                        return File.Exists(values.Single().Replace("%", " ")) ? Done : GenericError;
                    default:
                        return GenericError;
                }
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception);
                return GenericError;
            }
        }

        private static int Integrate(string projectFolder, string projectFile, string projectInformationPath, string language)
        {
            var information = JsonConvert.DeserializeObject<ProjectIntegration>(File.ReadAllText(projectInformationPath));
            var project = new JObject
            {
                ["Profile"] = information.Profile,
                ["Racks"] = new JArray(information.Racks),
                ["IsHalfCluster"] = information.IsHalfCluster,
            };

            var projectPath = Path.Combine(projectFolder, projectFile);
            if (language == null)
            {
                project["Language"] = JObject.Parse(File.ReadAllText(projectPath))["Language"];
            }
            else
            {
                project["Language"] = language;
            }

            foreach (var file in new[] { information.ModulesFilePath, information.NetsFilePath, information.RemotesFilePath, information.ModulesOfRemotesFilePath }.Where(File.Exists))
            {
                var items = JArray.Parse(File.ReadAllText(file));
                foreach (var item in items.Children<JObject>().Where(item => (Guid)item["IntegrationGuid"] == Guid.Empty))
                {
                    item["IntegrationGuid"] = Guid.NewGuid();
                }

                File.WriteAllText(file, items.ToString());
                project[Path.GetFileNameWithoutExtension(file).Split('_').Last()] = items;
            }

            foreach (var file in new[] { information.GVLsFilePath, information.POUsFilePath })
            {
                project[Path.GetFileNameWithoutExtension(file).Split('_').Last()] = JArray.Parse(File.ReadAllText(file));
            }

            File.WriteAllText(projectPath, project.ToString());
            return Done;
        }
    }
}
