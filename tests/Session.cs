using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using Host;
using zalsafen;
using Xunit;

// The plug-in and the runtime stand-in keep their state in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace zalsafen.Tests
{
    /// <summary>
    /// The plug-in started in the host stand-in on a copy of its sample data, driven by the host's
    /// own lines.
    /// </summary>
    public sealed class Session : IDisposable
    {
        private readonly StringWriter output = new StringWriter();
        private readonly PageHost host;

        public Session(Action<string> prepare = null, string ieSize = "1024.768")
        {
            Folder = Directory.CreateTempSubdirectory("zalsafen").FullName;
            string data = Path.Combine(RepositoryRoot(), "stubs", "Host", "data");
            foreach (string file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(Folder, Path.GetRelativePath(data, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            if (prepare != null)
            {
                prepare(Folder);
            }
            // A plug-in started earlier in this process may have left edit mode on.
            AnimationsHelper.IsShakingItems = false;
            AnimationsHelper.ShakingItems = null;
            host = new PageHost(Folder, ieSize, output);
            host.Start();
        }

        public string Folder { get; }
        public string Settings { get { return File.ReadAllText(Path.Combine(Folder, "settings.xml")); } }

        /// <summary>Runs the lines and returns what the host printed for them.</summary>
        public string Run(params string[] lines)
        {
            int start = output.GetStringBuilder().Length;
            foreach (string line in lines)
            {
                host.Execute(line);
            }
            return output.ToString().Substring(start);
        }

        /// <summary>The page manager's loading ends, so that the buttons take clicks.</summary>
        public Session Loaded()
        {
            Run("MfcCommand3 HideLoading");
            return this;
        }

        public static ButtonItem Button(string title)
        {
            return new[] { MainPage.pageMgrDesktop, MainPage.pageMgrApp }
                .SelectMany(m => m.PageContainer.Children.Cast<ItemsPage>().SelectMany(p => p.ListItems).Concat(m.BindBottomBar.ListItems))
                .Single(b => b.ItemText == title);
        }

        /// <summary>"x y" of the button's centre on the root.</summary>
        public static string At(ButtonItem item, double dx = 0, double dy = 0)
        {
            Rect rc = UtilAPI.GetRcToMainPage(item);
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}", rc.X + rc.Width / 2 + dx, rc.Y + rc.Height / 2 + dy);
        }

        /// <summary>A press held until edit mode starts, then released.</summary>
        public string LongPress(ButtonItem item)
        {
            return Run("down " + At(item), "wait 1000", "up " + At(item));
        }

        /// <summary>
        /// A long press on the button, then a drag of its centre through the points (x, y, x, y, …)
        /// in steps of a few pixels, and the release at the last one.
        /// </summary>
        public string Drag(ButtonItem item, params double[] path)
        {
            Rect rc = UtilAPI.GetRcToMainPage(item);
            double x = rc.X + rc.Width / 2, y = rc.Y + rc.Height / 2;
            List<string> lines = new List<string> { "down " + At(item), "wait 1000" };
            for (int p = 0; p < path.Length; p += 2)
            {
                int steps = (int)Math.Ceiling(Math.Max(Math.Abs(path[p] - x), Math.Abs(path[p + 1] - y)) / 8) + 1;
                for (int i = 1; i <= steps; i++)
                {
                    lines.Add(string.Format(CultureInfo.InvariantCulture, "move {0} {1}", x + (path[p] - x) * i / steps, y + (path[p + 1] - y) * i / steps));
                }
                x = path[p];
                y = path[p + 1];
            }
            lines.Add(string.Format(CultureInfo.InvariantCulture, "up {0} {1}", x, y));
            return Run(lines.ToArray());
        }

        /// <summary>Each mode's pages and bottom bar, as titles: "a b | c ; bar: d e".</summary>
        public static string Layout(PageManager mgr)
        {
            return string.Join(" | ", mgr.PageContainer.Children.Cast<ItemsPage>().Select(p => string.Join(" ", p.ListItems.Select(b => b.ItemText))))
                + " ; bar: " + string.Join(" ", mgr.BindBottomBar.ListItems.Select(b => b.ItemText));
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        private static string RepositoryRoot()
        {
            string folder = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(folder, "stubs", "Host", "data")))
            {
                folder = Path.GetDirectoryName(folder);
            }
            return folder;
        }
    }
}
