/*
 * Declares the speech engine's native calls for P/Invoke; string arguments use the default ANSI
 * marshaling, since no CharSet is given.
 */
using System;
using System.Runtime.InteropServices;

namespace TTSSharp
{
    /// <summary>
    /// Entry points of the native speech engine; each returns 0 on success.
    /// </summary>
    public class TTSNativeMethods
    {
        /// <summary>
        /// Resolved by the Windows DLL search when the first of these methods is called, so a
        /// missing file shows up then as a DllNotFoundException, not when the class loads.
        /// </summary>
        private const string EngineDll = "PTTS.dll";

        [DllImport(EngineDll)]
        public static extern int PTTS_Initialize();

        [DllImport(EngineDll)]
        public static extern int PTTS_UnInitialize();

        [DllImport(EngineDll)]
        public static extern int PTTS_LoadEngine(int language, string voicePath, int engine, int speaker);

        [DllImport(EngineDll)]
        public static extern int PTTS_UnLoadEngine(int engine);

        [DllImport(EngineDll)]
        public static extern int PTTS_PlayTTS(IntPtr hwnd, int msg, string text, string tag, int engine, int speaker);

        [DllImport(EngineDll)]
        public static extern int PTTS_StopTTS();

        [DllImport(EngineDll)]
        public static extern int PTTS_PauseTTS();

        [DllImport(EngineDll)]
        public static extern int PTTS_RestartTTS();
    }
}
