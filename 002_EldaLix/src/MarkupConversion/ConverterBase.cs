namespace MarkupConversion
{
    /// <summary>
    /// Base of the markup converters that turn source text into HTML.
    /// </summary>
    internal abstract class ConverterBase
    {
        protected ConverterBase()
        {
        }
    }
}
