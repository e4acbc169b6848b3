using ReferenceModel;

namespace Collections
{
    /// <summary>
    /// One item of a parsed style sheet: an at-rule or a rule, as held by an
    /// <see cref="IItemCollection"/>.
    /// </summary>
    internal interface CollectionItem
    {
        /// <summary>
        /// Gets the style sheet text of the item.
        /// </summary>
        string Text();

        /// <summary>
        /// Gets the nesting level of the item.
        /// </summary>
        byte Level();

        /// <summary>
        /// Gets the item that contains this one, or null at the top level.
        /// </summary>
        CollectionItem Parent();

        /// <summary>
        /// Gets the style sheet reference the item was parsed from.
        /// </summary>
        IReference Source();
    }
}
