/*
 * Starts a separate dotnet process serving JSON-RPC on a loopback port, exposes its root URL, and
 * kills it on Dispose.
 */
using System;
using System.Diagnostics;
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
            // Binding port 0 gets a free port from the OS, and stopping releases it for the child.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Address = $"http://127.0.0.1:{port}/";
            var start = new ProcessStartInfo("dotnet", $"\"{AppContext.BaseDirectory}StubServer.dll\" {port}") { RedirectStandardOutput = true };
            process = Process.Start(start);
            // Waits for the child's first output line, which it prints once it is listening.
            process.StandardOutput.ReadLine();
        }

        public string Address { get; }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
