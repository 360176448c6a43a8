using TTSSharp;
using Xunit;

namespace ZenraNor.Tests
{
    /// <summary>
    /// Checks the message JSON round trip and the TTS stop flag.
    /// </summary>
    public class TTSTests
    {
        [Fact]
        public void MessageJsonCarriesTagAndTextBack()
        {
            var message = TTS.GetTTSMessage(TTS.GetTTSMessageJsonString(2, 120, 40, "안녕"));
            Assert.Equal(2, message.Speaker);
            // With speaker 2 and the numbers 120 and 40, the tag holds speed 120, volume 100 and
            // pitch 40.
            Assert.Equal("<speed=\"120\"><volume=\"100\"><pitch=\"40\">", message.Tag);
            Assert.Equal("안녕", message.Text);

            message = TTS.GetTTSMessage(TTS.GetTTSMessageJsonString(1, 80, 70, 60, "hi"));
            // With speaker 1, speed 80, volume 70 and pitch 60, the tag carries all three numbers
            // as given.
            Assert.Equal("<speed=\"80\"><volume=\"70\"><pitch=\"60\">", message.Tag);

            Assert.Null(TTS.GetTTSMessage(null));
            Assert.Null(TTS.GetTTSMessage(""));
        }

        [Fact]
        public void PlayClearsIsStopAndStopSetsIt()
        {
            TTS.StopTTS();
            Assert.True(TTS.IsStop);
            TTS.PlayTTS(System.IntPtr.Zero, "hi", "", 0);
            Assert.False(TTS.IsStop);
        }
    }
}
