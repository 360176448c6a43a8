/*
 * Codes carried in COPYDATASTRUCT.dwData. Values 0 to 5 name requests that the helper window
 * handles, and values from 6 up name status replies.
 */
namespace TTSSharp
{
    public enum TTSMessageCode : int
    {
        START = 0,
        END = 1,
        PLAY = 2,
        STOP = 3,
        PAUSE = 4,
        RESTART = 5,
        TTS_INITAILIZED = 6,
        TTS_UNINITAILIZED = 7,
        TTS_LOAD_SUCCESS = 8,
        TTS_LOAD_FAIL = 9,
        TTS_UNLOADED = 10,
        TTS_PLAY_START = 11,
        TTS_PLAY_END = 12,
        TTS_PAUSED = 13,
        TTS_STOPED = 14,
        TTS_RESTART = 15,
    }
}
