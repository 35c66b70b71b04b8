/*
 * Declares user32 calls for reading and writing a window's style bits, such as WS_SYSMENU under
 * the GWL_STYLE index, and for freeing icon handles.
 */
using System;
using System.Runtime.InteropServices;

namespace Velnetro.Components.Win32
{
	public static class User32
	{
		public const int GWL_STYLE = -16;
		public const int WS_SYSMENU = 0x80000;

		[DllImport("user32.dll", SetLastError = true)]
		public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll", SetLastError = true)]
		public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		[DllImport("user32.dll", SetLastError = true)]
		public static extern bool DestroyIcon(IntPtr hIcon);
	}
}
