/*
 * Declares user32.dll calls to find a top-level window, get its root ancestor, hide or show it and
 * change its z-order, together with the Win32 constant values those calls take.
 */
using System;
using System.Runtime.InteropServices;

namespace Bridetra.Lib
{
    public static class WindowHelper
    {
        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(
           string lpClassName,
           string lpWindowName
        );

        [DllImport("user32.dll")]
        public static extern IntPtr GetAncestor(
           IntPtr hwnd,
           uint gaFlags
        );

        public const uint GA_ROOT = 2;

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(
           IntPtr hWnd,
           int nCmdShow
        );
        public const int SW_HIDE = 0x00;
        public const int SW_SHOWNOACTIVATE = 4;

        public static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(
           IntPtr hWnd,
           IntPtr hWndInsertAfter,
           int X,
           int Y,
           int cx,
           int cy,
           uint uFlags
        );
        /// <summary>
        /// These flags combine with bitwise OR; SWP_NOSIZE | SWP_NOMOVE | SWP_NOACTIVATE is 0x0013
        /// and changes only the z-order without activating the window.
        /// </summary>
        public const uint SWP_NOSIZE = 0x0001;
        public const uint SWP_NOMOVE = 0x0002;
        public const uint SWP_NOACTIVATE = 0x0010;
    }
}
