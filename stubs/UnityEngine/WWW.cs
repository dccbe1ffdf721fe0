// Stand-in for UnityEngine.WWW: its URL escaping.
using System.Text;

namespace UnityEngine
{
	public static class WWW
	{
		/// <summary>Form-style escaping: letters, digits and -_.!*'() stay, a space becomes '+', every other UTF-8 byte becomes %xx (lower-case hex).</summary>
		public static string EscapeURL(string s)
		{
			if (s == null)
				return null;
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.!*'()".IndexOf(c) >= 0)
					sb.Append(c);
				else if (c == ' ')
					sb.Append('+');
				else
					sb.Append('%').Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}
}
