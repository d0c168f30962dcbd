// Start with the stand-in unit: hands the stand-in device list (AuroraStandIn.cs) to AuroraDevice,
// then runs the real MILANOR.Program.Main. Argument: the stand-in's file (default ./aurora.txt).
using System;
using System.IO;
using System.Reflection;
using MILANOR;

namespace AuroraStandIn
{
    static class Start
    {
        [STAThread]
        static void Main(string[] args)
        {
            string file = Path.GetFullPath(args.Length > 0 ? args[0] : "aurora.txt");
            AuroraDevice.Devices = new StandInList(file);
            Console.WriteLine("stand-in unit: " + file + (File.Exists(file) ? " (plugged in)" : " (create it to plug in)"));
            MethodInfo main = typeof(AuroraDevice).Assembly.GetType("MILANOR.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            main.Invoke(null, null);
        }
    }
}
