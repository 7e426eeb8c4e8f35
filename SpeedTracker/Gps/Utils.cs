using System;

namespace SpeedTracker.Gps
{
	/// <summary>
	/// Utils are some useful Win32 calls for a Mobile device that isn't in
	/// the framework at this time.
	/// </summary>
	public class Utils
	{
		/// <summary>
		/// Allocates the specified number of bytes from heap using LocalAlloc.
		/// </summary>
		/// <param name="byteCount">Specifies the number of bytes required.</param>
		/// <returns></returns>
		public static IntPtr LocalAlloc(int byteCount)
		{
			// use LMEM_ZEROINIT flag to initialize memory to zero
			IntPtr ptr = Win32.LocalAlloc(Win32.LMEM_ZEROINIT, byteCount);

			// A null handle signals failed allocation and must never reach callers.
			if (ptr == IntPtr.Zero)
			{
				throw new OutOfMemoryException();
			}

			return ptr;
		}

		/// <summary>
		/// Frees the specified local memory object and invalidates its handle using Win32 LocalFree.
		/// </summary>
		/// <param name="hMem">Identifier of the local memory object.</param>
		public static void LocalFree(IntPtr hMem)
		{
			IntPtr ptr = Win32.LocalFree(hMem);

			// LocalFree returns null on success and the original handle on failure, so any
			// non-null result means the block is still allocated.
			if (ptr != IntPtr.Zero)
			{
				// an error occured
				throw new ArgumentException();
			}
		}
	}
}
