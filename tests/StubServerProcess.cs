using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace ObteDor.LanveVel.Engine.Network.Tests
{
    /// <summary>
    /// Runs the stand-in server from stubs/ in its own process on a free port of 127.0.0.1.
    /// </summary>
    public sealed class StubServerProcess : IDisposable
    {
        private readonly Process process;

        public StubServerProcess()
        {
            Address = $"http://127.0.0.1:{FreePort()}/";
            var port = new Uri(Address).Port;
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "StubServer.dll")}\" {port}")
            {
                RedirectStandardOutput = true,
            });
            process.StandardOutput.ReadLine();
        }

        public string Address { get; }

        /// <summary>
        /// A port that nothing listens on once this returns.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
