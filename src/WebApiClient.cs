/*
 * Implements IApiClient over HTTP with no lasting connection. Each send makes one POST of the
 * bytes to baseAddress with a JSON content type. The response body is stored in receivedData, and
 * ReceiveAsync hands it out once and then clears it. ConnectAsync only records the address and
 * does one round trip, and CloseAsync only clears the flag.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;

namespace ObteDor.LanveVel.Engine.Network
{
    public class WebApiClient : IApiClient
    {
        private Uri baseAddress;
        /// <summary>
        /// Holds the last response body until ReceiveAsync takes it.
        /// </summary>
        private byte[] receivedData;

        public bool IsConnected { get; private set; }

        public string State => "Normal";

        public Task CloseAsync(object closingMessage = null, CancellationToken cancellationToken = default)
        {
            IsConnected = false;

            return Task.CompletedTask;
        }

        public async Task ConnectAsync(string connectionString, CancellationToken cancellationToken = default)
        {
            // An invalid connection string throws here, outside the try, so it is not wrapped.
            baseAddress = new Uri(connectionString);

            try
            {
                await this.SendInternalAsync(default);
                await this.ReceiveAsync();

                IsConnected = true;
            }
            catch (WebException ex)
            {
                IsConnected = false;
                // These HttpRequestException codes and a refused socket end the connect quietly
                // with IsConnected false, so callers must check the flag.
                if (ex.InnerException is HttpRequestException http &&
                    (http.HResult == -2147012867 || http.HResult == -2147467259))
                {
                    return;
                }

                if (ex.InnerException is SocketException socket && socket.ErrorCode == (int)SocketError.ConnectionRefused)
                {
                    return;
                }

                switch (ex.Status)
                {
                    // A protocol violation also returns quietly. Every other status is wrapped and
                    // rethrown.
                    case WebExceptionStatus.ServerProtocolViolation:
                        return;
                    default:
                        throw new ApiClientException("Unexpected connect failed: " + ex.ToString(), ex);
                }
            }
            catch (Exception ex)
            {
                throw new ApiClientException("error get remote content", ex);
            }
        }

        public void Dispose()
        {
        }

        public Task<byte[]> ReceiveAsync(CancellationToken cancellationToken = default)
        {
            var data = this.receivedData;

            // Clearing the field means a second receive with no send in between returns null.
            this.receivedData = null;

            return Task.FromResult(data);
        }

        public async Task SendAsync(ArraySegment<byte> buffer, CancellationToken cancellationToken = default)
        {
            try
            {
                await this.SendInternalAsync(buffer);
            }
            catch (WebException ex)
            {
                // Only a WebException marks the client as disconnected. Other failures are wrapped
                // but leave the flag as it was.
                IsConnected = false;
                throw new ApiClientException("cannot connect to remote", ex);
            }
            catch (Exception ex)
            {
                throw new ApiClientException("error get remote content", ex);
            }
        }

        private async Task SendInternalAsync(ArraySegment<byte> buffer)
        {
            // A new WebClient is created for each request and disposed afterwards.
            using (var wc = new WebClient())
            {
                wc.Headers[HttpRequestHeader.ContentType] = "application/json";

                // UploadDataTaskAsync sends the bytes as a POST and returns the response body.
                this.receivedData = await wc.UploadDataTaskAsync(this.baseAddress, buffer.ToArray());
            }
        }
    }
}
