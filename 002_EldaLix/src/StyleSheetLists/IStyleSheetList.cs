namespace StyleSheetLists
{
    /// <summary>
    /// The style sheets linked into a document, in the order they apply.
    /// </summary>
    internal interface IStyleSheetList
    {
    }
}
