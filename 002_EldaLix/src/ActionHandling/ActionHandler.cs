/*
 * Abstract base: each subclass performs its action on a given editor.
 */
namespace ActionHandling {
    internal abstract class ActionHandler {
        internal abstract void Handle(TextEditor.SvgTextEditor editor);
        internal ActionHandler() {
        }
    }
}
