using System;
using System.Runtime.InteropServices;
using Xunit;

namespace SurfSense.Tests
{
	public class Win32UtilTests
	{
		// The README's example: cbSize from Marshal.SizeOf, the fields kept in declaration order
		// with no padding (seven Int32 fields, then the RECT).
		[Fact]
		public void GuiThreadInfoHasTheNativeSequentialLayout()
		{
			GUITHREADINFO info = new GUITHREADINFO();
			info.cbSize = Marshal.SizeOf(typeof(GUITHREADINFO));

			Assert.Equal(44, info.cbSize);
			Assert.Equal(new IntPtr(0), Marshal.OffsetOf(typeof(GUITHREADINFO), "cbSize"));
			Assert.Equal(new IntPtr(28), Marshal.OffsetOf(typeof(GUITHREADINFO), "hwndCaret"));
		}
	}
}
