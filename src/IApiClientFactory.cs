/*
 * Produces IApiClient instances and is itself disposable, like the clients it produces.
 */
using System;

namespace ObteDor.LanveVel.Engine.Network
{
    public interface IApiClientFactory : IDisposable
    {
        IApiClient Produce();
    }
}
