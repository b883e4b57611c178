using System;
using System.Windows.Forms;

namespace NorriTec
{
    static class Program
    {
        /// <summary>
        /// The command line, read by UpdateBradeto: "AutoClientUpdate" starts the update by itself
        /// on a client.
        /// </summary>
        public static string[] Args;

        [STAThread]
        static void Main(string[] args)
        {
            Args = args;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new UpdateBradeto());
        }
    }
}
