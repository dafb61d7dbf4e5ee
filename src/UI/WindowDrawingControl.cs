/*
 * Turns repainting of a WPF window off and on by sending WM_SETREDRAW to its native handle; the
 * undo restore in BaseDevClass pairs the two calls in try/finally. Both calls do nothing while the
 * window has no handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Constructor.UI
{
	// Управляет отрисовкой интерфейса родительского окна 
	public static class WindowDrawingControl
	{
		private const int WM_SETREDRAW = 0x000B;

		[DllImport("user32.dll")]
		private static extern int SendMessage(IntPtr hWnd, int wMsg, bool wParam, int lParam);

		// Приостановить перерисовку
		public static void SuspendDrawing(Window window)
		{
			IntPtr handle = new WindowInteropHelper(window).Handle;
			if (handle != IntPtr.Zero)
			{
				SendMessage(handle, WM_SETREDRAW, false, 0);
			}
		}

		// Возобновить перерисовку
		public static void ResumeDrawing(Window window)
		{
			IntPtr handle = new WindowInteropHelper(window).Handle;
			if (handle != IntPtr.Zero)
			{
				SendMessage(handle, WM_SETREDRAW, true, 0);
				// Invalidating after redraw is re-enabled paints the changes made while it was
				// off.
				window.InvalidateVisual();
			}
		}
	}
}
