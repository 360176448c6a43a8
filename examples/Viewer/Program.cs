/*
 * Drives the speech helper from a console. The form starts the helper with its own window handle.
 * Each WM_COPYDATA report is printed as code and payload. The first report also supplies the
 * helper's handle and starts a background thread that turns input lines into messages to it. End
 * of input closes the form, which kills the helper if it is still running.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using TTSSharp;

namespace Viewer
{
    /// <summary>
    /// Example of the viewer's part: starts the helper, sends it the commands typed on standard input
    /// (START 0, PLAY 0 text, PAUSE, STOP, RESTART 0 text, END) and prints every report it sends back.
    /// </summary>
    class ViewerForm : Form
    {
        private IntPtr _handle;
        /// <summary>
        /// Zero until the first report arrives; the wParam of WM_COPYDATA names the sending window.
        /// </summary>
        private IntPtr _helperHwnd = IntPtr.Zero;
        private System.Diagnostics.Process _helper;
        private Thread _reader;

        public ViewerForm()
        {
            Text = "Viewer";
            Load += (sender, e) =>
            {
                _handle = Handle;
                _helper = TTS.StartTTSProcess(_handle.ToInt32());
            };
            FormClosed += (sender, e) =>
            {
                if (!_helper.HasExited)
                    _helper.Kill();
            };
        }

        private void ReadCommands()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Splitting into at most three parts lets the text keep its spaces: "play 1 good
                // morning" gives "play", "1" and "good morning".
                var parts = line.Trim().Split(new[] { ' ' }, 3);
                TTSMessageCode code;
                // The command is matched ignoring case; a blank line leaves an empty first part
                // and is reported as unknown.
                if (!Enum.TryParse(parts[0], true, out code))
                {
                    Console.WriteLine("unknown command: {0}", line);
                    continue;
                }
                int speaker = parts.Length > 1 ? int.Parse(parts[1]) : 0;
                string text = parts.Length > 2 ? parts[2] : "";
                TTS.SendMessage(_helperHwnd, _handle, (int)code, TTS.GetTTSMessageJsonString(speaker, 100, 50, text));
            }
            // Input ended: give the last reports time to arrive.
            Thread.Sleep(2000);
            // Close must run on the UI thread, so it is queued there instead of being called from
            // this reader thread.
            BeginInvoke(new Action(Close));
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == NativeMethods.WM_COPYDATA)
            {
                var data = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));
                _helperHwnd = m.WParam;
                Console.WriteLine("{0} {1}", (TTSMessageCode)(int)data.dwData, data.lpData);
                if (_reader == null)
                {
                    _reader = new Thread(ReadCommands) { IsBackground = true };
                    _reader.Start();
                }
            }
            base.WndProc(ref m);
        }

        [STAThread]
        static void Main()
        {
            Application.Run(new ViewerForm());
        }
    }
}
