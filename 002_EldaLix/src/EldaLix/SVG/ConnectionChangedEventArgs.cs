using System;
using EldaLix.SVG;
using EldaLix.SVG.BasicShapes;

namespace EldaLix.SVG
{
	/// <summary>
	/// Provides information about a specific change in a connection.
	/// </summary>
	public class ConnectionChangedEventArgs : System.EventArgs
	{

		/// <summary>
		/// Previous and replacement ends of the connection; either may be null as the constructor
		/// does not check them.
		/// </summary>
		private SVGElement old_e, new_e;

		private ConnectionChangedType type;

		/// <summary>
		/// The branch element whose connection changed, as distinct from the elements it connects
		/// to.
		/// </summary>
		private SVGBranchElement changedElement;

		/// <summary>
		/// Initializes a new instance of the ConnectionChangedEventArgs with the changedElement, oldElement, newElement, and the type supplied.
		/// </summary>
		public ConnectionChangedEventArgs(SVGBranchElement changedElement, SVGElement oldElement, SVGElement newElement, ConnectionChangedType type)
		{
			this.old_e = oldElement;
			this.new_e = newElement;
			this.type = type;
			this.changedElement = changedElement;
		}
	
		/// <summary>
		/// Gets the type of the connection change.
		/// </summary>
		public ConnectionChangedType Type
		{
			get
			{
				return this.type;
			}
		}

		/// <summary>
		/// Gets a reference for the changed element.
		/// </summary>
		public SVGBranchElement ChangedElement
		{
			get
			{
				return this.changedElement;
			}
		}

		/// <summary>
		/// Gets a reference for the old element.
		/// </summary>
		public SVGElement OldElement
		{
			get
			{
				return this.old_e;
			}
		}

		/// <summary>
		/// Gets a reference for the new element.
		/// </summary>
		public SVGElement NewElement
		{
			get
			{
				return this.new_e;
			}
		}

	}
}
