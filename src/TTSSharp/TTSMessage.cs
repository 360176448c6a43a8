/*
 * JSON payload sent in WM_COPYDATA: a speaker number, a markup tag string and the text to speak.
 */
namespace TTSSharp
{
    public class TTSMessage
    {
        public int Speaker { get; set; }
        public string Tag { get; set; }
        public string Text { get; set; }
    }
}
