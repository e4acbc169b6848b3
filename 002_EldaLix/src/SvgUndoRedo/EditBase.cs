namespace SvgUndoRedo
{
    /// <summary>
    /// One reversible change that the undo history can take back and apply again.
    /// </summary>
    public interface EditBase
    {
        /// <summary>
        /// Takes the change back.
        /// </summary>
        void Undo();

        /// <summary>
        /// Applies the change again.
        /// </summary>
        void Redo();
    }
}
