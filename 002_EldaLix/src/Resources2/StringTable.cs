namespace Resources2
{
    /// <summary>
    /// The code's own hidden-string table. Its data is not part of the sources, so every
    /// literal is a neutral placeholder made from its number alone.
    /// </summary>
    internal static class StringTable
    {
        /// <summary>
        /// Returns the placeholder of literal <paramref name="id"/>.
        /// </summary>
        internal static string GetLiteral(int id)
        {
            return "_" + id;
        }
    }
}
