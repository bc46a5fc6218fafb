/*
 * Produce returns a new, unconnected WebApiClient on each call, and Dispose does nothing.
 */
namespace ObteDor.LanveVel.Engine.Network
{
    public class WebApiClientFactory : IApiClientFactory
    {
        public void Dispose()
        {
        }

        public IApiClient Produce()
        {
            return new WebApiClient();
        }
    }
}
