/*
 * Lets a property grid edit an arrow-head value through a drop-down list and paints a small
 * preview of the current value. EditValue opens an ArrowSelector preselected from the value's ID
 * and end flag. OnSelectedIndexChanged records that a pick happened and closes the drop-down, and
 * EditValue builds a new arrow head only when that flag is set. PaintValue draws a short line with
 * the value's marker at one end.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;

using ArrowSelector = EldaLix.Forms.ArrowSelector;
using GraphicsPath = System.Drawing.Drawing2D.GraphicsPath;

namespace ArrowDesign
{
    class ArrowEndEditor: 
        EldaLix.Forms.Design.DropDownEditor
    {
        /// <summary>
        /// Set by OnSelectedIndexChanged while the drop-down is open and read once DropDownControl
        /// returns. It is reset at the end of each edit so that a later edit dismissed without a
        /// pick keeps the old value.
        /// </summary>
        bool valueChanged;

        public override object EditValue(
            System.ComponentModel.ITypeDescriptorContext context, 
            System.IServiceProvider provider, 
            object value)
        {
            // Without a context instance or a provider there is no editor service to host the
            // drop-down, so the value is returned unchanged.
            if (context != null && 
                context.Instance != null && 
                provider != null)
            {
                edSvc = 
                    (IWindowsFormsEditorService)
                    provider.GetService(typeof(IWindowsFormsEditorService));

                if (edSvc != null)
                {
                    ArrowSelector selector = 
                        new ArrowSelector();
                    if (value is EldaLix.ArrowHeads.ArrowHead)
                    {
                        EldaLix.ArrowHeads.ArrowHead arrowHead =
                            (EldaLix.ArrowHeads.ArrowHead)value;

                        string _id = arrowHead.ID;
                        // The ID is checked against two table literals. When it starts with one,
                        // the first five or three characters are dropped before the rest is looked
                        // up in the selector's list.
                        if (_id.StartsWith(
                            Resources2.StringTable.GetLiteral(1722)))
                        {
                            _id = _id.Substring(5);
                        }
                        else if (_id.StartsWith(
                            Resources2.StringTable.GetLiteral(1794)))
                        {
                            _id = _id.Substring(3);
                        }
                        int sIndex = selector.FindString(_id);
                        // The index is set before SelectedIndexChanged is subscribed below, so
                        // preselecting the current value does not count as a pick or close the
                        // drop-down.
                        selector.SelectedIndex = sIndex;

                        selector.EndArrow = ((EldaLix.ArrowHeads.ArrowHead)value).EndArrow;
                    }

                    selector.Height = 150;

                    // A new selector is made on each call, so the handler is attached once per
                    // drop-down and never piles up.
                    selector.SelectedIndexChanged += 
                        new EventHandler(
                            OnSelectedIndexChanged);

                    // Blocks until the drop-down closes, either through a pick in
                    // OnSelectedIndexChanged or when the user dismisses it.
                    edSvc.DropDownControl(selector);

                    if (valueChanged)
                    {
                        // Only a pick replaces the value. The new arrow head takes the selector's
                        // chosen arrow and end flag, with null and an empty string for the other
                        // two arguments.
                        value = new EldaLix.ArrowHeads.ArrowHead(
                            selector.SelectedArrow, 
                            null,
                            selector.EndArrow,
                            string.Empty);
                    }

                    valueChanged = false;
                }
            }

            return value;
        }

        void OnSelectedIndexChanged(
            object sender, 
            EventArgs e)
        {
            // Closing from here means a single click both chooses a value and ends the edit,
            // returning control to EditValue.
            valueChanged = true;
            edSvc.CloseDropDown();
        }

        public override bool GetPaintValueSupported(
            System.ComponentModel.ITypeDescriptorContext context)
        {
            // Returning true makes the grid call PaintValue to draw a preview beside the value
            // text.
            return true;
        }

        public override void PaintValue(
            PaintValueEventArgs args)
        {
            if (args.Value is EldaLix.ArrowHeads.ArrowHead)
            {
                EldaLix.ArrowHeads.ArrowHead arrowHead =
                    (EldaLix.ArrowHeads.ArrowHead)args.Value;

                if (arrowHead.GetMarker() != null)
                {
                    EldaLix.SVG.ClipAndMask.SVGMarkerElement marker =
                        arrowHead.GetMarker();

                    using (Rendering.RenderContext 
                        renderContext = new Rendering.RenderContext())
                    {
                        
                        using (GraphicsPath gp = new GraphicsPath())
                        {
                            Rectangle r = args.Bounds;
                            // The container saves the graphics state, so EndContainer undoes the
                            // clip and smoothing mode set here and they do not carry into the
                            // grid's own drawing.
                            System.Drawing.Drawing2D.GraphicsContainer gc =
                            args.Graphics.BeginContainer();
                            args.Graphics.SetClip(r);

                            args.Graphics.SmoothingMode = 
                                System.Drawing.Drawing2D.SmoothingMode.HighQuality;

                            // Both branches draw the same horizontal line through the middle of
                            // the bounds; for bounds at (0,0) sized 20 by 14 it runs from (0,7) to
                            // (20,7). Only the marker call differs, placing the marker at the
                            // line's end or at its start.
                            if (arrowHead.EndArrow)
                            {
                                gp.AddLine(
                                    r.X,
                                    r.Y + (r.Height / 2f),
                                    r.Right,
                                    r.Y + (r.Height / 2f));

                                args.Graphics.DrawPath(
                                    Pens.Black,
                                    gp);

                                marker.DrawEndMarker(
                                    args.Graphics,
                                    gp,
                                    renderContext);
                            }
                            else
                            {
                                gp.AddLine(
                                    r.X, 
                                    r.Y+(r.Height/2f), 
                                    r.Right, 
                                    r.Y+(r.Height/2f));

                                args.Graphics.DrawPath(
                                    Pens.Black,
                                    gp);

                                marker.DrawStartMarker(
                                    args.Graphics, 
                                    gp,
                                    renderContext);
                            }

                            args.Graphics.EndContainer(gc);
                        }
                    }
                }
            }
        }
    }
}
