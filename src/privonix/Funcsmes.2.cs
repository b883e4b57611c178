using System;

namespace privonix
{
    class Funcsmes
    {
        public static void Show_InfoMessage(string Message, int Type)
        {
            NorriTec.InfoMessageBox f = new NorriTec.InfoMessageBox(Message, Type);
            f.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;

            // ShowDialog blocks until the box is closed, so the caller resumes only after the user
            // dismisses it.
            f.ShowDialog();

        }
    }
}
