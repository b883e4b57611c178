using System.Drawing;
using System.Windows.Forms;

namespace NorriTec
{
    /// <summary>
    /// The updater's message window, shown modally by privonix.Funcsmes.Show_InfoMessage: the
    /// message and a button that closes it, in the shared look of UiTheme. Type 0 is information;
    /// any other type shows the message in the error colour.
    /// </summary>
    public class InfoMessageBox : Form
    {
        private Label lblMessage;
        private Button btnOk;

        public InfoMessageBox(string Message, int Type)
        {
            this.lblMessage = new Label();
            this.btnOk = new Button();
            this.SuspendLayout();

            this.lblMessage.Dock = DockStyle.Fill;
            this.lblMessage.Padding = new Padding(16);
            this.lblMessage.TextAlign = ContentAlignment.MiddleCenter;
            this.lblMessage.ForeColor = Type == 0 ? UiTheme.Text : UiTheme.Error;
            this.lblMessage.Text = Message;

            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Dock = DockStyle.Bottom;
            this.btnOk.Height = 40;
            this.btnOk.Text = "تایید";
            UiTheme.StylePrimary(this.btnOk);

            this.AcceptButton = this.btnOk;
            this.BackColor = UiTheme.Background;
            this.ClientSize = new Size(440, 180);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnOk);
            this.Font = new Font(UiTheme.PreferredFont, 11F);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.RightToLeft = RightToLeft.Yes;
            this.ShowInTaskbar = false;
            this.Text = "بروزرسانی";
            this.TopMost = true;
            UiTheme.ApplyFontFallback(this);
            this.ResumeLayout(false);
        }
    }
}
