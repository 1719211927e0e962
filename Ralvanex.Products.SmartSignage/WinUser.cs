using System;
using System.Runtime.InteropServices;

namespace Ralvanex.Utilites
{
    /// <summary>
    /// user32 declarations used by MainWindow.WndProc, laid out as user32 defines them.
    /// </summary>
    internal static class WinUser
    {
        /// <summary>
        /// Sequential layout keeps the declared field order, which has to match the user32 layout.
        /// Reordering or retyping fields breaks the marshalling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// lParam of WM_WINDOWPOSCHANGING (70).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public uint flags;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWINFO
        {
            /// <summary>
            /// This must be set to Marshal.SizeOf of this struct before GetWindowInfo is called.
            /// WndProc does so.
            /// </summary>
            public uint cbSize;
            public RECT rcWindow;
            public RECT rcClient;
            public uint dwStyle;
            public uint dwExStyle;
            public uint dwWindowStatus;
            public uint cxWindowBorders;
            public uint cyWindowBorders;
            public ushort atomWindowType;
            public ushort wCreatorVersion;
        }

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowInfo(IntPtr hwnd, ref WINDOWINFO pwi);
    }
}
