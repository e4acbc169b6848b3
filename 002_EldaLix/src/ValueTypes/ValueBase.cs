namespace ValueTypes
{
    /// <summary>
    /// Common base of the parsed numeric style values; each derived value parses its own text and
    /// exposes the result as a float.
    /// </summary>
    internal abstract class ValueBase
    {
        protected ValueBase()
        {
        }
    }
}
