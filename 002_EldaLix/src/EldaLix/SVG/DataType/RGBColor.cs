/*
 * Turns an SVG color value into a System.Drawing color wrapped as an SVG data type. The string
 * constructor accepts "none" as transparent, rgb(...) notation with plain or percent components,
 * and anything else handed to ColorTranslator.FromHtml, falling back to pink when that fails. A
 * second constructor wraps an existing color. The shared Empty instance is the only object whose
 * IsEmpty is true, since every constructor clears the flag. R, G and B expose the channels of the
 * current GDIColor.
 */
using System;
using EldaLix.SVG.Interface.DataType;
using System.Drawing;
using ColorFormatting;

namespace EldaLix.SVG.DataType
{
    #region Pragma statements

    #pragma warning disable 0169
    #pragma warning disable 0414

    #endregion

    public class RGBColor : SVGType, IRgbColor
    {
        /// <summary>
        /// The object initializer runs after the constructor, so its isEmpty = true overrides the
        /// false the constructor has just written.
        /// </summary>
        private static RGBColor empty = new RGBColor(Color.Empty) { isEmpty = true };

        public static RGBColor Empty
        {
            get
            {
                return empty;
            }
        }

        private Color color = Color.Empty;

        public Color GDIColor
        {
            get
            {
                return color;
            }
            set
            {
                // Replacing the color leaves IsEmpty as it was, so the Empty instance still
                // reports empty after a set.
                color = value;
            }
        }

        private bool isEmpty = false;

        public bool IsEmpty
        {
            get
            {
                return isEmpty;
            }
        }

        /// <param name="rgbcolorstr"></param>
        public RGBColor(string rgbcolorstr)
        {
            this.color = Color.Empty;

            // A null string yields Color.Empty, yet IsEmpty stays false, unlike the static Empty
            // instance.
            if (rgbcolorstr != null)
            {
                string s = rgbcolorstr.Trim();
                if (s == "none")
                {
                    this.color = Color.Transparent;
                }
                else if (s.StartsWith("rgb"))
                {
                    // Numbers with an optional decimal part are matched, each with an optional
                    // trailing percent sign. The first three matches are taken as red, green and
                    // blue in that order.
                    System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"\d+(\.\d+)?%?");
                    // A fixed "." separator makes parsing independent of the current culture, so
                    // "50.5" reads the same everywhere.
                    System.Globalization.NumberFormatInfo provider = new System.Globalization.NumberFormatInfo();
                    provider.NumberDecimalSeparator = ".";

                    try
                    {
                        System.Text.RegularExpressions.Match m = r.Match(s);
                        int red, green, blue;
                        string cur = m.Value;

                        // A percent is scaled by 2.55 and rounded, so "100%" gives 255, while
                        // "rgb(255, 0, 0)" gives red 255 directly.
                        if (cur.EndsWith("%"))
                        {
                            cur = cur.Remove(cur.Length - 1, 1);
                            red = Convert.ToInt32((float.Parse(cur,provider) * 2.55));
                        }
                        else
                        {
                            red = Convert.ToInt32(float.Parse(cur, provider));
                        }

                        // With fewer than three numbers the next match is empty, float.Parse
                        // fails, and the catch reports the whole string.
                        m = m.NextMatch();
                        cur = m.Value;

                        if (cur.EndsWith("%"))
                        {
                            cur = cur.Remove(cur.Length - 1, 1);
                            green = Convert.ToInt32((float.Parse(cur, provider) * 2.55));
                        }
                        else
                        {
                            green = Convert.ToInt32(float.Parse(cur, provider));
                        }

                        m = m.NextMatch();
                        cur = m.Value;
                        if (cur.EndsWith("%"))
                        {
                            cur = cur.Remove(cur.Length - 1, 1);
                            blue = Convert.ToInt32((float.Parse(cur, provider) * 2.55));
                        }
                        else
                        {
                            blue = Convert.ToInt32(float.Parse(cur, provider));
                        }
                       
                        // FromArgb rejects a component above 255, and that error is also caught
                        // and rethrown with the input text.
                        this.color = Color.FromArgb(red, green, blue);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("INVALID RGB COLOR: " + s + Environment.NewLine + ex.Message);
                    }
                }
                else
                {
                    try
                    {
                        // Hex forms such as "#ff0000" and known color names are handled here.
                        this.color = System.Drawing.ColorTranslator.FromHtml(s);
                    }
                    catch
                    {
                        this.color = Color.Pink;
                    }
                }
            }

            this.isEmpty = false;
        }

        /// <param name="color"></param>
        public RGBColor(Color color)
        {
            this.color = Color.Empty;
            this.color = color;
            this.isEmpty = false;
            
        }

        public short R
        {
            get
            {
                return this.color.R;
            }
        }

        public short G
        {
            get
            {
                return this.color.G;
            }
        }

        public short B
        {
            get
            {
                return this.color.B;
            }
        }

        public override string ToString()
        {
            return ColorFormatter.ToHtml(this.GDIColor);
        }
    }
}
