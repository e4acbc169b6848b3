namespace EldaLix.Forms.Design
{
    using System.ComponentModel;
    using System.Drawing.Design;

    /// <summary>
    /// Base of the editors that show their picker as a drop-down under the property grid row. The
    /// drop-down sibling of ModalEditor; derived editors set and use the edSvc field of
    /// BaseEditor to show and close their control.
    /// </summary>
    public abstract class DropDownEditor : BaseEditor
    {
        public DropDownEditor()
        {
        }

        /// <summary>
        /// Drop-down editing is offered only when there is an instance to edit. Otherwise the
        /// base style is used.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context != null && context.Instance != null)
            {
                return UITypeEditorEditStyle.DropDown;
            }
            return base.GetEditStyle(context);
        }
    }
}
