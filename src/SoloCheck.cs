/*
 * Reports whether the local client is alone on a server; returns false while no ZNet instance
 * exists.
 */
using Offliner.Core;

namespace Offliner
{
    internal static class SoloCheck
    {
        public static bool IsAloneOnServer()
        {
            var net = ZNet.instance;
            if (net == null) return false;
            return SoloRules.CountsAsAlone(net.IsServer(), net.GetPlayerList().Count);
        }
    }
}
