using System;
using System.Runtime.InteropServices;

namespace TTSSharp
{
    /// <summary>
    /// WM_COPYDATA payload; lpData is UTF-16, two bytes per character as cbData counts.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        public string lpData;
    }
}
