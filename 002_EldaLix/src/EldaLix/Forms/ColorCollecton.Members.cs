using System;
using System.Collections;
using System.Drawing;

namespace EldaLix.Forms
{
    #region Pragma statements

    #pragma warning disable 0169
    #pragma warning disable 0414

    #endregion

    [System.Reflection.DefaultMember("Item")]
    public sealed class ColorCollecton : System.Collections.CollectionBase
    {

        #region Overloaded Members

        internal void SetColorAt(int index, System.Drawing.Color value)
        {
            this.List[index] = value;
        }

        /// <summary>
        /// Gets the item at the specified index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        internal System.Drawing.Color GetColorAt(int index)
        {
            return (System.Drawing.Color)this.List[index];
        }

        internal void AddUnique(System.Drawing.Color color)
        {
            // Contains uses Color.Equals, which compares name and state as well as ARGB. So
            // Color.Red and a FromArgb color with the same channels count as different entries.
            if (!this.List.Contains(color))
            {
                this.List.Add(color);
            }
        }

        internal void InsertUnique(int index, System.Drawing.Color color)
        {
            // A negative index is clamped to 0, and an index past the end appends. The insert
            // therefore never throws for range.
            index = Math.Max(0, index);
            if (!this.List.Contains(color))
            {
                if (index >= this.List.Count)
                {
                    this.List.Add(color);
                }
                else
                {
                    this.List.Insert(index, color);
                }
            }
        }

        internal void RemoveColor(System.Drawing.Color color)
        {
            // The Contains guard makes removing an absent color a no-op.
            if (this.List.Contains(color))
            {
                this.List.Remove(color);
            }
        }

        /// <summary>
        /// Determines if the collection contains the color
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public bool Contains(Color color)
        {
            return this.List.Contains(color);
        }

        /// <summary>
        /// Finds the index of the color in the collecction.  It returns -1 if it isn't present
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public int IndexOf(Color color)
        {
            return this.List.IndexOf(color);
        }

        #endregion



        internal void AddUniqueString(string s)
        {
            // The string is stored as a named Color so the list holds only Color values.
            System.Drawing.Color color = System.Drawing.Color.FromName(s);
            if (!this.List.Contains(color))
            {
                this.List.Add(color);
            }
        }


    }

}
