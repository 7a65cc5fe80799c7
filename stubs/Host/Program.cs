// Stand-in for the host program: starts the plug-in in its page (PageHost) and passes it the lines
// typed on standard input until the input ends.
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1 && !(args.Length == 3 && args[1] == "--size"))
            {
                Console.Error.WriteLine("usage: Host DATA_FOLDER [--size W.H]");
                return 2;
            }
            PageHost host = new PageHost(args[0], args.Length == 3 ? args[2] : "1024.768", Console.Out);
            host.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                host.Execute(line);
            }
            return 0;
        }
    }
}
