using System;
using EldaLix.SVG;

namespace EldaLix.SVG
{
	/// <summary>
	/// Provides information about a specific change in an attribute.
	/// </summary>
	public class AttributeChangedEventArgs : System.EventArgs
	{
		/// <summary>
		/// Both fields are set once in the constructor and exposed read-only.
		/// </summary>
		private string attributeName;
		private SVGElement changedElement;

		/// <summary>
		/// Initializes a new instance of the AttributeChangedEventArgs with the changedElement and the attributeName supplied.
		/// </summary>
		public AttributeChangedEventArgs(SVGElement changedElement, string attributeName)
		{
			this.attributeName = attributeName;
			this.changedElement = changedElement;
		}

		/// <summary>
		/// Gets the name of the changed attribute
		/// </summary>
		public string AttributeName
		{
			get
			{
				return this.attributeName;
			}
		}

		/// <summary>
		/// Gets a reference for the changed element.
		/// </summary>
		public SVGElement ChangedElement
		{
			get
			{
				return this.changedElement;
			}
		}

	}
}
