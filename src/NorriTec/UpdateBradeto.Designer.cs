namespace NorriTec
{
    partial class UpdateBradeto
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateBradeto));
            this.panel5 = new System.Windows.Forms.Panel();
            this.btnGetLastChange = new System.Windows.Forms.Button();
            this.txtNewVersion = new System.Windows.Forms.Label();
            this.txtNowVersion = new System.Windows.Forms.Label();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.lblWait = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.UpdateProgressBar = new System.Windows.Forms.ProgressBar();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel11 = new System.Windows.Forms.Panel();
            this.dgvList = new System.Windows.Forms.DataGridView();
            this.RowNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Comment = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StateText = new System.Windows.Forms.DataGridViewLinkColumn();
            this.ErrorComment = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel12 = new System.Windows.Forms.Panel();
            this.btnExit = new System.Windows.Forms.Button();
            this.panel8 = new System.Windows.Forms.Panel();
            this.panel10 = new System.Windows.Forms.Panel();
            this.panel9 = new System.Windows.Forms.Panel();
            this.lblUpdatePrecent = new System.Windows.Forms.Label();
            this.DownloadPanel = new System.Windows.Forms.Panel();
            this.panel7 = new System.Windows.Forms.Panel();
            this.DownloadProgressBar = new System.Windows.Forms.ProgressBar();
            this.panel6 = new System.Windows.Forms.Panel();
            this.lblProcess = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.lblFileSize = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.lblSpeed = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.timer_first = new System.Windows.Forms.Timer(this.components);
            this.ErrorPanel = new System.Windows.Forms.Panel();
            this.btnDownloadByBrowser = new System.Windows.Forms.Button();
            this.panel5.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel11.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvList)).BeginInit();
            this.panel12.SuspendLayout();
            this.panel8.SuspendLayout();
            this.panel10.SuspendLayout();
            this.panel9.SuspendLayout();
            this.DownloadPanel.SuspendLayout();
            this.panel7.SuspendLayout();
            this.panel6.SuspendLayout();
            this.ErrorPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel5
            // 
            this.panel5.BackColor = System.Drawing.Color.FromArgb(33, 64, 154);
            this.panel5.Controls.Add(this.btnGetLastChange);
            this.panel5.Controls.Add(this.txtNewVersion);
            this.panel5.Controls.Add(this.txtNowVersion);
            this.panel5.Controls.Add(this.btnUpdate);
            this.panel5.Controls.Add(this.lblWait);
            this.panel5.Controls.Add(this.label4);
            this.panel5.Controls.Add(this.label3);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel5.Location = new System.Drawing.Point(0, 0);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(817, 116);
            this.panel5.TabIndex = 0;
            // 
            // btnGetLastChange
            // 
            this.btnGetLastChange.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnGetLastChange.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btnGetLastChange.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnGetLastChange.Font = new System.Drawing.Font("B Nazanin", 14F, System.Drawing.FontStyle.Bold);
            this.btnGetLastChange.ForeColor = System.Drawing.Color.White;
            this.btnGetLastChange.Location = new System.Drawing.Point(12, 56);
            this.btnGetLastChange.Name = "btnGetLastChange";
            this.btnGetLastChange.Size = new System.Drawing.Size(235, 45);
            this.btnGetLastChange.TabIndex = 14;
            this.btnGetLastChange.Text = "دریافت آخرین تغییرات نسخه";
            this.btnGetLastChange.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnGetLastChange.UseVisualStyleBackColor = true;
            this.btnGetLastChange.Visible = false;
            this.btnGetLastChange.Click += new System.EventHandler(this.btnGetLastChange_Click);
            // 
            // txtNewVersion
            // 
            this.txtNewVersion.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.txtNewVersion.Font = new System.Drawing.Font("B Yekan", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(178)));
            this.txtNewVersion.ForeColor = System.Drawing.Color.White;
            this.txtNewVersion.Location = new System.Drawing.Point(89, 9);
            this.txtNewVersion.Name = "txtNewVersion";
            this.txtNewVersion.Size = new System.Drawing.Size(137, 27);
            this.txtNewVersion.TabIndex = 13;
            this.txtNewVersion.Text = "6.2.8.5";
            // 
            // txtNowVersion
            // 
            this.txtNowVersion.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.txtNowVersion.Font = new System.Drawing.Font("B Yekan", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(178)));
            this.txtNowVersion.ForeColor = System.Drawing.Color.White;
            this.txtNowVersion.Location = new System.Drawing.Point(458, 9);
            this.txtNowVersion.Name = "txtNowVersion";
            this.txtNowVersion.Size = new System.Drawing.Size(137, 27);
            this.txtNowVersion.TabIndex = 12;
            this.txtNowVersion.Text = "6.2.8.5";
            // 
            // btnUpdate
            // 
            this.btnUpdate.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnUpdate.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btnUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnUpdate.Font = new System.Drawing.Font("B Nazanin", 14F, System.Drawing.FontStyle.Bold);
            this.btnUpdate.ForeColor = System.Drawing.Color.White;
            this.btnUpdate.Location = new System.Drawing.Point(291, 56);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(235, 45);
            this.btnUpdate.TabIndex = 8;
            this.btnUpdate.Text = "شروع بروز رسانی";
            this.btnUpdate.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Visible = false;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // lblWait
            // 
            this.lblWait.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblWait.Font = new System.Drawing.Font("B Nazanin", 14F, System.Drawing.FontStyle.Bold);
            this.lblWait.ForeColor = System.Drawing.Color.White;
            this.lblWait.Location = new System.Drawing.Point(0, 45);
            this.lblWait.Name = "lblWait";
            this.lblWait.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.lblWait.Size = new System.Drawing.Size(817, 71);
            this.lblWait.TabIndex = 11;
            this.lblWait.Text = "لطفا چند لحظه منتظر بمانید ...";
            this.lblWait.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label4
            // 
            this.label4.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label4.Font = new System.Drawing.Font("B Yekan", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(178)));
            this.label4.ForeColor = System.Drawing.Color.White;
            this.label4.Location = new System.Drawing.Point(601, 10);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(127, 26);
            this.label4.TabIndex = 7;
            this.label4.Text = "نسخه فعلی : ";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.label3.Font = new System.Drawing.Font("B Yekan", 14.25F, System.Drawing.FontStyle.Bold);
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.Location = new System.Drawing.Point(232, 10);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(139, 27);
            this.label3.TabIndex = 9;
            this.label3.Text = "آخرین نسخه : ";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label13
            // 
            this.label13.Dock = System.Windows.Forms.DockStyle.Right;
            this.label13.Font = new System.Drawing.Font("B Nazanin", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(178)));
            this.label13.Location = new System.Drawing.Point(668, 0);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(129, 30);
            this.label13.TabIndex = 11;
            this.label13.Text = "بروز رسانی نرم افزار : ";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // UpdateProgressBar
            // 
            this.UpdateProgressBar.BackColor = System.Drawing.Color.White;
            this.UpdateProgressBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.UpdateProgressBar.Location = new System.Drawing.Point(0, 0);
            this.UpdateProgressBar.Name = "UpdateProgressBar";
            this.UpdateProgressBar.Size = new System.Drawing.Size(817, 30);
            this.UpdateProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.UpdateProgressBar.TabIndex = 2;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.FromArgb(192, 255, 255);
            this.panel2.Controls.Add(this.panel11);
            this.panel2.Controls.Add(this.panel12);
            this.panel2.Controls.Add(this.panel8);
            this.panel2.Controls.Add(this.DownloadPanel);
            this.panel2.Controls.Add(this.ErrorPanel);
            this.panel2.Controls.Add(this.panel5);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(817, 574);
            this.panel2.TabIndex = 3;
            // 
            // panel11
            // 
            this.panel11.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel11.BackColor = System.Drawing.Color.FromArgb(192, 255, 255);
            this.panel11.Controls.Add(this.dgvList);
            this.panel11.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel11.Location = new System.Drawing.Point(0, 296);
            this.panel11.Name = "panel11";
            this.panel11.Size = new System.Drawing.Size(817, 226);
            this.panel11.TabIndex = 3;
            // 
            // dgvList
            // 
            this.dgvList.AllowUserToAddRows = false;
            this.dgvList.AllowUserToDeleteRows = false;
            this.dgvList.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.dgvList.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvList.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dgvList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("B Nazanin", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(178)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvList.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dgvList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.RowNumber,
            this.Comment,
            this.StateText,
            this.ErrorComment});
            this.dgvList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvList.Location = new System.Drawing.Point(0, 0);
            this.dgvList.Name = "dgvList";
            this.dgvList.ReadOnly = true;
            this.dgvList.RowHeadersVisible = false;
            this.dgvList.RowTemplate.DefaultCellStyle.Font = new System.Drawing.Font("B Nazanin", 12F, System.Drawing.FontStyle.Bold);
            this.dgvList.RowTemplate.Height = 30;
            this.dgvList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvList.Size = new System.Drawing.Size(817, 226);
            this.dgvList.TabIndex = 15;
            // 
            // RowNumber
            // 
            this.RowNumber.DataPropertyName = "RowNumber";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.RowNumber.DefaultCellStyle = dataGridViewCellStyle3;
            this.RowNumber.HeaderText = "ردیف";
            this.RowNumber.Name = "RowNumber";
            this.RowNumber.ReadOnly = true;
            this.RowNumber.Width = 50;
            // 
            // Comment
            // 
            this.Comment.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Comment.DataPropertyName = "Comment";
            this.Comment.HeaderText = "شرح عملیات";
            this.Comment.Name = "Comment";
            this.Comment.ReadOnly = true;
            // 
            // StateText
            // 
            this.StateText.DataPropertyName = "StateText";
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.StateText.DefaultCellStyle = dataGridViewCellStyle4;
            this.StateText.HeaderText = "وضعیت";
            this.StateText.Name = "StateText";
            this.StateText.ReadOnly = true;
            this.StateText.Width = 75;
            // 
            // ErrorComment
            // 
            this.ErrorComment.DataPropertyName = "ErrorComment";
            this.ErrorComment.HeaderText = "ErrorComment";
            this.ErrorComment.Name = "ErrorComment";
            this.ErrorComment.ReadOnly = true;
            this.ErrorComment.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ErrorComment.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.ErrorComment.Visible = false;
            // 
            // panel12
            // 
            this.panel12.BackColor = System.Drawing.Color.FromArgb(33, 64, 154);
            this.panel12.Controls.Add(this.btnExit);
            this.panel12.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel12.Location = new System.Drawing.Point(0, 522);
            this.panel12.Name = "panel12";
            this.panel12.Size = new System.Drawing.Size(817, 52);
            this.panel12.TabIndex = 16;
            // 
            // btnExit
            // 
            this.btnExit.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnExit.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btnExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnExit.Font = new System.Drawing.Font("B Nazanin", 14F, System.Drawing.FontStyle.Bold);
            this.btnExit.ForeColor = System.Drawing.Color.White;
            this.btnExit.Location = new System.Drawing.Point(333, 6);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(153, 40);
            this.btnExit.TabIndex = 16;
            this.btnExit.Text = "خروج";
            this.btnExit.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // panel8
            // 
            this.panel8.BackColor = System.Drawing.Color.FromArgb(128, 128, 255);
            this.panel8.Controls.Add(this.panel10);
            this.panel8.Controls.Add(this.panel9);
            this.panel8.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel8.Location = new System.Drawing.Point(0, 236);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(817, 60);
            this.panel8.TabIndex = 2;
            // 
            // panel10
            // 
            this.panel10.Controls.Add(this.UpdateProgressBar);
            this.panel10.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel10.Location = new System.Drawing.Point(0, 30);
            this.panel10.Name = "panel10";
            this.panel10.Size = new System.Drawing.Size(817, 30);
            this.panel10.TabIndex = 2;
            // 
            // panel9
            // 
            this.panel9.BackColor = System.Drawing.Color.FromArgb(0, 192, 243);
            this.panel9.Controls.Add(this.lblUpdatePrecent);
            this.panel9.Controls.Add(this.label13);
            this.panel9.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel9.Location = new System.Drawing.Point(0, 0);
            this.panel9.Name = "panel9";
            this.panel9.Padding = new System.Windows.Forms.Padding(0, 0, 20, 0);
            this.panel9.Size = new System.Drawing.Size(817, 30);
            this.panel9.TabIndex = 1;
            // 
            // lblUpdatePrecent
            // 
            this.lblUpdatePrecent.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblUpdatePrecent.Font = new System.Drawing.Font("B Yekan", 12F, System.Drawing.FontStyle.Bold);
            this.lblUpdatePrecent.Location = new System.Drawing.Point(469, 0);
            this.lblUpdatePrecent.Name = "lblUpdatePrecent";
            this.lblUpdatePrecent.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblUpdatePrecent.Size = new System.Drawing.Size(199, 30);
            this.lblUpdatePrecent.TabIndex = 17;
            this.lblUpdatePrecent.Text = "0";
            this.lblUpdatePrecent.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // DownloadPanel
            // 
            this.DownloadPanel.BackColor = System.Drawing.Color.FromArgb(192, 255, 255);
            this.DownloadPanel.Controls.Add(this.panel7);
            this.DownloadPanel.Controls.Add(this.panel6);
            this.DownloadPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.DownloadPanel.Location = new System.Drawing.Point(0, 176);
            this.DownloadPanel.Name = "DownloadPanel";
            this.DownloadPanel.Size = new System.Drawing.Size(817, 60);
            this.DownloadPanel.TabIndex = 1;
            // 
            // panel7
            // 
            this.panel7.BackColor = System.Drawing.Color.FromArgb(192, 255, 255);
            this.panel7.Controls.Add(this.DownloadProgressBar);
            this.panel7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel7.Location = new System.Drawing.Point(0, 30);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(817, 30);
            this.panel7.TabIndex = 1;
            // 
            // DownloadProgressBar
            // 
            this.DownloadProgressBar.BackColor = System.Drawing.Color.White;
            this.DownloadProgressBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DownloadProgressBar.Location = new System.Drawing.Point(0, 0);
            this.DownloadProgressBar.Name = "DownloadProgressBar";
            this.DownloadProgressBar.Size = new System.Drawing.Size(817, 30);
            this.DownloadProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.DownloadProgressBar.TabIndex = 16;
            // 
            // panel6
            // 
            this.panel6.BackColor = System.Drawing.Color.FromArgb(0, 192, 243);
            this.panel6.Controls.Add(this.lblProcess);
            this.panel6.Controls.Add(this.label7);
            this.panel6.Controls.Add(this.lblFileSize);
            this.panel6.Controls.Add(this.label5);
            this.panel6.Controls.Add(this.lblSpeed);
            this.panel6.Controls.Add(this.label2);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel6.Location = new System.Drawing.Point(0, 0);
            this.panel6.Name = "panel6";
            this.panel6.Padding = new System.Windows.Forms.Padding(0, 0, 20, 0);
            this.panel6.Size = new System.Drawing.Size(817, 30);
            this.panel6.TabIndex = 0;
            // 
            // lblProcess
            // 
            this.lblProcess.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblProcess.Font = new System.Drawing.Font("B Yekan", 12F, System.Drawing.FontStyle.Bold);
            this.lblProcess.Location = new System.Drawing.Point(107, 0);
            this.lblProcess.Name = "lblProcess";
            this.lblProcess.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblProcess.Size = new System.Drawing.Size(95, 30);
            this.lblProcess.TabIndex = 17;
            this.lblProcess.Text = "0";
            this.lblProcess.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label7
            // 
            this.label7.Dock = System.Windows.Forms.DockStyle.Right;
            this.label7.Font = new System.Drawing.Font("B Nazanin", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(178)));
            this.label7.Location = new System.Drawing.Point(202, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(62, 30);
            this.label7.TabIndex = 16;
            this.label7.Text = "دانلود : ";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblFileSize
            // 
            this.lblFileSize.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblFileSize.Font = new System.Drawing.Font("B Yekan", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(178)));
            this.lblFileSize.Location = new System.Drawing.Point(264, 0);
            this.lblFileSize.Name = "lblFileSize";
            this.lblFileSize.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblFileSize.Size = new System.Drawing.Size(202, 30);
            this.lblFileSize.TabIndex = 15;
            this.lblFileSize.Text = "0";
            this.lblFileSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label5
            // 
            this.label5.Dock = System.Windows.Forms.DockStyle.Right;
            this.label5.Font = new System.Drawing.Font("B Nazanin", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(178)));
            this.label5.Location = new System.Drawing.Point(466, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(90, 30);
            this.label5.TabIndex = 14;
            this.label5.Text = "حجم فایل : ";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblSpeed
            // 
            this.lblSpeed.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblSpeed.Font = new System.Drawing.Font("B Yekan", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(178)));
            this.lblSpeed.Location = new System.Drawing.Point(556, 0);
            this.lblSpeed.Name = "lblSpeed";
            this.lblSpeed.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblSpeed.Size = new System.Drawing.Size(141, 30);
            this.lblSpeed.TabIndex = 13;
            this.lblSpeed.Text = "0";
            this.lblSpeed.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Right;
            this.label2.Font = new System.Drawing.Font("B Nazanin", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(178)));
            this.label2.Location = new System.Drawing.Point(697, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 30);
            this.label2.TabIndex = 11;
            this.label2.Text = "سرعت دانلود : ";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // timer_first
            // 
            this.timer_first.Enabled = true;
            this.timer_first.Interval = 250;
            this.timer_first.Tick += new System.EventHandler(this.timer_first_Tick);
            // 
            // ErrorPanel
            // 
            this.ErrorPanel.BackColor = System.Drawing.Color.SkyBlue;
            this.ErrorPanel.Controls.Add(this.btnDownloadByBrowser);
            this.ErrorPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.ErrorPanel.Location = new System.Drawing.Point(0, 116);
            this.ErrorPanel.Name = "ErrorPanel";
            this.ErrorPanel.Size = new System.Drawing.Size(817, 60);
            this.ErrorPanel.TabIndex = 15;
            this.ErrorPanel.Visible = false;
            // 
            // btnDownloadByBrowser
            // 
            this.btnDownloadByBrowser.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnDownloadByBrowser.BackColor = System.Drawing.Color.Red;
            this.btnDownloadByBrowser.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btnDownloadByBrowser.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDownloadByBrowser.Font = new System.Drawing.Font("B Nazanin", 14F, System.Drawing.FontStyle.Bold);
            this.btnDownloadByBrowser.ForeColor = System.Drawing.Color.White;
            this.btnDownloadByBrowser.Location = new System.Drawing.Point(228, 8);
            this.btnDownloadByBrowser.Name = "btnDownloadByBrowser";
            this.btnDownloadByBrowser.Size = new System.Drawing.Size(360, 45);
            this.btnDownloadByBrowser.TabIndex = 15;
            this.btnDownloadByBrowser.Text = "دانلود فایلهای نسخه توسط مرورگر";
            this.btnDownloadByBrowser.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnDownloadByBrowser.UseVisualStyleBackColor = false;
            this.btnDownloadByBrowser.Click += new System.EventHandler(this.btnDownloadByBrowser_Click);
            // 
            // UpdateBradeto
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(192, 255, 255);
            this.ClientSize = new System.Drawing.Size(817, 574);
            this.Controls.Add(this.panel2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "UpdateBradeto";
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Bradeto Updater (V6.3.1.0)";
            this.TopMost = true;
            this.panel5.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel11.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvList)).EndInit();
            this.panel12.ResumeLayout(false);
            this.panel8.ResumeLayout(false);
            this.panel10.ResumeLayout(false);
            this.panel9.ResumeLayout(false);
            this.DownloadPanel.ResumeLayout(false);
            this.panel7.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.ErrorPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Button btnUpdate;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.ProgressBar UpdateProgressBar;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel12;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Panel panel11;
        private System.Windows.Forms.DataGridView dgvList;
        private System.Windows.Forms.DataGridViewTextBoxColumn RowNumber;
        private System.Windows.Forms.DataGridViewTextBoxColumn Comment;
        private System.Windows.Forms.DataGridViewLinkColumn StateText;
        private System.Windows.Forms.DataGridViewTextBoxColumn ErrorComment;
        private System.Windows.Forms.Panel panel8;
        private System.Windows.Forms.Panel panel10;
        private System.Windows.Forms.Panel panel9;
        private System.Windows.Forms.Panel DownloadPanel;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.ProgressBar DownloadProgressBar;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Label lblProcess;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label lblFileSize;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label lblSpeed;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Timer timer_first;
        private System.Windows.Forms.Label lblWait;
        private System.Windows.Forms.Label lblUpdatePrecent;
        private System.Windows.Forms.Label txtNewVersion;
        private System.Windows.Forms.Label txtNowVersion;
        private System.Windows.Forms.Button btnGetLastChange;
        private System.Windows.Forms.Panel ErrorPanel;
        private System.Windows.Forms.Button btnDownloadByBrowser;
    }
}
