/*
 * True when any network interface is up, which does not prove the internet is reachable.
 */
using System.Net.NetworkInformation;

namespace Helpers
{
    public static class InternetConnectivity
    {
        public static bool IsInternetConnectionOn()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
