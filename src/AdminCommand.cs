using Jotunn.Entities;
using Offliner.Core;

namespace Offliner
{
    // Base class for world-admin console commands: the admin/host gate is applied here.
    internal abstract class AdminCommand : ConsoleCommand
    {
        protected abstract void RunAsAdmin(string[] args);

        /// <summary>
        /// Sealed so subclasses cannot bypass the gate.
        /// </summary>
        public sealed override void Run(string[] args)
        {
            var zn = ZNet.instance;
            // Checks zn for null before calling LocalPlayerIsAdminOrHost outside a world.
            if (!CommandAccess.Allowed(zn != null, zn != null && zn.LocalPlayerIsAdminOrHost()))
            {
                Console.instance.Print(Name + ": admin only.");
                return;
            }
            RunAsAdmin(args);
        }
    }
}
