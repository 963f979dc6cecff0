// Stand-in for the SharePoint server API that the activities call: a site is a local folder.
using System;
using System.IO;

namespace Microsoft.SharePoint
{
	public enum SPFieldType { Text }

	public class SPWeb
	{
		private readonly string folder;

		public SPWeb(string folder) { this.folder = folder; }

		/// <summary>The path of the URL, absolute or server-relative, names a file under the folder.</summary>
		public SPFile GetFile(string url)
		{
			string path = Uri.UnescapeDataString(new Uri(new Uri("http://localhost"), url).AbsolutePath);
			return new SPFile(Path.Combine(folder, path.TrimStart('/')));
		}
	}

	public class SPFile
	{
		private readonly string path;

		internal SPFile(string path) { this.path = path; }

		public byte[] OpenBinary() { return File.ReadAllBytes(path); }
		public void SaveBinary(byte[] content) { File.WriteAllBytes(path, content); }
	}
}

namespace Microsoft.SharePoint.WorkflowActions
{
	public class WorkflowContext
	{
		public SPWeb Web { get; set; }
	}
}
