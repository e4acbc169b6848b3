namespace EldaLix.Forms
{
    /// <summary>
    /// An editing command whose availability <see cref="VectorControl.ExecuteBehaviorPresent"/>
    /// reports.
    /// </summary>
    public enum Behavior
    {
        /// <summary>
        /// Move the selection up or down in the stacking order.
        /// </summary>
        AdjustLayer,
        /// <summary>
        /// Give the selected elements the same width or height.
        /// </summary>
        AdjustSize,
        /// <summary>
        /// Align the selected elements.
        /// </summary>
        AlignElements,
        /// <summary>
        /// Copy the selection to the clipboard.
        /// </summary>
        Copy,
        /// <summary>
        /// Copy the selection to the clipboard and delete it.
        /// </summary>
        Cut,
        /// <summary>
        /// Delete the selection.
        /// </summary>
        Delete,
        /// <summary>
        /// Space the selected elements evenly.
        /// </summary>
        Distriute,
        /// <summary>
        /// Group the selection.
        /// </summary>
        Group,
        /// <summary>
        /// Paste elements from the clipboard.
        /// </summary>
        Paste,
        /// <summary>
        /// Redo the last undone change.
        /// </summary>
        Redo,
        /// <summary>
        /// Select every element of the scene.
        /// </summary>
        SelectAll,
        /// <summary>
        /// Clear the selection.
        /// </summary>
        SelectNone,
        /// <summary>
        /// Transform the selection.
        /// </summary>
        Transform,
        /// <summary>
        /// Undo the last change.
        /// </summary>
        Undo,
        /// <summary>
        /// Dissolve the selected group.
        /// </summary>
        UnGroup
    }
}
