using System;
using System.Windows.Forms;

namespace Brarolia.Ebook.Viewer.PC.TTS
{
    static class Program
    {
        /// <summary>
        /// Runs the hidden helper window; the viewer passes its window handle as the first argument.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new BraroliaTTSHelper());
        }
    }
}
