/*
 * Tests the helper process end to end by standing in for the viewer. Each test's form runs its
 * message loop on its own STA thread, so WndProc keeps queuing WM_COPYDATA reports while the test
 * thread blocks on them. Tests start the helper and wait for its first report, which also records
 * the helper's window. They then alternate sending a command and expecting reports in exact
 * arrival order, and xUnit's disposal of each instance kills the helper.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using TTSSharp;
using Xunit;

namespace ZenraNor.Tests
{
    /// <summary>
    /// The viewer's part, as the test's own window: starts ZenraNor.exe, sends it commands and
    /// collects the reports it sends back.
    /// </summary>
    public class HelperTests : Form
    {
        /// <summary>
        /// Filled on the UI thread and drained on the test thread; an unexpected extra report stays
        /// queued and fails the next Expect.
        /// </summary>
        private readonly BlockingCollection<string> _reports = new BlockingCollection<string>();
        private IntPtr _handle;
        private IntPtr _helperHwnd;
        private Process _helper;

        public HelperTests()
        {
            var shown = new ManualResetEventSlim();
            Load += (sender, e) => shown.Set();
            var thread = new Thread(() => Application.Run(this)) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Waiting for Load means the handle was created on the UI thread, so reading Handle
            // below does not create it on the test thread.
            shown.Wait();
            _handle = Handle;
        }

        protected override void Dispose(bool disposing)
        {
            if (_helper != null && !_helper.HasExited)
                _helper.Kill();
            base.Dispose(disposing);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == NativeMethods.WM_COPYDATA)
            {
                var data = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));
                // Set before the report is queued, so once Expect returns, Send knows the helper's
                // window.
                _helperHwnd = m.WParam;
                _reports.Add($"{(TTSMessageCode)(int)data.dwData} {data.lpData}");
            }
            base.WndProc(ref m);
        }

        private void Start()
        {
            _helper = TTS.StartTTSProcess(_handle.ToInt32());
            // Must come before any Send, since _helperHwnd stays zero until this report arrives.
            Expect("TTS_INITAILIZED True");
        }

        private void Send(TTSMessageCode code, int speaker = 0, string text = "")
        {
            TTS.SendMessage(_helperHwnd, _handle, (int)code, TTS.GetTTSMessageJsonString(speaker, 100, 50, text));
        }

        private void Expect(string report)
        {
            string next;
            // Waits up to 20 seconds for the next report, then requires it to match exactly, such
            // as "TTS_LOAD_SUCCESS True".
            Assert.True(_reports.TryTake(out next, 20000), "no report, expected " + report);
            Assert.Equal(report, next);
        }

        [Fact]
        public void StartsLoadsPlaysAndEnds()
        {
            Start();
            Send(TTSMessageCode.START);
            Expect("TTS_LOAD_SUCCESS True");
            Send(TTSMessageCode.PLAY, 0, "hello");
            Expect("TTS_PLAY_START TTS_PLAY_START");
            Expect("TTS_PLAY_END TTS_PLAY_END");
            Send(TTSMessageCode.END);
            Expect("TTS_UNLOADED False");

            // END unloaded the engine: PLAY, here with another speaker, loads it again before speaking.
            Send(TTSMessageCode.PLAY, 1, "hello");
            Expect("TTS_PLAY_START TTS_PLAY_START");
            Expect("TTS_PLAY_END TTS_PLAY_END");
        }

        [Fact]
        public void PausesStopsAndRestarts()
        {
            const string Long = "one two three four five six seven eight nine ten eleven twelve";
            Start();
            Send(TTSMessageCode.START);
            Expect("TTS_LOAD_SUCCESS True");
            Send(TTSMessageCode.PLAY, 0, Long);
            Expect("TTS_PLAY_START TTS_PLAY_START");
            Send(TTSMessageCode.PAUSE);
            // A paused speech still reports its end when it is stopped.
            Expect("TTS_PAUSED TTS_PAUSED");
            Send(TTSMessageCode.STOP);
            Expect("TTS_PLAY_END TTS_PLAY_END");

            // The speech that RESTART stops does not report its end; the new one does.
            Send(TTSMessageCode.PLAY, 0, Long);
            Expect("TTS_PLAY_START TTS_PLAY_START");
            Send(TTSMessageCode.RESTART, 0, "hello");
            Expect("TTS_PLAY_START TTS_PLAY_START");
            Expect("TTS_PLAY_END TTS_PLAY_END");
        }

        [Fact]
        public void IgnoresAnEmptyPayloadAndFailsToLoadWithoutTheVoiceFolder()
        {
            Start();
            // An empty payload brings no report, so the next report expected is the reply to END.
            TTS.SendMessage(_helperHwnd, _handle, (int)TTSMessageCode.START, "");
            Send(TTSMessageCode.END);
            Expect("TTS_UNLOADED False");

            // The path is relative to the working directory, and finally moves the folder back
            // even when the assertion fails.
            Directory.Move("voices", "voices.away");
            try
            {
                Send(TTSMessageCode.START);
                Expect("TTS_LOAD_FAIL False");
            }
            finally
            {
                Directory.Move("voices.away", "voices");
            }
        }
    }
}
