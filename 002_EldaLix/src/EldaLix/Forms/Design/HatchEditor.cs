/*
 * Edits Hatch values through a property-grid dropdown and paints a swatch for them. EditValue
 * opens a HatchPicker seeded from the current Hatch. The picker's SelectedIndexChanged handler
 * sets valueSelected and closes the dropdown, and only when that flag is set does EditValue build
 * a new Hatch from the picker; otherwise it returns the old value unchanged. PaintValue fills the
 * swatch with a brush from CreateBrush. CreateBrush maps the styles before Center onto GDI+ hatch
 * patterns and the styles from Center onward onto gradient brushes.
 */
namespace EldaLix.Forms.Design
{
    using EldaLix.SVG;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    public class HatchEditor : DropDownEditor
    {
        /// <summary>
        /// Set by the selection handler while DropDownControl is open and cleared after each edit,
        /// so a dropdown closed without a pick leaves the value alone and does not affect the next
        /// edit.
        /// </summary>
        private bool valueSelected;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HatchEditor()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a context instance and a service provider there is no host for the dropdown,
            // so the value is returned as given.
            if (((context != null) && (context.Instance != null)) && (provider != null))
            {
                // edSvc belongs to DropDownEditor and is also used by the selection handler to
                // close the dropdown.
                base.edSvc = (IWindowsFormsEditorService) provider.GetService(typeof(IWindowsFormsEditorService));
                if (base.edSvc != null)
                {
                    HatchPicker picker = new HatchPicker();
                    // A null or non-Hatch value leaves the picker at its own defaults.
                    if (value is Hatch)
                    {
                        picker.SetBackColor(((Hatch) value).BackColor);
                        picker.SetStyle(((Hatch) value).GetStyle());
                        picker.SetForeColor(((Hatch) value).ForeColor);
                    }
                    picker.Height = 150;
                    // The handler is attached to a new picker on each edit, so it only reacts to
                    // selections made in this dropdown.
                    picker.SelectedIndexChanged += new EventHandler(this.hatchList_SelectedIndexChanged);
                    // DropDownControl blocks until the dropdown closes, so the code below runs
                    // only after the user has picked or dismissed it.
                    base.edSvc.DropDownControl(picker);
                    if (this.valueSelected)
                    {
                        // A fresh Hatch is built from the picker's three settings; the original
                        // object is not modified.
                        value = new Hatch(picker.GetBackColor(), picker.GetStyle(), picker.GetForeColor());
                    }
                    this.valueSelected = false;
                }
            }
            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void hatchList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any selection change counts as a pick and ends the edit at once.
            this.valueSelected = true;
            base.edSvc.CloseDropDown();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            // Returning true makes the grid reserve a swatch beside the value text and call
            // PaintValue for it.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void PaintValue(PaintValueEventArgs e)
        {
            if (e.Value is Hatch)
            {
                Hatch hatch = (Hatch) e.Value;
                using (Brush brush = this.CreateBrush(hatch, e.Bounds))
                {
                    if (brush != null)
                    {
                        // RenderingOrigin sets where hatch patterns are anchored, so every swatch
                        // starts its pattern from the same point.
                        e.Graphics.RenderingOrigin = new Point(0, 0);
                        e.Graphics.FillRectangle(brush, e.Bounds);
                    }
                }
            }
            else
            {
                // Values that are not a Hatch fall back to the base painter.
                base.PaintValue(e);
            }
        }

        /// <summary>
        /// Returns null for HatchStyle.None, and PaintValue then paints nothing; the using block in
        /// PaintValue disposes any brush returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Brush CreateBrush(Hatch hatch, Rectangle rect)
        {
            if (hatch.GetStyle() != EldaLix.SVG.HatchStyle.None)
            {
                System.Drawing.Drawing2D.HatchStyle backwardDiagonal;
                // Relies on enum order: members declared before Center are treated as plain
                // patterns, and Center and everything after it as gradients.
                if (hatch.GetStyle() < EldaLix.SVG.HatchStyle.Center)
                {
                    backwardDiagonal = System.Drawing.Drawing2D.HatchStyle.BackwardDiagonal;
                    // Matching is by member name and is case sensitive: an SVG style whose exact
                    // name exists in the GDI+ HatchStyle enum maps to that pattern, and any other
                    // falls back to BackwardDiagonal.
                    if (Enum.IsDefined(typeof(System.Drawing.Drawing2D.HatchStyle), hatch.GetStyle().ToString()))
                    {
                        backwardDiagonal = (System.Drawing.Drawing2D.HatchStyle) Enum.Parse(typeof(System.Drawing.Drawing2D.HatchStyle), hatch.GetStyle().ToString(), false);
                    }
                    // HatchBrush takes the foreground first, so ForeColor draws the lines and
                    // BackColor fills the space between them.
                    return new HatchBrush(backwardDiagonal, hatch.ForeColor, hatch.BackColor);
                }
                Brush brush = null;
                ColorBlend blend = new ColorBlend();
                using (GraphicsPath path = new GraphicsPath())
                {
                    EldaLix.SVG.HatchStyle style = hatch.GetStyle();
                    switch (style)
                    {
                        case EldaLix.SVG.HatchStyle.Center:
                            // The ellipse spans the full height of the swatch but only 30 units of
                            // width, starting at rect.X.
                            path.AddEllipse(rect.X, rect.Y, 30, rect.Height);
                            brush = new PathGradientBrush(path);
                            // For a PathGradientBrush, position 0 is the path boundary and 1 is
                            // the center point, so BackColor sits at the rim and ForeColor at the
                            // center.
                            blend.Positions = new float[] { 0f, 1f };
                            blend.Colors = new Color[] { hatch.BackColor, hatch.ForeColor };
                            ((PathGradientBrush) brush).InterpolationColors = blend;
                            ((PathGradientBrush) brush).CenterPoint = new PointF(rect.X + (((float) rect.Width) / 2f), rect.Y + (((float) rect.Height) / 2f));
                            break;

                        case EldaLix.SVG.HatchStyle.VerticalCenter:
                            brush = new LinearGradientBrush(rect, hatch.BackColor, hatch.ForeColor, LinearGradientMode.Vertical);
                            // Three stops put ForeColor in the middle and BackColor at both ends;
                            // with a vertical gradient on a rect 20 high, the ForeColor band peaks
                            // 10 units down.
                            blend.Positions = new float[] { 0f, 0.5f, 1f };
                            blend.Colors = new Color[] { hatch.BackColor, hatch.ForeColor, hatch.BackColor };
                            ((LinearGradientBrush) brush).InterpolationColors = blend;
                            break;

                        case EldaLix.SVG.HatchStyle.HorizontalCenter:
                            brush = new LinearGradientBrush(rect, hatch.BackColor, hatch.ForeColor, LinearGradientMode.Horizontal);
                            blend.Positions = new float[] { 0f, 0.5f, 1f };
                            blend.Colors = new Color[] { hatch.BackColor, hatch.ForeColor, hatch.BackColor };
                            ((LinearGradientBrush) brush).InterpolationColors = blend;
                            break;

                        case EldaLix.SVG.HatchStyle.DiagonalLeft:
                            // ForwardDiagonal runs from top-left to bottom-right; DiagonalRight
                            // below uses BackwardDiagonal, which runs from top-right to
                            // bottom-left.
                            brush = new LinearGradientBrush(rect, hatch.BackColor, hatch.ForeColor, LinearGradientMode.ForwardDiagonal);
                            blend.Positions = new float[] { 0f, 0.5f, 1f };
                            blend.Colors = new Color[] { hatch.BackColor, hatch.ForeColor, hatch.BackColor };
                            ((LinearGradientBrush) brush).InterpolationColors = blend;
                            break;

                        case EldaLix.SVG.HatchStyle.DiagonalRight:
                            brush = new LinearGradientBrush(rect, hatch.BackColor, hatch.ForeColor, LinearGradientMode.BackwardDiagonal);
                            blend.Positions = new float[] { 0f, 0.5f, 1f };
                            blend.Colors = new Color[] { hatch.BackColor, hatch.ForeColor, hatch.BackColor };
                            ((LinearGradientBrush) brush).InterpolationColors = blend;
                            break;

                        case EldaLix.SVG.HatchStyle.LeftRight:
                            brush = new LinearGradientBrush(rect, hatch.BackColor, hatch.ForeColor, LinearGradientMode.Horizontal);
                            // Two stops give a plain ramp from BackColor at one edge to ForeColor
                            // at the other.
                            blend.Positions = new float[] { 0f, 1f };
                            blend.Colors = new Color[] { hatch.BackColor, hatch.ForeColor };
                            ((LinearGradientBrush) brush).InterpolationColors = blend;
                            break;

                        case EldaLix.SVG.HatchStyle.TopBottom:
                            brush = new LinearGradientBrush(rect, hatch.BackColor, hatch.ForeColor, LinearGradientMode.Vertical);
                            blend.Positions = new float[] { 0f, 1f };
                            blend.Colors = new Color[] { hatch.BackColor, hatch.ForeColor };
                            ((LinearGradientBrush) brush).InterpolationColors = blend;
                            break;
                    }
                    blend = null;
                    // A style from Center onward that has no case above leaves brush null, so
                    // nothing is painted for it.
                    return brush;
                }
            }
            return null;
        }
    }
}
