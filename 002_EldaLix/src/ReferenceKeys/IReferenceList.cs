using StyleSheetLists;

namespace ReferenceKeys
{
    /// <summary>
    /// A style sheet list whose entries are style sheet references, added by location or by the
    /// element that links them.
    /// </summary>
    internal interface IReferenceList : IStyleSheetList
    {
    }
}
