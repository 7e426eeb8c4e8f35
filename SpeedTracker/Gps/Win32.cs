using System;
using System.Runtime.InteropServices;

namespace SpeedTracker.Gps
{
	/// <summary>
	/// Contains WIN32 APIs used by the Location Provider.
	/// </summary>
	public class Win32
	{
		/// <summary>
		/// Initializes the allocated memory contents to zero.
		/// </summary>
		public const int LMEM_ZEROINIT = 0x0040;

		/// <summary>
		/// Allocates the specified number of bytes from heap using LocalAlloc.
		/// </summary>
		/// <param name="flags">Specifies the memory allocation flags.</param>
		/// <param name="byteCount">Specifies the number of bytes required.</param>
		/// <returns></returns>
		[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "#33", SetLastError = true)]
		public static extern IntPtr LocalAlloc(int flags, int byteCount);

		/// <summary>
		/// Frees the specified local memory object and invalidates its handle using Win32 LocalFree.
		/// </summary>
		/// <param name="hMem">Identifier of the local memory object.</param>
		[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "#36", SetLastError = true)]
		public static extern IntPtr LocalFree(IntPtr hMem);
	}
}
