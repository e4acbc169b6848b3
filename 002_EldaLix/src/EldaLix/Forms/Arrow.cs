/*
 * Wraps an SVG marker element and shares one SVG document, loaded from an embedded resource once
 * per process, across all instances. The constructor accepts only elements named "marker", and
 * ToString reports the element's id attribute.
 */
namespace EldaLix.Forms {
	using System;
	using System.Xml;
	using System.Reflection;
	using System.IO;
	using SVG.Document;
	public class Arrow {
		static internal SVGDocument Document;
		XmlElement _element;
		string _id;
		#region Constructors
		
		/// <summary>
		/// Runs once before first use of Arrow, filling the shared Document from the embedded
		/// arrow.svg and closing the resource stream after loading.
		/// </summary>
		static Arrow() {
			Document = new SVGDocument();
			Assembly assembly = Assembly.GetAssembly(typeof(Arrow));
			Stream stream = assembly.GetManifestResourceStream("EldaLix.Forms.Resources.arrow.svg");
			Document.Load(stream);
			stream.Close();
		}
		
		/// <summary>
		/// The name check is case-sensitive, so any element not named exactly "marker" throws.
		/// </summary>
		internal Arrow(XmlElement element) {
			if(element.Name != "marker") {
				throw new Exception("Invalid marker.");
			}
			_element = element;
		}
		
		#endregion
		
		#region Internal properties
		/// <summary>
		/// Stored apart from the element; ToString reads the element's id attribute, not this
		/// value.
		/// </summary>
		internal string ID {
			set {
				_id = value;
			}
			get {
				return _id;
			}
		}
		
		internal XmlElement Element() {
			return _element;
		}
		#endregion
		
		/// <summary>
		/// GetAttribute yields an empty string when the marker has no id.
		/// </summary>
		public override string ToString() {
			if(_element != null) {
				return _element.GetAttribute("id");
			}
			return base.ToString();
		}
	}
}
