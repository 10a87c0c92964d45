using System;
using System.Globalization;

namespace Prinovex.Api
{
	public class MyUtil
	{
		/// <summary>
		/// Escapes &amp; &lt; &gt; so that a value cannot break the request XML; with bQuotes the
		/// quotes too, with bBreaks line breaks become &lt;br&gt;. null gives "".
		/// </summary>
		public static string htmlspecialchars(string str, bool bQuotes, bool bBreaks)
		{
			if(str == null)
				return "";
			System.Text.StringBuilder rt = new System.Text.StringBuilder(str);
			rt.Replace("&", "&amp;");
			rt.Replace("<", "&lt;");
			rt.Replace(">", "&gt;");
			if(bQuotes)
			{
				rt.Replace("\"", "&quot;");
				rt.Replace("'", "&#39;");
			}
			if(bBreaks)
			{
				rt.Replace("\r\n", "<br>");
				rt.Replace("\n", "<br>");
			}
			return rt.ToString();
		}

		/// <summary>
		/// The number, or 0 for null, empty or not a number.
		/// </summary>
		public static int getInt4String(string str)
		{
			int n = 0;
			int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out n);
			return n;
		}

		/// <summary>
		/// true for "true" in any case or "1", else false.
		/// </summary>
		public static bool getBool4String(string str)
		{
			return str == "1" || String.Compare(str, "true", true, CultureInfo.InvariantCulture) == 0;
		}
	}
}
