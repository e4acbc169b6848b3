namespace ReferenceModel
{
    /// <summary>
    /// A reference to one style sheet, either linked by an element or loaded from a location.
    /// The items parsed from a sheet keep the reference they came from.
    /// </summary>
    internal interface IReference
    {
    }
}
