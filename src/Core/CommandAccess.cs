/*
 * Grants command access only when both inWorld and adminOrHost are true.
 */
namespace Offliner.Core
{
    public static class CommandAccess
    {
        public static bool Allowed(bool inWorld, bool adminOrHost)
        {
            return inWorld && adminOrHost;
        }
    }
}
