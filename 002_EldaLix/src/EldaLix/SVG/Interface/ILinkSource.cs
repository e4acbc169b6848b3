namespace EldaLix.SVG.Interface
{
    /// <summary>
    /// An item that brings in another style sheet by its location.
    /// </summary>
    internal interface ILinkSource
    {
    }
}
