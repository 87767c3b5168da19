// Stand-in for Unity's WWW download: there is no network here, so every request finishes at once
// with an error and no data.
namespace UnityEngine
{
	public class WWW : YieldInstruction
	{
		public WWW(string url) { this.url = url; }

		public string url { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string error { get { return "Could not resolve host: no network"; } }
		public string text { get { return ""; } }
		public byte[] bytes { get { return new byte[0]; } }
		public Texture2D texture { get { return new Texture2D(8, 8); } }
	}
}
