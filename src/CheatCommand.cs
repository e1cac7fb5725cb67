namespace Offliner
{
    // Testing commands that only run with cheats enabled (IsCheat).
    internal abstract class CheatCommand : Jotunn.Entities.ConsoleCommand
    {
        protected abstract void RunCheat(string[] args);

        /// <summary>
        /// Sealed so every subclass stays cheat-gated; subclasses implement RunCheat instead.
        /// </summary>
        public sealed override bool IsCheat => true;

        public sealed override void Run(string[] args)
        {
            RunCheat(args);
        }
    }
}
