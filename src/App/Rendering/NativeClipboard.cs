/*
 * Declares Win32 clipboard functions from user32.dll for direct calls. Callers open the clipboard,
 * read or replace its data, and then close it. Because SetLastError is set, a failure code can be
 * read through Marshal.GetLastWin32Error after a false or zero return.
 */
namespace App.Rendering
{
	internal class NativeClipboard
	{
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "OpenClipboard", ExactSpelling = true, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern bool OpenClipboard(System.IntPtr newOwner);

		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "EmptyClipboard", ExactSpelling = true, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern bool EmptyClipboard();

		/// <summary>
		/// On success the system takes ownership of the memory handle, so the caller must not free
		/// it. A zero return means the data was not placed.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetClipboardData", ExactSpelling = true, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern System.IntPtr SetClipboardData(int format, System.IntPtr memory);

		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "CloseClipboard", ExactSpelling = true, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern bool CloseClipboard();

		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetClipboardData", ExactSpelling = true, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern System.IntPtr GetClipboardData(int format);

		/// <summary>
		/// Declared as short here, where non-zero means the format is available.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "IsClipboardFormatAvailable", ExactSpelling = true, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern short IsClipboardFormatAvailable(int format);
	}
}
