namespace Offliner.Core
{
    public static class SoloRules
    {
        // The singleplayer world is itself a "server", so the host check alone is not enough:
        // only a client on a server with exactly one connected player counts as solo.
        public static bool CountsAsAlone(bool isServer, int playersOnServer)
        {
            // A host never counts, and neither do zero or several players.
            return !isServer && playersOnServer == 1;
        }
    }
}
