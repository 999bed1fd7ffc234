// Stand-in for the Unity engine: a text or binary file of the build.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] _bytes;

		public TextAsset(string text)
		{
			_bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
			name = string.Empty;
		}

		public string text { get { return Encoding.UTF8.GetString(_bytes); } }

		public byte[] bytes { get { return (byte[])_bytes.Clone(); } }

		public override string ToString()
		{
			return text;
		}
	}
}
