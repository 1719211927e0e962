// Stands in for the interop assembly that a COM reference to "Windows Script Host Object Model"
// gives on Windows: ComImport declarations of only the members ShortCut calls, so on Windows the
// real Windows Script Host writes and reads the .lnk. Where there is no COM, creating
// WshShellClass throws.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComImport]
    [Guid("F935DC21-1CF0-11D0-ADB9-00C04FD58A0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWshShell
    {
        [DispId(1002)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateShortcut([MarshalAs(UnmanagedType.BStr)] string PathLink);
    }

    [ComImport]
    [Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWshShortcut
    {
        [DispId(1000)]
        string Arguments { get; set; }

        [DispId(1001)]
        string Description { get; set; }

        [DispId(1002)]
        string Hotkey { get; set; }

        [DispId(1003)]
        string IconLocation { get; set; }

        [DispId(1005)]
        string TargetPath { get; set; }

        [DispId(1006)]
        int WindowStyle { get; set; }

        [DispId(1007)]
        string WorkingDirectory { get; set; }

        [DispId(2001)]
        void Save();
    }

    [ComImport]
    [Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")]
    [ClassInterface(ClassInterfaceType.None)]
    public class WshShellClass : IWshShell
    {
        [DispId(1002)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object CreateShortcut([MarshalAs(UnmanagedType.BStr)] string PathLink);
    }
}
