/*
 * Holds eight attribute values of different types plus two flags, one for specified and one for
 * enabled. A caller can build an instance empty, filled from each type's own default factory, or
 * copied from another instance, and then read and replace each attribute through paired get and
 * set methods. The copy constructor passes each attribute through its type's constructor that
 * takes the source value, while Clone assigns the same field values to a new instance. No method
 * checks its input or ties one attribute to another, so any consistency between them is left to
 * callers.
 */
using System.Windows.Forms;
namespace App.Session
{
	internal class SessionState
	{
		/// <summary>
		/// The eight attribute fields keep their type's default value unless the defaults
		/// constructor, the copy constructor, Clone or a setter assigns them.
		/// </summary>
		private StyleModel.StyleProperties style;
		private SvgStyling.SvgStyle svgStyle;
		private Options.FontAttributes fontAttributes;
		private SvgPresentation.SvgPresentationAttributes presentationAttributes;
		private Cursors2.CursorInfo cursorInfo;
		private Tokens.ClipAttributes clipAttributes;
		private Counters.CounterInfo counterInfo;
		private Labels.LabelInfo labelInfo;
		/// <summary>
		/// isSpecified starts false, except when the copy constructor gets a non-null source or
		/// Clone runs; both take the source's value.
		/// </summary>
		private bool isSpecified;
		/// <summary>
		/// Each constructor sets isEnabled to true first, so a new instance is enabled unless it is
		/// copied from a disabled source or SetEnabled changes it.
		/// </summary>
		private bool isEnabled;
		/// <summary>
		/// Chains to the flag constructor with false, which gives an enabled, unspecified instance
		/// whose attributes are not filled in.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal SessionState():this(false)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal SessionState(bool initializeDefaults)
		{
			// Set before the branch so the flag is true whether or not defaults are requested.
			isEnabled = true;
			// With true, each attribute comes from its type's own default factory; with false, no
			// factory is called.
			if(initializeDefaults)
			{
			style = StyleModel.StyleProperties.GetDefaultStyle();
			svgStyle = SvgStyling.SvgStyle.GetDefault();
			fontAttributes = Options.FontAttributes.CreateDefault();
			presentationAttributes = SvgPresentation.SvgPresentationAttributes.GetDefault();
			cursorInfo = Cursors2.CursorInfo.CreateDefault();
			clipAttributes = Tokens.ClipAttributes.CreateDefault();
			labelInfo = Labels.LabelInfo.CreateDefault();
			counterInfo = Counters.CounterInfo.CreateDefault();
			}

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal SessionState(SessionState source)
		{
			// Set first so that a null source still yields an enabled instance, the same as
			// SessionState(false).
			isEnabled = true;
			// A null source leaves every attribute unset and isSpecified false instead of
			// throwing.
			if(source != null)
			{
			// Each attribute is built by its type's constructor from the source's value, rather
			// than assigned directly as Clone does.
			style = new StyleModel.StyleProperties(source.style);
			svgStyle = new SvgStyling.SvgStyle(source.svgStyle);
			fontAttributes = new Options.FontAttributes(source.fontAttributes);
			presentationAttributes = new SvgPresentation.SvgPresentationAttributes(source.presentationAttributes);
			cursorInfo = new Cursors2.CursorInfo(source.cursorInfo);
			clipAttributes = new Tokens.ClipAttributes(source.clipAttributes);
			counterInfo = new Counters.CounterInfo(source.counterInfo);
			labelInfo = new Labels.LabelInfo(source.labelInfo);
			isSpecified = source.isSpecified;
			// Overrides the true set above, so a disabled source gives a disabled copy.
			isEnabled = source.isEnabled;
			}

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal StyleModel.StyleProperties GetStyle()
		{
			return style;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SetStyle(StyleModel.StyleProperties value)
		{
			style = value;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal bool IsSpecified()
		{
			return isSpecified;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SetSpecified(bool value)
		{
			isSpecified = value;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal bool IsEnabled()
		{
			return isEnabled;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SetEnabled(bool value)
		{
			isEnabled = value;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal SvgStyling.SvgStyle GetSvgStyle()
		{
			return svgStyle;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SetSvgStyle(SvgStyling.SvgStyle value)
		{
			svgStyle = value;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal Options.FontAttributes GetFontAttributes()
		{
			return fontAttributes;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SetFontAttributes(Options.FontAttributes value)
		{
			fontAttributes = value;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal Labels.LabelInfo GetLabelInfo()
		{
			return labelInfo;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SetLabelInfo(Labels.LabelInfo value)
		{
			labelInfo = value;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal Cursors2.CursorInfo GetCursorInfo()
		{
			return cursorInfo;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SetCursorInfo(Cursors2.CursorInfo value)
		{
			cursorInfo = value;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal SvgPresentation.SvgPresentationAttributes GetPresentationAttributes()
		{
			return presentationAttributes;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SetPresentationAttributes(SvgPresentation.SvgPresentationAttributes value)
		{
			presentationAttributes = value;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal Counters.CounterInfo GetCounterInfo()
		{
			return counterInfo;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SetCounterInfo(Counters.CounterInfo value)
		{
			counterInfo = value;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal Tokens.ClipAttributes GetClipAttributes()
		{
			return clipAttributes;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SetClipAttributes(Tokens.ClipAttributes value)
		{
			clipAttributes = value;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal SessionState Clone()
		{
			// Starts from the parameterless constructor, so isEnabled is true for a moment and
			// every field is then overwritten below.
			SessionState copy = new SessionState();
			// Each field receives the same value this instance holds, without the per-type
			// constructors that the SessionState(SessionState) overload calls.
			copy.style = style;
			copy.svgStyle = svgStyle;
			copy.fontAttributes = fontAttributes;
			copy.clipAttributes = clipAttributes;
			copy.presentationAttributes = presentationAttributes;
			copy.cursorInfo = cursorInfo;
			copy.labelInfo = labelInfo;
			copy.counterInfo = counterInfo;
			// The flags are copied as well, so cloning a disabled, specified state returns a
			// disabled, specified state.
			copy.isSpecified = isSpecified;
			copy.isEnabled = isEnabled;
			return copy;
		}
	}
}
