/*
 * Abstract UITypeEditor base that gives derived editors a protected Windows Forms editor service
 * field.
 */
namespace EldaLix.Forms.Design
{
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    public abstract class BaseEditor : UITypeEditor
    {
        protected IWindowsFormsEditorService edSvc;

        public BaseEditor()
        {
        }
    }
}
