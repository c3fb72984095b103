using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace QuabeLio.Tests
{
    /// <summary>Starts the booking server stand-in and copies the Outlook stand-in with the add-in, as the tests share them.</summary>
    internal static class StandIns
    {
        public static string Bin(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name); }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The booking server stand-in on localhost:port, once it says it listens.</summary>
        public static Process StartServer(int port, string options)
        {
            var server = Process.Start(new ProcessStartInfo("mono", "\"" + Bin("BookingServer.exe") + "\" " + port + " " + options)
                { UseShellExecute = false, RedirectStandardOutput = true });
            Assert.Contains("listening", server.StandardOutput.ReadLine());
            return server;
        }

        /// <summary>Copies the Outlook stand-in with the add-in into folder, its SiteUrl on localhost:port; returns the folder.</summary>
        public static string CopyOutlook(string folder, int port, bool debugMode = false)
        {
            var app = Directory.CreateDirectory(folder).FullName;
            foreach (var file in Directory.GetFiles(Bin(""))) File.Copy(file, Path.Combine(app, Path.GetFileName(file)));
            File.WriteAllText(Path.Combine(app, "WelreDor.dll.config"), File.ReadAllText(Bin("WelreDor.dll.config"))
                .Replace(":2135/", ":" + port + "/").Replace("value=\"false\"", "value=\"" + debugMode.ToString().ToLower() + "\""));
            return app;
        }
    }
}
