// Stand-in for a phone running DalleNo: starts the web API stand-in (stubs/WebApis) on 127.0.0.1, points the app's
// API address setting at it, starts the app from its launcher activity with one widget on the home screen, sends the
// widget's alarms when due, and reads the user's actions from its input until that closes.
// Start: dotnet run --project stubs/AndroidHost [-- <port>]
using System;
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
            int port = args.Length > 0 ? int.Parse(args[0]) : FreePort();
            using var server = WebApis.Server.Start(port);
            Environment.SetEnvironmentVariable(ApiBase.Variable, "http://127.0.0.1:" + port);
            Console.WriteLine("web APIs: http://127.0.0.1:" + port + "/");
            using var phone = new Phone(typeof(DalleNo.Droid.MainActivity).Assembly, Console.Out);
            phone.Start();
            phone.Launch();
            phone.PlaceWidget();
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
