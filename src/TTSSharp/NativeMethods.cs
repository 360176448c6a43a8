using System;
using System.Runtime.InteropServices;

namespace TTSSharp
{
    /// <summary>
    /// Declarations of user32 and winmm entry points used for cross-process messaging and sound
    /// device detection.
    /// </summary>
    public class NativeMethods
    {
        public const int WM_COPYDATA = 0x004A;

        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(String lpClassName, String lpWindowName);

        /// <summary>
        /// Unicode marshalling matters because cbData is computed as two bytes per character.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        [DllImport("winmm.dll")]
        public static extern int waveOutGetNumDevs();
    }
}
