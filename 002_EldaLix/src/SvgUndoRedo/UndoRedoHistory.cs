using System.Collections.Generic;
using EldaLix.SVG.Document;

namespace SvgUndoRedo
{
    /// <summary>
    /// The undo and redo stacks of a document. One step is the list of records that the document
    /// committed together. The document hands each list over newest record first, so Undo takes
    /// the records back in list order (the last change first) and Redo applies them again in the
    /// opposite order (the first change first).
    /// </summary>
    public class UndoRedoHistory
    {
        private readonly SVGDocument document;
        private readonly Stack<EditBase[]> undoSteps;
        private readonly Stack<EditBase[]> redoSteps;

        /// <summary>
        /// Set while a step is taken back or applied again, so the changes the records make are
        /// not recorded as a new step.
        /// </summary>
        private bool replaying;

        /// <summary>
        /// Creates an empty history for a document.
        /// </summary>
        /// <param name="document">The document whose changes are recorded.</param>
        public UndoRedoHistory(SVGDocument document)
        {
            this.document = document;
            undoSteps = new Stack<EditBase[]>();
            redoSteps = new Stack<EditBase[]>();
        }

        /// <summary>
        /// Whether there is a step to take back.
        /// </summary>
        public bool CanUndo
        {
            get { return undoSteps.Count > 0; }
        }

        /// <summary>
        /// Whether there is a taken-back step to apply again.
        /// </summary>
        public bool CanRedo
        {
            get { return redoSteps.Count > 0; }
        }

        /// <summary>
        /// Whether new changes are recorded: false while a step is being undone or redone.
        /// </summary>
        public bool IsTracking
        {
            get { return !replaying; }
        }

        /// <summary>
        /// Stores one step. A new step makes the taken-back steps unreachable, so the redo stack
        /// is emptied. An empty list stores nothing.
        /// </summary>
        /// <param name="records">The records of the step, newest first.</param>
        public void RecordState(EditBase[] records)
        {
            if (replaying || records == null || records.Length == 0)
            {
                return;
            }
            undoSteps.Push((EditBase[])records.Clone());
            redoSteps.Clear();
            document.SetModified(true);
        }

        /// <summary>
        /// Takes back the last step, its newest record first, and moves it to the redo stack.
        /// </summary>
        public void Undo()
        {
            if (replaying || undoSteps.Count == 0)
            {
                return;
            }
            EditBase[] records = undoSteps.Pop();
            replaying = true;
            try
            {
                for (int i = 0; i < records.Length; i++)
                {
                    records[i].Undo();
                }
            }
            finally
            {
                replaying = false;
            }
            redoSteps.Push(records);
            document.SetModified(true);
        }

        /// <summary>
        /// Applies the last taken-back step again, its oldest record first, and moves it back to
        /// the undo stack.
        /// </summary>
        public void Redo()
        {
            if (replaying || redoSteps.Count == 0)
            {
                return;
            }
            EditBase[] records = redoSteps.Pop();
            replaying = true;
            try
            {
                for (int i = records.Length - 1; i >= 0; i--)
                {
                    records[i].Redo();
                }
            }
            finally
            {
                replaying = false;
            }
            undoSteps.Push(records);
            document.SetModified(true);
        }

        /// <summary>
        /// Forgets every step, so there is nothing to undo or redo.
        /// </summary>
        public void Reset()
        {
            undoSteps.Clear();
            redoSteps.Clear();
        }
    }
}
