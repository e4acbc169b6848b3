using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace RemoteResources {
	class RemoteResourceLoader {
		/// <summary>
		/// Downloads the whole response into memory and returns it rewound to the start, or null on
		/// any failure.
		/// </summary>
		internal static Stream DownloadStream(Uri uri) {
			// The return value is discarded; the call throws for a null or relative uri before any
			// request is made.
			GetPathAndQuery(uri);
			try {
				MemoryStream buffer;
				//Will block till the web request returns a response
				WebRequest request = WebRequest.Create(uri);
				// Disposing the response also releases its stream once the data is copied.
				using(WebResponse response = request.GetResponse()) {
					Stream responseStream = response.GetResponseStream();
					// copy the response data into the memory stream
					buffer = new MemoryStream();
					byte[] chunk = new byte[100];
					int bytesRead = responseStream.Read(chunk, 0, 100);
					while(bytesRead > 0) {
						buffer.Write(chunk, 0, bytesRead);
						bytesRead = responseStream.Read(chunk, 0, 100);
					}
				}
				// Set the position back to the beginning
				buffer.Position = 0L;
				return buffer;
			}
			catch {
				return null;
			}
		}

		internal static string GetPathAndQuery(Uri uri) {
			return uri.GetLeftPart(UriPartial.Path) + uri.Query;
		}
	}
}
