// Stand-in for the host program and its web page. It starts zalsafen.App as the plug-in host does,
// answers the page functions SLCommand, SLCommand2 and SLCommand3 from a data folder, and turns
// typed lines into calls of LUNA_SL_APP's scriptable methods, mouse input, clock time and a look
// at the screen.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Silverlight;

namespace Host
{
    public class PageHost
    {
        private readonly string dataFolder;
        private readonly string ieSize;
        private readonly TextWriter output;
        private string themeId;

        /// <summary>
        /// dataFolder holds settings.xml, colors.txt, and per app its info file and icon
        /// (folder.xml, folder.png); ieSize is the window size, "W.H".
        /// </summary>
        public PageHost(string dataFolder, string ieSize, TextWriter output)
        {
            this.dataFolder = dataFolder;
            this.ieSize = ieSize;
            this.output = output;
        }

        private string SettingsFile
        {
            get { return Path.Combine(dataFolder, "settings.xml"); }
        }

        public void Start()
        {
            PluginHost.Reset(output.WriteLine);
            PluginHost.PageFolder = dataFolder;
            foreach (string name in new[] { "SLCommand", "SLCommand2", "SLCommand3" })
            {
                PluginHost.SetPageFunction(name, Answer);
            }
            themeId = XDocument.Load(SettingsFile).Descendants("ThemeId").First().Value;
            Run(delegate { PluginHost.Start(new zalsafen.App()); });
        }

        /// <summary>
        /// MfcCommand a | MfcCommand2 a b | MfcCommand3 a b c | MfcCommand4 a b c d | down X Y |
        /// move X Y | up X Y | wait MS | show. A word in double quotes may hold spaces; missing
        /// arguments of an MfcCommand are empty. Queued dispatcher work runs after each line.
        /// </summary>
        public void Execute(string line)
        {
            string[] words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Cast<Match>()
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
            if (words.Length == 0)
            {
                return;
            }
            string[] rest = words.Skip(1).ToArray();
            Run(delegate
            {
                switch (words[0])
                {
                    case "MfcCommand":
                    case "MfcCommand2":
                    case "MfcCommand3":
                    case "MfcCommand4":
                        int count = words[0] == "MfcCommand" ? 1 : words[0][10] - '0';
                        object[] args = Enumerable.Range(0, count).Select(i => i < rest.Length ? rest[i] : "").ToArray<object>();
                        // The host sets the theme, so it answers the colours of that theme from now on.
                        if ((string)args[0] == "SetSlTheme")
                        {
                            themeId = (string)args[1];
                        }
                        object reply = PluginHost.CallScriptable("LUNA_SL_APP", words[0], args);
                        output.WriteLine("reply: " + (reply ?? "(null)"));
                        break;
                    case "down":
                        PluginHost.MouseLeftButtonDown(Number(rest[0]), Number(rest[1]));
                        break;
                    case "move":
                        PluginHost.MouseMove(Number(rest[0]), Number(rest[1]));
                        break;
                    case "up":
                        PluginHost.MouseLeftButtonUp(Number(rest[0]), Number(rest[1]));
                        break;
                    case "wait":
                        PluginHost.Advance(Number(rest[0]));
                        break;
                    case "show":
                        output.Write(PluginHost.DescribeScreen());
                        break;
                    default:
                        output.WriteLine("unknown line: " + line);
                        break;
                }
                PluginHost.Advance(0);
            });
        }

        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                output.WriteLine("error: " + ex.GetType().Name + ": " + ex.Message);
            }
        }

        private static double Number(string word)
        {
            return double.Parse(word, CultureInfo.InvariantCulture);
        }

        /// <summary>The page functions: the first argument names the command.</summary>
        private object Answer(object[] args)
        {
            string[] words = args.Select(a => (string)a).ToArray();
            switch (words[0])
            {
                case "SLGetSettings":
                    return File.ReadAllText(SettingsFile);
                case "SLGetIeSize":
                    return ieSize;
                case "SLGetAppInfo":
                    return AppInfo(words[1]);
                case "SLGetImageSize":
                    return ImageSize(words[1]);
                case "SLGetColorById":
                    return File.ReadLines(Path.Combine(dataFolder, "colors.txt"))
                        .Select(l => l.Split(' ')).Where(f => f.Length == 3 && f[0] == themeId && f[1] == words[1])
                        .Select(f => f[2]).FirstOrDefault() ?? "0.0.0";
                case "SaveSettings":
                    File.WriteAllText(SettingsFile, words[1]);
                    output.WriteLine("SaveSettings: settings.xml rewritten");
                    return null;
                case "UpdateAppInfo":
                    XDocument info = XDocument.Load(Path.Combine(dataFolder, words[1]));
                    info.Root.Element("Path").Value = words[2];
                    info.Save(Path.Combine(dataFolder, words[1]));
                    break;
            }
            // RunApp, RemoveItem and the rest are shown as received.
            output.WriteLine(string.Join(" ", words));
            return null;
        }

        /// <summary>
        /// Type, path and command from the app's info file, as three fields, each after its length
        /// in four digits (what PelrevoSettings.AnalyzeAppInfo reads); "" when there is no file.
        /// </summary>
        private string AppInfo(string folder)
        {
            string file = Path.Combine(dataFolder, folder + ".xml");
            if (!File.Exists(file))
            {
                return "";
            }
            XElement info = XDocument.Load(file).Root;
            return string.Concat(new[] { "Type", "Path", "Command" }.Select(name => (string)info.Element(name) ?? "")
                .Select(field => field.Length.ToString("D4") + field));
        }

        /// <summary>"W.H" from the PNG's header, "0.0" when there is no such file.</summary>
        private string ImageSize(string path)
        {
            string file = Path.Combine(dataFolder, path);
            if (!File.Exists(file))
            {
                return "0.0";
            }
            byte[] header = new byte[24];
            using (FileStream stream = File.OpenRead(file))
            {
                stream.ReadExactly(header, 0, 24);
            }
            return ((header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19]) + "."
                + ((header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23]);
        }
    }
}
