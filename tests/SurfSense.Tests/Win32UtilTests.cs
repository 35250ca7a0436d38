using System;
using System.Runtime.InteropServices;
using Xunit;

namespace SurfSense.Tests
{
	public class Win32UtilTests
	{
		// The README's example: cbSize from Marshal.SizeOf, the fields kept in declaration order
		// with no padding (eight Int32 fields, then the caret RECT).
		[Fact]
		public void GuiThreadInfoHasTheNativeSequentialLayout()
		{
			GUITHREADINFO info = new GUITHREADINFO();
			info.cbSize = Marshal.SizeOf(typeof(GUITHREADINFO));

			Assert.Equal(48, info.cbSize);
			Assert.Equal(new IntPtr(0), Marshal.OffsetOf(typeof(GUITHREADINFO), "cbSize"));
			Assert.Equal(new IntPtr(28), Marshal.OffsetOf(typeof(GUITHREADINFO), "hwndCaret"));
			Assert.Equal(new IntPtr(32), Marshal.OffsetOf(typeof(GUITHREADINFO), "rcCaret"));
		}
	}
}
