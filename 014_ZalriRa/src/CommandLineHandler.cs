/*
 * Scans the arguments left to right; -background and -sendtoapplication, in any letter case, each
 * pass the following argument to Globals as an image path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ZalriRa
{
    public class CommandLineHandler : ICommandLineHandler
    {
        public void Execute(string[] commandLineArgs)
        {
            var args = new List<string>(commandLineArgs);
            while (0 < args.Count)
            {
                switch (args[0].ToLowerInvariant())
                {
                    case "-background":
                        Globals.CopyImageFileToApplicationDataFolder(args[1]);
                        break;
                    case "-sendtoapplication":
                        Globals.CopyImageToApplicationDataFolder(args[1]);
                        break;
                }
                // Removing one item per pass means the path after a switch comes up next as
                // args[0] and falls through the switch.
                args.RemoveAt(0);
            }
        }
    }
}
