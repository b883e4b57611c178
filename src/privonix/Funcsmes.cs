using System;
using System.Windows.Forms;
using NorriTec;

namespace privonix
{
    class Funcsmes
    {
        /// <summary>
        /// برای نمایش پیغام به کاربر در برنامه از این متد باید استفاده شود
        /// </summary>
        public static void Show_InfoMessage(string Message, int Type)
        {
            using (InfoMessageBox frm_InfoMessage = new InfoMessageBox(Message, Type))
            {
                frm_InfoMessage.StartPosition = FormStartPosition.CenterScreen;
                // Modal: the calling code waits here until the user closes the message.
                frm_InfoMessage.ShowDialog();
            }
        }
    }
}
