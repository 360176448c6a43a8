/*
 * Static wrappers over the native TTS engine and over the messaging between a viewer and the
 * helper process. Each engine wrapper maps a native return of 0 to true and rethrows any
 * exception. Requests are built as JSON TTSMessage strings, sent by WM_COPYDATA with a
 * TTSMessageCode in dwData, and parsed back by GetTTSMessage. StartTTSProcess launches the helper
 * executable with a number argument, and _isStop tracks whether the last call was a stop or a
 * play.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Linq;


namespace TTSSharp
{
    public class TTS
    {
        /// <summary>
        /// Set by StopTTS and cleared by PlayTTS; exposed through IsStop.
        /// </summary>
        private static bool _isStop = false;

        public static bool IsStop { get { return _isStop; } }

        private static readonly string _ttsHelperProcessName = "ZenraNor";

        private static readonly string _ttsHelperFileName = string.Format("{0}.exe", _ttsHelperProcessName);
        /// <summary>
        /// Kills each running process with the helper name and waits for it to exit before starting
        /// a new one, then passes the number as the only command-line argument; exceptions are
        /// rethrown to the caller.
        /// </summary>
        public static Process StartTTSProcess(int pid)
        {
            Process p = null;

            try
            {
                var ps = Process.GetProcessesByName(_ttsHelperProcessName);

                if (ps != null && ps.Length > 0)
                {
                    ps.ToList().ForEach(proc =>
                    {
                        proc.Kill();
                        proc.WaitForExit();
                    });
                }

                p = Process.Start(_ttsHelperFileName, string.Format("{0}", pid));
            }
            catch (Exception ex)
            {
                
                throw ex;
            }

            return p;
        }

        public static bool Initialize()
        {
            bool result = false;
            try
            {
                result = (TTSNativeMethods.PTTS_Initialize() == 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        public static void UnInitialize()
        {
            try
            {
                TTSNativeMethods.PTTS_UnInitialize();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The default voice path is relative to the working directory; the native load gets
        /// language, path, 0 and speaker, and succeeds when it returns 0.
        /// </summary>
        public static bool LoadTTS(int speaker = 0, int language = 0 ,string voice = "./voices/ko_kr/")
        {
            bool result = false;
            try
            {
                result = TTSNativeMethods.PTTS_LoadEngine(language, voice, 0, speaker) == 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        public static void UnLoadTTS(int language =0)
        {
             TTSNativeMethods.PTTS_UnLoadEngine(0);
        }

        /// <summary>
        /// Unloads, then loads with the default language and voice path; the unload result is not
        /// checked, so the return reflects only the load.
        /// </summary>
        public static bool ReLoadTTS(int speaker)
        {
            TTSNativeMethods.PTTS_UnLoadEngine(0);

            return LoadTTS(speaker);
        }
        public static bool PlayTTS(IntPtr hwnd,string text, string tag, int speaker)
        {
            _isStop = false;

            bool result = false;
            try
            {
                // 1024 matches the message number the helper window's WndProc relays as playback
                // status.
                result = TTSNativeMethods.PTTS_PlayTTS(hwnd, 1024, text, tag, 0, speaker) == 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        public static bool StopTTS()
        {
            _isStop = true;
            bool result = false;
            try
            {
                result = (TTSNativeMethods.PTTS_StopTTS() == 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        public static bool PauseTTS()
        {
            bool result = false;
            try
            {
                result = (TTSNativeMethods.PTTS_PauseTTS() == 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        public static bool RestartTTS()
        {
            
            bool result = false;
            try
            {
                result = (TTSNativeMethods.PTTS_RestartTTS() == 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        
        public static TTSMessage GetTTSMessage(string message)
        {
            TTSMessage result = null;
            // Null or empty input returns null without parsing; malformed JSON throws from the
            // deserializer.
            if (string.IsNullOrEmpty(message))
            {
                return result;
            }
            try
            {
                result = JsonConvert.DeserializeObject<TTSMessage>(message);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        public static string GetTTSMessageJsonString(int speaker, int speed, int pitch, string text)
        {
            // Fixes volume at 100.
            return GetTTSMessageJsonString(speaker, speed, 100, pitch, text);
        }


        public static string GetTTSMessageJsonString(int speaker, int speed, int volume, int pitch, string text)
        {
            // For speed 90, volume 100 and pitch 110 this gives
            // <speed="90"><volume="100"><pitch="110">.
            string tag = $"<speed=\"{speed}\"><volume=\"{volume}\"><pitch=\"{pitch}\">";

            return GetTTSMessageJsonString(speaker, tag, text) ;
        }

        public static string GetTTSMessageJsonString(int speaker, string tag, string text)
        {
            var result = string.Empty;

            try
            {
                result = JsonConvert.SerializeObject(new TTSMessage { Speaker = speaker, Tag = tag, Text = text });
            }catch(Exception ex)
            {
                throw ex;
            }

            return result;
        }

        public static void SendMessage(IntPtr target, IntPtr source, int code, string message)
        {
            COPYDATASTRUCT cds;
            // cbData counts two bytes per UTF-16 character, so "True" gives 8; when the target
            // handle is zero nothing is sent.
            cds = new COPYDATASTRUCT()
            {
                dwData = new IntPtr(code),
                cbData = message.Length * 2,
                lpData = message
            };
            if (target != IntPtr.Zero)
            {
                NativeMethods.SendMessage(target, NativeMethods.WM_COPYDATA, source, ref cds);
            }
        }

        public static bool CheckSoundDevice()
        {
            bool result = false;

            try
            {
                // Any exception from the device count leaves the result false.
                result = (NativeMethods.waveOutGetNumDevs()>0);

            }catch(Exception ex)
            {
                
            }

            return result;
        }
    }
}
