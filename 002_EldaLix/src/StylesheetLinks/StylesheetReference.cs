/*
 * Holds a linked stylesheet's location, media type, title and text. One constructor reads these
 * from a LinkElement, resolving its href attribute against the element's BaseURI and taking the
 * element's inner text as content. The other takes a URI and fetches the content with WebRequest.
 * Subclasses read the text through GetContent, and Render does nothing here.
 */
namespace StylesheetLinks
{
	using System;
	using System.Net;
	using System.Text;
	using System.IO;
    using ReferenceModel;
    using EldaLix.SVG.Document;
    using ReferenceKeys;

	internal class StylesheetReference : IReference
	{

		private Uri href;
		private string mediaType = string.Empty;
		private string title = string.Empty;
		private LinkElement linkElement;
		private string content = string.Empty;
		/// <summary>
		/// A null element leaves every field at its default: href null and the strings empty. An
		/// empty or whitespace href also leaves href null.
		/// </summary>
		public StylesheetReference(LinkElement element)
		{
			linkElement = element;
			if (linkElement != null)
			{
				string hrefValue = linkElement.GetAttribute(Resources2.StringTable.GetLiteral(3070)).Trim();
				
			
				if (hrefValue.Length > 0)
				{
					if (linkElement.BaseURI != null && linkElement.BaseURI.Length > 0)
					
						href = new Uri(new Uri(linkElement.BaseURI), hrefValue);
					
					else
					
						href = new Uri(hrefValue);
					
				}
				title = linkElement.GetAttribute(Resources2.StringTable.GetLiteral(3082)).Trim();
				mediaType = linkElement.GetAttribute(Resources2.StringTable.GetLiteral(9150)).Trim();
				content = linkElement.InnerText;
			}
		}


		/// <summary>
		/// Fetches synchronously in the constructor; any failure while getting the response or
		/// reading it is swallowed and leaves content empty.
		/// </summary>
		public StylesheetReference(Uri location, string media, string linkTitle)
		{
			href = location;
			mediaType = media;
			title = linkTitle;
			System.Net.WebRequest webReq = System.Net.WebRequest.Create(href);
			try
			{
				System.Net.WebResponse webResp = webReq.GetResponse();
		
				// A byte order mark, if present, overrides Encoding.Default.
				System.IO.StreamReader sr = new System.IO.StreamReader(webResp.GetResponseStream(), System.Text.Encoding.Default, true); 
				content = sr.ReadToEnd(); 
				sr.Close();
			}
			catch
			{
			}
		}

		protected string GetContent()
		{
			return content;
		}


		public Uri Href
		{
			get
			{
				return href;
			}
			set
			{
			}
		}
		public string GetMediaType()
		{
			return mediaType;
		}
		public void SetMediaType(string media)
		{
			mediaType = media;
		}
		public string Title
		{
			get
			{
				return title;
			}
		}

		public LinkElement GetLinkElement()
		{
			return linkElement;
		}
		public virtual void Render(RenderContext context)
		{
		}
	}
}
