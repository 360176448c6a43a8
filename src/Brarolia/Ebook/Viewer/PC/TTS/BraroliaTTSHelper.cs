/*
 * Runs as a minimized window kept out of the taskbar that drives the native TTS engine for a
 * viewer window. At load it reads a number from the command line as the viewer's handle,
 * initializes the engine and reports the result. Requests arrive as WM_COPYDATA messages carrying
 * a TTSMessageCode and a JSON TTSMessage. Each request updates the shared load and speaker state
 * and may reply through TTS.SendMessage. Playback notifications arrive as message 1024 and are
 * relayed to the viewer as status codes.
 */
using System;
using System.Windows.Forms;
using TTSSharp;

namespace Brarolia.Ebook.Viewer.PC.TTS
{
    public partial class BraroliaTTSHelper : Form
    {
        /// <summary>
        /// Window that receives status replies; set from the command line at load and replaced by
        /// the sender handle carried in each WM_COPYDATA's WParam.
        /// </summary>
        private IntPtr _viewerHwnd = IntPtr.Zero;

        private int _viewerPid = 0;
        /// <summary>
        /// Speaker whose engine is loaded; PLAY compares against it to decide whether a reload is
        /// needed.
        /// </summary>
        private int _currentSpeaker = 0;

        private bool _ttsIsInitialized = false;
        /// <summary>
        /// True while an engine load has succeeded and no later END or failed reload has cleared
        /// it.
        /// </summary>
        private bool _ttsIsLoaded = false;
        /// <summary>
        /// Set by RESTART so the next playback notification with WParam 4 is swallowed instead of
        /// reported as TTS_PLAY_END.
        /// </summary>
        private bool _isRestart = false;

        public BraroliaTTSHelper()
        {
            InitializeComponent();

            this.Load += BraroliaTTSHelper_Load;
            this.FormClosing += BraroliaTTSHelper_FormClosing;
        }

        private void BraroliaTTSHelper_Load(object sender, EventArgs e)
        {
            var cmds = Environment.GetCommandLineArgs();

            if (cmds != null && cmds.Length > 1)
            {
                // On a parse failure TryParse leaves 0, which skips the handle setup and the
                // load-time reply.
                int.TryParse(cmds[1], out _viewerPid);
            }

            if (_viewerPid != 0)
            {
                _viewerHwnd = new IntPtr(_viewerPid);
            }

            // The native call returns 0 on success; a failure here is retried on the next
            // WM_COPYDATA.
            _ttsIsInitialized = (TTSNativeMethods.PTTS_Initialize()==0);

            if(_viewerHwnd!=IntPtr.Zero)
                TTSSharp.TTS.SendMessage(_viewerHwnd, this.Handle,(int) TTSMessageCode.TTS_INITAILIZED, $"{_ttsIsInitialized}");
        }

        private void BraroliaTTSHelper_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Releases the native engine that was initialized at load or in WndProc.
            TTSNativeMethods.PTTS_UnInitialize();
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == NativeMethods.WM_COPYDATA)
            {
                // TTS.SendMessage puts the sender's handle in WParam, so later replies go to
                // whoever sent the latest request.
                _viewerHwnd = m.WParam;

                if (!_ttsIsInitialized)
                {
                    _ttsIsInitialized = (TTSNativeMethods.PTTS_Initialize() == 0);
                }

                var data = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));

                var code = (TTSMessageCode)(int) data.dwData;

                // Null when lpData is empty, in which case the request code is ignored entirely.
                var message = TTSSharp.TTS.GetTTSMessage(data.lpData);

                if(message != null)
                {
                    if(code == TTSMessageCode.START)
                    {
                        //start
                        _currentSpeaker = message.Speaker;

                        _ttsIsLoaded = TTSSharp.TTS.LoadTTS(_currentSpeaker);

                        TTSSharp.TTS.SendMessage(_viewerHwnd, this.Handle, _ttsIsLoaded? (int)TTSMessageCode.TTS_LOAD_SUCCESS : (int) TTSMessageCode.TTS_LOAD_FAIL, $"{_ttsIsLoaded}");
                        
                    } else if(code == TTSMessageCode.PLAY)
                    {
                        
                        // Reload only when nothing is loaded or the speaker changed;
                        // _currentSpeaker moves only on success, so a failed reload is retried by
                        // the next PLAY, and PLAY does nothing while no engine is loaded.
                        if(!_ttsIsLoaded || _currentSpeaker != message.Speaker)
                        {
                            // reload tts
                            _ttsIsLoaded = TTSSharp.TTS.ReLoadTTS(message.Speaker);
                            if (_ttsIsLoaded)
                            {
                                _currentSpeaker = message.Speaker;
                            }
                        }

                        if (_ttsIsLoaded)
                            TTSSharp.TTS.PlayTTS(this.Handle, message.Text, message.Tag, message.Speaker);
                    }else if(code == TTSMessageCode.STOP)
                    {
                        TTSSharp.TTS.StopTTS();
                    }else if(code== TTSMessageCode.PAUSE)
                    {
                        TTSSharp.TTS.PauseTTS();
                    }else if(code == TTSMessageCode.RESTART)
                    {

                        _isRestart = true;
                        // Reload and play only after a successful stop; if stopping fails, the
                        // load state is left untouched.
                        var stop = TTSSharp.TTS.StopTTS();

                        var load = stop && TTSSharp.TTS.ReLoadTTS(message.Speaker);

                        if (stop && load)
                        {
                            _ttsIsLoaded = true;
                            _currentSpeaker = message.Speaker;

                            TTSSharp.TTS.PlayTTS(this.Handle, message.Text, message.Tag, message.Speaker);
                        }
                        else if (stop)
                            _ttsIsLoaded = false;

                    }else if(code == TTSMessageCode.END)
                    {
                        TTSSharp.TTS.StopTTS();

                        TTSSharp.TTS.UnLoadTTS();

                        _ttsIsLoaded = false;

                        // Replies with the text False, since the flag was just cleared.
                        TTSSharp.TTS.SendMessage(_viewerHwnd, this.Handle, (int)TTSMessageCode.TTS_UNLOADED, $"{_ttsIsLoaded}");
                    }

                }

                
            }

            // 1024 is the message number passed to PTTS_PlayTTS; WParam 1, 2 and 3 are relayed as
            // play start, paused and restart, and 4 as play end unless a RESTART is pending.
            if (m.Msg == 1024)
            {
               
                if((int)m.WParam == 1)
                {
                    TTSSharp.TTS.SendMessage(_viewerHwnd, this.Handle, (int)TTSMessageCode.TTS_PLAY_START, "TTS_PLAY_START");
                }
                if ((int)m.WParam == 2)
                {
                    TTSSharp.TTS.SendMessage(_viewerHwnd, this.Handle, (int)TTSMessageCode.TTS_PAUSED, "TTS_PAUSED");
                }
                if ((int)m.WParam == 3)
                {
                    TTSSharp.TTS.SendMessage(_viewerHwnd, this.Handle, (int)TTSMessageCode.TTS_RESTART, "TTS_RESTART");
                }
                else if((int)m.WParam == 4)
                {
                    // Only one WParam 4 notification is suppressed per RESTART, after which the
                    // flag is reset.
                    if (!_isRestart)
                    {
                        TTSSharp.TTS.SendMessage(_viewerHwnd, this.Handle, (int)TTSMessageCode.TTS_PLAY_END, "TTS_PLAY_END");
                    }
                    if (_isRestart)
                    {
                        _isRestart = false;
                    }
                }
            }
            // Every message, handled here or not, still reaches the base form procedure.
            base.WndProc(ref m);
        }
    }
}
