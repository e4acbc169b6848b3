/*
 * Pairs an ActionKind with a string value and converts the pair to and from text. ToString writes
 * the kind name, a separator literal, the value and a closing literal. Parse reverses that: it
 * splits at the first separator and the last closing literal, and falls back to None and an empty
 * value when the text does not fit. Equality compares both fields.
 */
using ActionTypes = ActionModel;

namespace SvgParsing
{
    using System;
    using System.Security;
    using System.Runtime.CompilerServices;
    using Resources2;
    using System.Reflection;

    internal struct TypedValue
    {
        private ActionTypes.ActionKind kind;
        /// <summary>
        /// Null in a default-constructed struct, because only the constructor and SetValue assign
        /// it; Parse always supplies a non-null string.
        /// </summary>
        private string value;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TypedValue(ActionTypes.ActionKind kind, string value)
        {
            Diagnostics2.Bootstrap.EnsureLoaded();
            this.kind = kind;
            this.value = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetKind(ActionTypes.ActionKind newKind)
        {
            kind = newKind;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public ActionTypes.ActionKind GetKind()
        {
            return kind;
        }

        /// <summary>
        /// The setters change only the copy they are called on, so calling one on a value read from
        /// a collection or a readonly field leaves the stored instance unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetValue(string newValue)
        {
            value = newValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public string GetValue()
        {
            return value;
        }

        /// <summary>
        /// String == compares content, so separately built instances with equal text are equal, and
        /// two null values also match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator ==(TypedValue left, TypedValue right)
        {
            return left.kind == right.kind && left.value == right.value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator !=(TypedValue left, TypedValue right)
        {
            return left.kind != right.kind || left.value != right.value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Only a boxed TypedValue can be equal; null or any other type gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            return obj is TypedValue && this == (TypedValue)obj;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            // A None kind prints a fixed literal without the value, so the value cannot be
            // recovered from that text.
            if (kind == ActionTypes.ActionKind.None)
            {
                return Resources2.StringTable.GetLiteral(2788);
            }
            return kind.ToString() + Resources2.StringTable.GetLiteral(30) + value + Resources2.StringTable.GetLiteral(762);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TypedValue Parse(string text)
        {
            ActionTypes.ActionKind parsedKind = ActionTypes.ActionKind.None;
            string parsedValue = string.Empty;
            // IndexOf sits outside the try, so a null text throws rather than yielding None.
            // Because the first separator is used, a value that contains the separator stays
            // whole.
            int openIndex = text.IndexOf(Resources2.StringTable.GetLiteral(30));
            if (openIndex >= 0)
            {
                string part = text.Substring(0, openIndex);
                try
                {
                    // IsDefined matches declared names exactly and case-sensitively. A name in
                    // other casing or a numeric string leaves the kind at None, but the value is
                    // still extracted.
                    if (System.Enum.IsDefined(typeof(ActionTypes.ActionKind), part))
                    {
                        parsedKind = (ActionTypes.ActionKind)System.Enum.Parse(typeof(ActionTypes.ActionKind), part, true);
                    }
                    int closeIndex = text.LastIndexOf(Resources2.StringTable.GetLiteral(762));
                    if (closeIndex < 0)
                    {
                        // Without a closing literal, the final character acts as the close and is
                        // dropped.
                        closeIndex = text.Length - 1;
                    }
                    // The value starts one character after the separator's start. Example:
                    // separator at 4 and close at 9 give Substring(5, 4), the characters at 5 to
                    // 8. A close at or before the separator makes the length negative, and the
                    // swallowed exception leaves the value empty while any parsed kind stays.
                    part = text.Substring(openIndex + 1, closeIndex - openIndex - 1);
                    parsedValue = part;
                }
                catch
                {
                }
            }
            return new TypedValue(parsedKind, parsedValue);
        }
    }
}
