using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

#region COM Interop
public struct RECT {
	public Int32 Left;
	public Int32 Top;
	public Int32 Right;
	public Int32 Bottom;
}

/// <summary>
/// Sequential layout keeps field order matching the native structure when it is passed to unmanaged
/// code.
/// </summary>
[ StructLayout( LayoutKind.Sequential , CharSet = CharSet.Auto ) ]
public struct GUITHREADINFO {
	/// <summary>
	/// cbSize has to be set to the structure size before the structure is passed.
	/// </summary>
	public Int32 cbSize;
	public Int32 flags;
	public Int32 hwndActive;
	public Int32 hwndFocus;
	public Int32 hwndCapture;
	public Int32 hwndMenuOwner;
	public Int32 hwndMoveSize;
	public Int32 hwndCaret;
	public RECT rcCaret;
}
#endregion

namespace Win32Util
{
	// this is the delegate that we must provide for enumeration of IE windows
	public delegate bool IECallBack(int hwnd, int lParam);
}
