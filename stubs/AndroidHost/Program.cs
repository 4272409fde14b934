// Stand-in for a phone running DalleNo: starts the web API stand-in (stubs/WebApis) on 127.0.0.1, points the app's
// API address setting at it, and runs the app in a process of its own, as Android does: started from its launcher
// activity with one widget on the home screen, its widget's alarms sent when due, the user's actions read from the input
// until that closes. When the app ends its process (Runtime.Exit), a new process of it starts with what the phone kept:
// the activity it asked for, its widget, its alarms (and its data, in ANDROID_DATA_DIR).
// Start: dotnet run --project stubs/AndroidHost [-- <port>]
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DalleNo.ExternalAPIs;

namespace AndroidHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length > 1 && args[0] == "--app-process") { RunApp(args[1], args.Length > 2 ? args[2] : null); return; }
            int port = args.Length > 0 ? int.Parse(args[0]) : FreePort();
            using var server = WebApis.Server.Start(port);
            Environment.SetEnvironmentVariable(ApiBase.Variable, "http://127.0.0.1:" + port);
            Console.WriteLine("web APIs: http://127.0.0.1:" + port + "/");
            var input = new BlockingCollection<string>();
            new Thread(() => { for (string line; (line = Console.ReadLine()) != null;) input.Add(line); input.CompleteAdding(); }) { IsBackground = true }.Start();
            string restore = null, unsent = null;
            while (true)
            {
                var state = Path.Combine(Path.GetTempPath(), "dalleno-process-" + Guid.NewGuid().ToString("N") + ".json");
                using var app = AppProcess(state, restore);
                while (!app.HasExited)
                {
                    if (unsent == null && !input.TryTake(out unsent, 100))
                    {
                        if (input.IsCompleted) { app.StandardInput.Close(); app.WaitForExit(); }
                        continue;
                    }
                    try { app.StandardInput.WriteLine(unsent); app.StandardInput.Flush(); unsent = null; }
                    catch (IOException) { } // the process has ended: the line goes to the next one
                }
                if (restore != null) File.Delete(restore);
                if (!File.Exists(state)) return;
                restore = state;
            }
        }

        /// <summary>A new process of the app, on this program: with the phone's state its last process left, else from the launcher.</summary>
        static Process AppProcess(string state, string restore)
        {
            var info = new ProcessStartInfo(Environment.ProcessPath) { UseShellExecute = false, RedirectStandardInput = true };
            if (Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet") info.ArgumentList.Add(typeof(Program).Assembly.Location);
            foreach (var arg in new[] { "--app-process", state, restore }) if (arg != null) info.ArgumentList.Add(arg);
            return Process.Start(info);
        }

        /// <summary>The app's process: the phone runs the app until the input closes, or until the app ends the process, leaving
        /// the phone's state in the file for the next one.</summary>
        static void RunApp(string state, string restore)
        {
            using var phone = new Phone(typeof(DalleNo.Droid.MainActivity).Assembly, Console.Out);
            phone.ExitProcess = kept => { File.WriteAllText(state, kept); Environment.Exit(0); };
            phone.Start();
            if (restore != null) phone.Restore(File.ReadAllText(restore));
            else { phone.Launch(); phone.PlaceWidget(); }
            using var alarms = new Timer(_ => phone.FireDueAlarms(), null, 1000, 60000);
            for (string line; (line = Console.ReadLine()) != null;) phone.Command(line);
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
