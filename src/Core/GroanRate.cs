namespace Offliner.Core
{
    /// <summary>
    /// How often the Draugr groans: not at all, every so often, or frequently.
    /// </summary>
    public enum GroanRate
    {
        /// <summary>
        /// The zero value, so a default Stage reports no groans.
        /// </summary>
        None,
        Occasional,
        Frequent,
    }
}
