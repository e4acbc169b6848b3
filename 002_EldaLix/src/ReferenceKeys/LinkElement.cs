namespace ReferenceKeys
{
    /// <summary>
    /// An element that links a style sheet into its document, such as a style element. The sheet's
    /// location, title and media come from its attributes and its content from its text.
    /// </summary>
    internal interface LinkElement
    {
        /// <summary>
        /// Gets the value of the named attribute, or an empty string when it is absent.
        /// </summary>
        string GetAttribute(string name);

        /// <summary>
        /// Gets the base URI that relative locations resolve against.
        /// </summary>
        string BaseURI { get; }

        /// <summary>
        /// Gets the text content of the element, which is the style sheet text itself.
        /// </summary>
        string InnerText { get; }
    }
}
