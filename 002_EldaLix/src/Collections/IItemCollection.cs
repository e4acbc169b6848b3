/*
 * Describes an indexed, countable set of CollectionItem values that can render itself into a
 * RenderContext, drawing on a supplied ValueCollection.
 */
using Headers.Parsing;
using ReferenceModel;

namespace Collections
{
    internal interface IItemCollection
    {
        int Count { get; }

        CollectionItem GetItem(int index);

        void Render(RenderContext context, ValueCollection values);
    }
}
