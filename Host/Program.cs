// The start program: loads build scene 0 (or the scene named) and reads the player's typed commands.
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string script = null, scene = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--script" && i + 1 < args.Length) script = args[++i];
                else scene = args[i];
            }
            var host = new GameHost();
            host.Output = Console.Out;
            host.Start(scene);
            using (var input = script != null ? File.OpenText(script) : Console.In)
            {
                string line;
                while (!host.Quit && (line = input.ReadLine()) != null) host.Run(line);
            }
            return 0;
        }
    }
}
