/*
 * Declares the interop enums and structures that AutoRotate passes to user32 and advapi32: the
 * rotation states it reads back, the registry notify filter, and the keyboard INPUT records it
 * builds for SendInput. INPUT wraps a union, so every record has one fixed size, which AutoRotate
 * passes as cbSize.
 */
using System;
using System.Runtime.InteropServices;

namespace AutoRotation
{
    /// <summary>
    /// AutoRotate treats only AR_ENABLED as auto-rotation on, and reports AR_NOT_SUPPORTED when the
    /// native read fails.
    /// </summary>
    public enum tagAR_STATE : uint
    {
        AR_ENABLED = 0x0,
        AR_DISABLED = 0x1,
        AR_SUPPRESSED = 0x2,
        AR_REMOTESESSION = 0x4,
        AR_MULTIMON = 0x8,
        AR_NOSENSOR = 0x10,
        AR_NOT_SUPPORTED = 0x20,
        AR_DOCKED = 0x40,
        AR_LAPTOP = 0x80
    }

    // used by SendInput.
    internal enum InputType
    {
        /// <summary>
        /// These members take the implicit values 0, 1 and 2 in order, so reordering them changes
        /// the type code that SendInput receives.
        /// </summary>
        INPUT_MOUSE,
        INPUT_KEYBOARD,
        INPUT_HARDWARE
    }

    [Flags]
    internal enum KEYEVENTF
    {
        KEYEVENTF_EXTENDEDKEY = 0x0001,
        KEYEVENTF_KEYUP = 0x0002,
        KEYEVENTF_UNICODE = 0x0004,
        KEYEVENTF_SCANCODE = 0x0008,
    }

    [Flags]
    public enum REG_NOTIFY_CHANGE : uint
    {
        NAME = (0x00000001),
        ATTRIBUTES = (0x00000002),
        LAST_SET = (0x00000004),
        SECURITY = (0x00000008),
    }

    // http://msdn.microsoft.com/en-us/library/ms646267(v=vs.85).aspx
    // In C++ this is a union, so there's magic going on behind the scenes.
    [StructLayout(LayoutKind.Sequential)]
    internal struct INPUT
    {
        public uint type;
        internal InputUnion iu;
    }
    
    [StructLayout(LayoutKind.Explicit)]
    internal struct InputUnion
    {
        /// <summary>
        /// All three members start at offset zero and overlap, so the struct is as large as its
        /// largest member, and only the one matching INPUT.type is meant to be filled.
        /// </summary>
        [FieldOffset(0)]
        internal MOUSEINPUT mi;
        [FieldOffset(0)]
        internal KEYBDINPUT ki;
        [FieldOffset(0)]
        internal HARDWAREINPUT hi;
    }

    // http://msdn.microsoft.com/en-us/library/ms646310(v=VS.85).aspx
    [StructLayout(LayoutKind.Sequential)]
    internal struct MOUSEINPUT
    {
        public int dx;
        public int dy;
        public int mouseData;
        public int dwFlags;
        public int time;
        public IntPtr dwExtraInfo;
    }

    // http://msdn.microsoft.com/en-us/library/ms646271(v=VS.85).aspx
    [StructLayout(LayoutKind.Sequential)]
    internal struct KEYBDINPUT
    {
        public ushort wVk;
        public ushort wScan;
        public uint dwFlags;
        public uint time;
        public IntPtr dwExtraInfo;
    }

    // http://msdn.microsoft.com/en-us/library/ms646269(v=VS.85).aspx
    [StructLayout(LayoutKind.Sequential)]
    internal struct HARDWAREINPUT
    {
        public int uMsg;
        public short wParamL;
        public short wParamH;
    }
}
