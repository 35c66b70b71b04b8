/*
 * Converts an existing path to its short 8.3 form through GetShortPathNameW, asking for the needed
 * buffer size before filling the buffer.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Velnetro.Components.Win32.Kernel32
{
	public static class Utils
	{
		[DllImport("kernel32.dll", EntryPoint = "GetShortPathNameW", CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern uint GetShortPathName(string lpszLongPath, StringBuilder lpszShortPath, uint cchBuffer);

		/// <summary>
		/// The short (8.3) form of an existing path; empty when the call fails.
		/// </summary>
		public static string GetShortPathName(string path)
		{
			// With no buffer and a size of zero, the call returns the required length, including
			// the terminating null, or zero when the path cannot be resolved.
			uint length = GetShortPathName(path, null, 0);
			if (length == 0)
			{
				return string.Empty;
			}

			var shortPath = new StringBuilder((int)length);
			return GetShortPathName(path, shortPath, length) == 0 ? string.Empty : shortPath.ToString();
		}
	}
}
