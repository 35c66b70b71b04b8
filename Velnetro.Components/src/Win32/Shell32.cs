/*
 * Declares shell32 calls through P/Invoke and turns a WPF MessageBoxImage into the matching system
 * icon as an ImageSource. ShFileInfo mirrors the native Unicode SHFILEINFO layout, with
 * fixed-length string buffers, for SHGetFileInfo, and SHChangeNotify takes its event from SHCNE.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Velnetro.Components.Win32
{
	public enum SHCNE
	{
		ASSOCCHANGED = 0x08000000
	}

	public static class Shell32
	{
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct ShFileInfo
		{
			public IntPtr hIcon;
			public int iIcon;
			public uint dwAttributes;
			/// <summary>
			/// 260 is MAX_PATH, the length of the native display-name buffer.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
			public string szTypeName;
		}

		[DllImport("shell32.dll")]
		public static extern void SHChangeNotify(SHCNE wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref ShFileInfo psfi, uint cbFileInfo, uint uFlags);

		public static class Utils
		{
			/// <summary>
			/// The system's icon for the kind of message; null for None.
			/// </summary>
			public static ImageSource GetMessageBoxIcon(MessageBoxImage image)
			{
				Icon icon;
				switch (image)
				{
					case MessageBoxImage.Error:
						icon = SystemIcons.Error;
						break;
					case MessageBoxImage.Question:
						icon = SystemIcons.Question;
						break;
					case MessageBoxImage.Warning:
						icon = SystemIcons.Warning;
						break;
					case MessageBoxImage.Information:
						icon = SystemIcons.Information;
						break;
					// Hand, Stop, Exclamation and Asterisk share values with the cases above and
					// so match them; None and any other value give null.
					default:
						return null;
				}

				// Int32Rect.Empty converts the whole icon; the handle belongs to the shared
				// SystemIcons instance and is not destroyed here.
				return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
			}
		}
	}
}
