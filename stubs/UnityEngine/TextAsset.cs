// Stands in for the Unity engine's TextAsset: the text or bytes of a data file.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] data;

		public TextAsset() : this(string.Empty)
		{
		}

		public TextAsset(string text)
		{
			data = Encoding.UTF8.GetBytes(text ?? string.Empty);
		}

		internal TextAsset(byte[] bytes)
		{
			data = bytes;
		}

		public string text => Encoding.UTF8.GetString(data);

		public override string ToString()
		{
			return text;
		}
	}
}
