using System;

namespace ObteDor.LanveVel.Engine.Network
{
    /// <summary>
    /// Thrown when a client cannot reach the server or the server fails.
    /// </summary>
    public class ApiClientException : Exception
    {
        public ApiClientException(string message)
            : base(message)
        {
        }

        public ApiClientException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
