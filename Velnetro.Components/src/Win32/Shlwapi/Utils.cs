using System.Runtime.InteropServices;
using System.Text;

namespace Velnetro.Components.Win32.Shlwapi
{
	/// <summary>
	/// ASSOCSTR values of AssocQueryString.
	/// </summary>
	public enum AssocStr
	{
		Command = 1,
		Executable = 2,
		Exefile = Executable,
		Filedescription = 3,
		FriendlyAppName = 4,
		Apptitle = FriendlyAppName
	}

	public static class Utils
	{
		private const int S_OK = 0;
		private const int S_FALSE = 1;

		[DllImport("shlwapi.dll", EntryPoint = "AssocQueryStringW", CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern int AssocQueryString(uint flags, AssocStr str, string pszAssoc, string pszExtra, StringBuilder pszOut, ref uint pcchOut);

		/// <summary>
		/// What the system registers for the extension, e.g. its command line or program; null
		/// when nothing is registered.
		/// </summary>
		public static string FileExtentionInfo(AssocStr assocStr, string extension)
		{
			uint length = 0;
			if (AssocQueryString(0, assocStr, extension, null, null, ref length) != S_FALSE)
			{
				return null;
			}

			var text = new StringBuilder((int)length);
			return AssocQueryString(0, assocStr, extension, null, text, ref length) == S_OK ? text.ToString() : null;
		}
	}
}
