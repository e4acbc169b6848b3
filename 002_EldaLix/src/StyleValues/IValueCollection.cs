namespace StyleValues
{
    /// <summary>
    /// A set of named style values, such as the declarations of a rule or the values collected
    /// for one element.
    /// </summary>
    internal interface IValueCollection
    {
    }
}
