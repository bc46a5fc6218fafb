using System;
using System.Threading;
using System.Threading.Tasks;

namespace ObteDor.LanveVel.Engine.Network
{
    /// <summary>
    /// A client that sends messages to a server and takes their replies.
    /// </summary>
    public interface IApiClient : IDisposable
    {
        bool IsConnected { get; }

        string State { get; }

        Task ConnectAsync(string connectionString, CancellationToken cancellationToken = default);

        Task SendAsync(ArraySegment<byte> buffer, CancellationToken cancellationToken = default);

        Task<byte[]> ReceiveAsync(CancellationToken cancellationToken = default);

        Task CloseAsync(object closingMessage = null, CancellationToken cancellationToken = default);
    }
}
