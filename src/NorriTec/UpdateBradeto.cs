/*
 * Runs an in-place software update from a Windows Forms window. On the first timer tick it reads
 * the install's database settings, looks up the installed version and package number in the
 * database, and asks a web service (a second service is the fallback) which newer versions exist.
 * Clicking update or last-changes closes the running companion programs. A worker thread then
 * creates a timestamped folder and downloads one zip per version in order, each completion
 * starting the next. After the last file, RunExtractAndFinal prepares the database on a server
 * install and unpacks every zip over the install folder. The worker and WebClient callbacks change
 * the UI only through the Invoke-based Set helpers, and they share RowIndex, RunFinalStep and the
 * progress fields.
 */
using BradetoErrorLogs;
using Ionic.Zip;
using PublicFunctions;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Data;
using System.Diagnostics;
using BusinessLogic;
using System.Drawing;
using System.Data.SqlClient;
using DataAccess;

namespace NorriTec
{
    public partial class UpdateBradeto : Form
    {
        #region Definitions

        string[] VersionBradetoForDownload;

        /// <summary>
        /// Install folder: the parent of the folder this updater runs from. The Config file, the
        /// executable check, the Updates folder and the extraction target are all under it.
        /// </summary>
        string BradetoFolderPath = "";

        int NowVersion = 0;
        int NewVersion = 0;

        /// <summary>
        /// UpdateTimeFolderName is a yyMMddHHmmss stamp. UpdateFolderPath is Updates plus that
        /// stamp, or empty when folder creation failed.
        /// </summary>
        string UpdateFolderName = "Updates";
        string UpdateTimeFolderName = "";
        string UpdateFolderPath = "";
        public int indexbaran = 0;

        /// <summary>
        /// Worker thread running Done_Update or Done_LastUpdate; every button click replaces it
        /// with a new thread.
        /// </summary>
        System.Threading.Thread thUpdate = null;

        /// <summary>
        /// Total size reported by the latest progress event. The completion handler compares the
        /// saved file's length against it before moving on.
        /// </summary>
        double FileDownloading_TotalBytes = 0;
        /// <summary>
        /// One WebClient is reused for every download. Its handlers are detached and reattached
        /// before each file so that each event has exactly one subscription.
        /// </summary>
        WebClient wc = new WebClient();

        /// <summary>
        /// Times the current file for the speed label. It is started for each file and reset when a
        /// file completes.
        /// </summary>
        Stopwatch sw = new Stopwatch();

        /// <summary>
        /// Rows with Version and Files columns that DownloadFromDB writes out as zip files.
        /// </summary>
        DataTable dtVersions = new DataTable();

        /// <summary>
        /// Base address that the zip names are appended to directly, so it has to end with a
        /// separator. It comes from the web service reply, or from app settings on the last-changes
        /// path.
        /// </summary>
        string Url = "";

        string PackageNumber = "";
        string DataBaseVersion = "";
        /// <summary>
        /// Sent to Get_VersionLists together with the package number and the current version text.
        /// </summary>
        int AppVersion = 9;

        /// <summary>
        /// IsError is set by LoadForm when a check fails; it suppresses both the last-changes
        /// button and the automatic update. _autoUpdateExecuted makes sure the automatic click is
        /// queued at most once.
        /// </summary>
        bool IsError = false;
        private bool _autoUpdateExecuted = false;

        /// <summary>
        /// RowIndex points into VersionBradetoForDownload at the file being fetched. RunFinalStep
        /// lets RunExtractAndFinal run only once per DownloadFiles call.
        /// </summary>
        int RowIndex = 0;
        bool RunFinalStep = false;

        /// <summary>
        /// Split of the overall bar: 5 points for folders, 50 for downloading and 45 for
        /// extracting, adding up to 100. UpdateProgressBar_Value holds the last computed total.
        /// </summary>
        int UpdateProgressBar_Value = 0;
        int UpdateProgressBar_ForFolders = 5;
        int UpdateProgressBar_ForDownload = 50;
        int UpdateProgressBar_ForExtract = 45;

        /// <summary>
        /// LastUpdate is set on the last-changes path. It selects Last_ file naming and the
        /// last-changes database marking. ClientDownload is set to the opposite of
        /// Parameters.IsServer in LoadForm.
        /// </summary>
        bool LastUpdate = false;
        bool ClientDownload = false;
        public bool AutoClientUpdate { get; set; }

        #endregion Definitions



        #region Constructor

        public UpdateBradeto()
        {
            this.InitializeComponent();

            // The title shows this updater's own product version. The version labels get
            // placeholders until LoadForm replaces them.
            this.Text = "Bradeto Updater (V" + Application.ProductVersion + ")";
            this.txtNowVersion.Text = this.txtNewVersion.Text = "0.0.0.0";
        }

        #endregion Constructor



        #region LoadForm

        /// <summary>
        /// Runs once from the timer, after the form is on screen. Each failed check writes a red
        /// message to lblWait, sets IsError and returns, so the first failure wins and later steps
        /// never run. The order matters: Config must be read into Parameters before any database
        /// query, and the scripts run before the package number and version are read.
        /// </summary>
        private void LoadForm()
        {
            this.txtNowVersion.Text = this.txtNewVersion.Text = "1.0.0.0";
            this.lblWait.Text = "";

            DirectoryInfo di = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory);
            this.BradetoFolderPath = di.Parent.FullName;

            if (!File.Exists(Path.Combine(this.BradetoFolderPath, "Config")))
            {
                this.lblWait.ForeColor = Color.Red;
                this.lblWait.Text = "فایل تنظیمات بانک اطلاعاتی نرم افزار نمونه پیدا نشد.\r\nنام فایل : Config";
                this.IsError = true;
                return;
            }

            // Fills the static Parameters connection fields from the Config file through ref
            // arguments. The database helpers used below read those fields.
            bool confResult = Funcs.Read_DBFileSetting(ref Parameters.IsServer, ref Parameters.ServerIp, ref Parameters.TinyServerIP, ref Parameters.SqlInstanceName, ref Parameters.DataBaseName, ref Parameters.DataBaseUserName, ref Parameters.DataBasePassword, Path.Combine(BradetoFolderPath, "Config"), "BradetoDb");

            if (!File.Exists(Path.Combine(BradetoFolderPath, "BradetoProject.exe")))
            {
                this.lblWait.ForeColor = Color.Red;
                this.lblWait.Text = "فایل اجرایی نرم افزار نمونه پیدا نشد.\r\nنام فایل : BradetoProject.exe";
                this.IsError = true;
                return;
            }

            // Runs the database scripts before anything is read from the database. A non-empty
            // return is error text and is shown as is.
            string errMsg = new RunDBScripts().RunScripts();
            if (!string.IsNullOrEmpty(errMsg))
            {
                lblWait.Text = errMsg;
                lblWait.ForeColor = Color.Red;
                IsError = true;
                return;
            }
            PackageNumber = Get_DB_PackNumber();
            if (string.IsNullOrEmpty(PackageNumber))
            {
                this.lblWait.Text = "شماره بسته نرم‌افزاری شما پیدا نشد.";
                this.IsError = true;
                this.lblWait.ForeColor = Color.Red;
                return;
            }

            DataBaseVersion = Get_DB_Version();
            if (string.IsNullOrEmpty(DataBaseVersion) || Convert.ToInt64(DataBaseVersion.Replace(".", "")) < 8010)
            {
                this.lblWait.Text = "نسخه بانک اطلاعاتی شما کمتر از 8010 است و امکان استفاده از این نسخه نیست. نسخه : " + DataBaseVersion;
                this.IsError = true;
                this.lblWait.ForeColor = Color.Red;
                return;
            }

            this.txtNowVersion.Text = DataBaseVersion;

            this.Text = "بروز رسانی نرم افزار شماره بسته " + PackageNumber +
                " - " + (Parameters.IsServer ? "سرور" : "کلاینت");

            // ClientDownload ends up as !IsServer, so the condition that follows holds for every
            // install and the web service is always queried.
            ClientDownload = false;
            if (!Parameters.IsServer)
                ClientDownload = true;

            if (Parameters.IsServer || ClientDownload)
            {

                string[] versions = null;
                string ErrorMessage = "";
                try
                {
                    // Asks the primary service for the version list. The last entry is taken as
                    // the newest version, and a null list shows 0.0.0.0. A non-empty Message from
                    // the service is treated as an error further down, even when a list came back.
                    ir.baransoftware.WebService2 sv1 = new ir.baransoftware.WebService2();
                    ir.baransoftware.UpdateBradetoInfo Info = sv1.Get_VersionLists(PackageNumber,
                        txtNowVersion.Text, AppVersion);
                    if (Info != null)
                    {
                        if (Info.Versions != null)
                        {
                            versions = Info.Versions.ToArray();
                            this.txtNewVersion.Text = versions[versions.Length - 1];
                        }
                        else
                            this.txtNewVersion.Text = "0.0.0.0";
                        ErrorMessage = Info.Message;
                        Url = Info.URL1;
                    }
                    else
                        ErrorMessage = "دریافت اطلاعات از سرور با خطا مواجه شد.";
                }
                catch (Exception)
                {
                    // Any exception from the primary service falls through to the second service,
                    // which returns the same shape. Its URL2 then becomes the download base
                    // instead of URL1. Only when this call also throws is the exception text
                    // appended to the message.
                    try
                    {
                        com.baransys.services.WebService2 sv2 = new com.baransys.services.WebService2();
                        com.baransys.services.UpdateBradetoInfo Info = sv2.Get_VersionLists(PackageNumber,
                            txtNowVersion.Text, AppVersion);
                        if (Info != null)
                        {
                            if (Info.Versions != null)
                            {
                                versions = Info.Versions.ToArray();
                                this.txtNewVersion.Text = versions[versions.Length - 1];
                            }
                            else
                                this.txtNewVersion.Text = "0.0.0.0";
                            ErrorMessage = Info.Message;
                            Url = Info.URL2;
                        }
                        else
                            ErrorMessage = "دریافت اطلاعات از سرور با خطا مواجه شد.";
                    }
                    catch (Exception exp)
                    {
                        ErrorMessage = "دریافت اطلاعات از سرور با خطا مواجه شد." + exp.Message;
                    }
                }
                if (!string.IsNullOrEmpty(ErrorMessage))
                {
                    this.lblWait.Text = ErrorMessage;
                    this.lblWait.ForeColor = Color.Red;
                    this.IsError = true;
                    // The message is still shown in red. But when the newest version equals the
                    // installed one and is a real version, IsError is cleared, so the timer offers
                    // the last-changes button instead.
                    if (txtNewVersion.Text == txtNowVersion.Text &&
                        txtNewVersion.Text != "0.0.0.0" &&
                        txtNewVersion.Text != "1.0.0.0")
                        this.IsError = false;
                }
                else
                {
                    // Copies the service list and appends a Last_V entry for the newest version.
                    // The full latest package is therefore downloaded and extracted after all the
                    // step versions.
                    VersionBradetoForDownload = new string[versions.Length + 1];
                    for (int i = 0; i < versions.Length; i++)
                        VersionBradetoForDownload[i] = versions[i];
                    VersionBradetoForDownload[VersionBradetoForDownload.Length - 1] = "Last_V" + this.txtNewVersion.Text;
                }
            }

            this.NewVersion = int.Parse(this.txtNewVersion.Text.Replace(".", ""));

            this.NowVersion = int.Parse(this.txtNowVersion.Text.Replace(".", ""));
        }

        #endregion LoadForm



        #region Timer

        /// <summary>
        /// Disabling the timer first makes it fire only once. The 250 ms interval just delays
        /// LoadForm until the window is shown.
        /// </summary>
        private void timer_first_Tick(object sender, EventArgs e)
        {
            timer_first.Enabled = false;

            LoadForm();
            // Automatic mode needs the AutoClientUpdate command-line argument (in any letter
            // case), a client install and a clean load. The click is posted with BeginInvoke
            // because both buttons start hidden and are shown only further down in this handler;
            // the queued call runs after that. Equal versions pick last changes, otherwise the
            // normal update runs.
            if (!_autoUpdateExecuted && Program.Args != null && Program.Args.Any(x =>
                x.Equals("AutoClientUpdate", StringComparison.OrdinalIgnoreCase))
                && !Parameters.IsServer && !IsError)
            {
                _autoUpdateExecuted = true;

                this.BeginInvoke(new Action(() =>
                {

                    if (txtNewVersion.Text == txtNowVersion.Text)
                        btnGetLastChange.PerformClick();
                    else
                        btnUpdate.PerformClick();
                }));
            }
            // An empty lblWait means LoadForm passed every check, so the update button is offered.
            // Any text left there is either an error or the service message, which the branch
            // below handles.
            if (string.IsNullOrEmpty(this.lblWait.Text))
            {
                if (Parameters.IsServer || ClientDownload)
                    this.DownloadPanel.Visible = true;
                this.btnUpdate.Visible = true;
                this.lblWait.Visible = false;
            }
            else
            {
                // With equal versions and no error, last changes are offered and the service
                // message is replaced by a green prompt. With an error, the red text stays and no
                // button appears.
                if (txtNewVersion.Text == txtNowVersion.Text)
                {
                    if (!IsError)
                    {
                        this.DownloadPanel.Visible = true;
                        this.btnGetLastChange.Visible = true;
                        this.lblWait.Text = "در صورت نیاز به آخرین تغییرات نسخه، کلید مقابل را کلیک کنید.";
                        this.lblWait.ForeColor = Color.GreenYellow;
                        this.lblWait.TextAlign = ContentAlignment.MiddleLeft;
                    }
                }
            }
        }
        #endregion Timer



        #region Function

        #region Database Functions

        /// <summary>
        /// Returns PackageNumber from the row with the highest Id. It returns an empty string when
        /// the query gives no table or no rows, and LoadForm stops on empty.
        /// </summary>
        private string Get_DB_PackNumber()
        {
            DataTable dt = DBExcuteCommand.DbInstance.Run_Query("SELECT TOP(1)PackageNumber FROM dbo.SoftwareMasterInfo ORDER BY Id DESC", false);
            if (dt == null || dt.Rows.Count == 0) return "";
            return dt.Rows[0]["PackageNumber"].ToString();
        }
        /// <summary>
        /// Same pattern for the first DBVer value in descending order; it also returns empty when
        /// there are no rows.
        /// </summary>
        private string Get_DB_Version()
        {
            DataTable dt = DBExcuteCommand.DbInstance.Run_Query("SELECT TOP(1)DBVer FROM dbo.Versions ORDER BY DBVer DESC", false);
            if (dt == null || dt.Rows.Count == 0) return "";
            return dt.Rows[0]["DBVer"].ToString();
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal. For example, a'b
        /// becomes a''b, and null becomes empty.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }


        #endregion Database Functions

        #region Click Events

        /// <summary>
        /// Validation closes the companion programs before anything else. The update then runs on a
        /// separate thread so the window keeps repainting, which is why every later UI change goes
        /// through the Set helpers.
        /// </summary>
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            this.TopMost = false;
            if (!this.Validation(false)) return;
            this.btnUpdate.Visible = false;
            this.lblWait.Visible = true;
            this.lblWait.Text = "لطفا منتظر بمانید ...";

            this.dgvList.Select();
            this.thUpdate = new System.Threading.Thread(new System.Threading.ThreadStart(Done_Update));
            this.thUpdate.Start();
        }
        /// <summary>
        /// Same flow for last changes. Validation(true) skips the version comparisons, so this
        /// works even when the installed and newest versions are equal.
        /// </summary>
        private void btnGetLastChange_Click(object sender, EventArgs e)
        {
            this.TopMost = false;
            if (!this.Validation(true)) return;
            this.btnGetLastChange.Visible = false;
            this.lblWait.Visible = true;
            this.lblWait.Text = "لطفا منتظر بمانید ...";
            this.lblWait.TextAlign = ContentAlignment.MiddleCenter;
            this.dgvList.Select();
            this.thUpdate = new System.Threading.Thread(new System.Threading.ThreadStart(Done_LastUpdate));
            this.thUpdate.Start();
        }

        /// <summary>
        /// Ends the message loop of the UI thread, which closes the window.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e)
        {
            Application.ExitThread();
        }

        #endregion Click Events



        #region Define Functions

        /// <summary>
        /// A normal update needs NewVersion greater than NowVersion and NowVersion at least 8010.
        /// For example, 8030 against 8010 passes, while 8010 against 8010 stops. Both paths then
        /// need Close_Softwares to succeed; each refusal shows an info message and returns false.
        /// </summary>
        private bool Validation(bool GetLast)
        {
            if (!GetLast)
            {
                if (!(this.NewVersion > this.NowVersion))
                {
                    privonix.Funcsmes.Show_InfoMessage("نرم افزار شما نیاز به بروز رسانی ندارد.", 0);
                    return false;
                }
                if (this.NowVersion < 8010)
                {
                    privonix.Funcsmes.Show_InfoMessage("نسخه فعلی شما کوچکتر از نسخه 8.0.1.0 است و امکان استفاده از این برنامه وجود ندارد.", 0);
                    return false;
                }
            }

            if (!this.Close_Softwares())
            {
                privonix.Funcsmes.Show_InfoMessage("بستن سرویس های در حال اجرا با خطا مواجه شد.\r\nلطفا مجددا امتحان کنید ...", 0);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Creates Updates under the install folder if it is absent, then a subfolder named by the
        /// current time; an existing folder counts as success. One grid row records the outcome
        /// with the path and any exception text. UpdateFolderPath is set only on success.
        /// </summary>
        private bool Create_UpdateFolder()
        {
            string UpdatesFolder = System.IO.Path.Combine(BradetoFolderPath, UpdateFolderName);
            bool result = false;
            string ErrorMessage = "";
            if (!System.IO.Directory.Exists(UpdatesFolder))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(UpdatesFolder);
                    result = true;
                }
                catch (Exception ex)
                {
                    result = false;
                    ErrorMessage = ex.Message;


                }
            }
            else result = true;

            if (result)
            {
                // The stamp has one-second resolution, so two runs within the same second share
                // one folder.
                UpdateTimeFolderName = DateTime.Now.ToString("yyMMddHHmmss");
                UpdatesFolder = System.IO.Path.Combine(UpdatesFolder, UpdateTimeFolderName);
                if (!System.IO.Directory.Exists(UpdatesFolder))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(UpdatesFolder);
                        result = true;
                    }
                    catch (Exception ex)
                    {
                        result = false;
                        ErrorMessage = ex.Message;
                    }
                }
                else result = true;
            }
            if (result) this.UpdateFolderPath = UpdatesFolder;
            else this.UpdateFolderPath = "";

            AddNewRow("آماده سازی فولدرها برای شروع بروزرسانی", (!result), UpdatesFolder + "\r\n" + ErrorMessage);
            return result;

        }

        /// <summary>
        /// First deletes leftover files of several extensions anywhere under the install folder. It
        /// then kills every running process with each listed name so their files can be overwritten
        /// during extraction. An exception from any step ends the method with a log entry and
        /// false, and processes later in the list are left running.
        /// </summary>
        private bool Close_Softwares()
        {
            try
            {
                DeleteFilesWithExtension(BradetoFolderPath, "tmp");
                DeleteFilesWithExtension(BradetoFolderPath, "PendingOverwrite");
                DeleteFilesWithExtension(BradetoFolderPath, "pdb");
                DeleteFilesWithExtension(BradetoFolderPath, "InstallLog");
                DeleteFilesWithExtension(BradetoFolderPath, "InstallState");

                foreach (var process in Process.GetProcessesByName("BradetoProject"))
                {
                    process.Kill();
                }
                foreach (var process in Process.GetProcessesByName("SMSManagerProject"))
                {
                    process.Kill();
                }
                foreach (var process in Process.GetProcessesByName("SMSCenetrProject"))
                {
                    process.Kill();
                }
                foreach (var process in Process.GetProcessesByName("BradetoServiceProject"))
                {
                    process.Kill();
                }
                foreach (var process in Process.GetProcessesByName("BradetoDisplayProject"))
                {
                    process.Kill();
                }
                foreach (var process in Process.GetProcessesByName("BradetoMoadianProject"))
                {
                    process.Kill();
                }
                foreach (var process in Process.GetProcessesByName("BradetoScalesProject"))
                {
                    process.Kill();
                }
                foreach (var process in Process.GetProcessesByName("BradetoToolsProject"))
                {
                    process.Kill();
                }
                foreach (var process in Process.GetProcessesByName("BradetoRemote"))
                {
                    process.Kill();
                }
            }
            catch (Exception ex)
            {
                Application_Log.Write_To_LogFile(ex.Message, "خطا در بستن نرم‌افزارهای وابسته", ex.StackTrace, "0", "");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Deletes *.extension files recursively under folderPath. Errors on single files and on
        /// the search itself are swallowed, and a missing folder does nothing, so this method never
        /// throws.
        /// </summary>
        public static void DeleteFilesWithExtension(string folderPath, string extension)
        {
            try
            {

                if (!Directory.Exists(folderPath))
                    return;

                string[] files = Directory.GetFiles(folderPath, "*." + extension, SearchOption.AllDirectories);

                foreach (string file in files)
                {
                    try
                    {

                        File.Delete(file);
                    }
                    catch
                    {
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Delegate signatures used by the helpers below to re-invoke themselves on the UI thread.
        /// </summary>
        public delegate void ControlAddRowConsumer(DataGridView control, long RowNumber, string Comment, string StateText, string ErrorComment);
        /// <summary>
        /// Can be called from any thread: off the UI thread it re-invokes itself synchronously on
        /// the grid's thread. The row number shown is recomputed there as Rows.Count + 1, so the
        /// RowNumber argument is not what appears in the grid.
        /// </summary>
        public void AddNewRow(DataGridView control, long RowNumber, string Comment, string StateText, string ErrorComment)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(new ControlAddRowConsumer(AddNewRow), new object[] { control, RowNumber, Comment, StateText, ErrorComment });
            }
            else
            {
                this.dgvList.Rows.Add(new object[] { dgvList.Rows.Count + 1, Comment, StateText, ErrorComment });
                if (this.dgvList.RowCount > 0)
                {
                    try
                    {
                        // Clears the current selection. SelectedRows is empty when nothing is
                        // selected, and the catch absorbs the resulting index error. The grid then
                        // scrolls to the new last row and selects it.
                        this.dgvList.Rows[this.dgvList.SelectedRows[0].Index].Selected = false;
                    }
                    catch { }
                    this.dgvList.FirstDisplayedScrollingRowIndex = dgvList.RowCount - 1;
                    this.dgvList.Rows[dgvList.RowCount - 1].Selected = true;
                }
            }
        }
        /// <summary>
        /// Maps the error flag to the error or success text shown in the state column.
        /// </summary>
        private void AddNewRow(string Comment, bool Error, string ErrorComment)
        {
            string StateText = "";
            if (Error) StateText = "خطا";
            else StateText = "موفق";

            AddNewRow(this.dgvList, this.dgvList.Rows.Count + 1, Comment, StateText, ErrorComment);
        }




        /// <summary>
        /// Like the other Set helpers, this uses Invoke, which blocks the calling worker until the
        /// UI thread has applied the change.
        /// </summary>
        public delegate void ControlValueConsumer(ProgressBar control, int Value);
        public void SetProgressValue(ProgressBar control, int Value)
        {
            // A value above 100 is dropped, and the bar keeps its previous value.
            if (Value > 100) return;
            if (control.InvokeRequired)
            {
                control.Invoke(new ControlValueConsumer(SetProgressValue), new object[] { control, Value });
            }
            else
            {
                control.Value = Value;
            }
        }

        public delegate void ControlTextConsumer(Label control, string Value);
        public void SetTextValue(Label control, string Value)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(new ControlTextConsumer(SetTextValue), new object[] { control, Value });
            }
            else
            {
                control.Text = Value;
            }
        }

        public delegate void ControlColorConsumer(Label control, Color Value);
        public void SetForeColor(Label control, Color Value)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(new ControlColorConsumer(SetForeColor), new object[] { control, Value });
            }
            else
            {
                control.ForeColor = Value;
            }
        }

        public delegate void ControlTextBoxConsumer(TextBox control, string Value);
        public void SetTextBoxValue(TextBox control, string Value)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(new ControlTextBoxConsumer(SetTextBoxValue), new object[] { control, Value });
            }
            else
            {
                control.Text = Value;
            }
        }

        public delegate void ControlControlConsumer(Panel control, bool Value);
        public void SetControlVisible(Panel control, bool Value)
        {
            // The form, not the panel: a hidden panel may have no handle yet, and Mono then
            // reports no Invoke required for it from any thread.
            if (InvokeRequired)
            {
                Invoke(new ControlControlConsumer(SetControlVisible), new object[] { control, Value });
            }
            else
            {
                control.Visible = Value;
            }
        }

        #endregion Define Functions



        #region UpdateThreadFunctions

        /// <summary>
        /// Worker entry point for a normal update. If folder creation fails, it stops with a red
        /// message; otherwise the bar shows 5 percent and the download chain starts. On the web
        /// path this method returns as soon as the first download is queued, and the rest continues
        /// in WebClient callbacks.
        /// </summary>
        private void Done_Update()
        {

            if (!Create_UpdateFolder())
            {
                SetTextValue(lblWait, "ایجاد فولدرهای موردنیاز با خطا مواجه شد.");
                SetForeColor(lblWait, Color.Red);
                return;
            }

            this.UpdateProgressBar_Value = UpdateProgressBar_ForFolders;
            SetProgressValue(this.UpdateProgressBar, UpdateProgressBar_Value);
            SetTextValue(lblUpdatePrecent, UpdateProgressBar_Value.ToString() + " %");

            this.DownloadFiles();
        }
        /// <summary>
        /// Entry point for last changes. It replaces the version list with a single Last_V entry
        /// for the newest version and takes the base address from the UpdateCenterUrl app setting.
        /// </summary>
        private void Done_LastUpdate()
        {
            if (!Create_UpdateFolder())
            {
                SetTextValue(lblWait, "ایجاد فولدرهای موردنیاز با خطا مواجه شد.");
                SetForeColor(lblWait, Color.Red);
                return;
            }

            this.UpdateProgressBar_Value = UpdateProgressBar_ForFolders;
            SetProgressValue(this.UpdateProgressBar, UpdateProgressBar_Value);
            SetTextValue(lblUpdatePrecent, UpdateProgressBar_Value.ToString() + " %");
            VersionBradetoForDownload = new string[1];
            VersionBradetoForDownload[0] = "Last_V"+this.txtNewVersion.Text;
            this.Url = System.Configuration.ConfigurationManager.AppSettings["UpdateCenterUrl"];
            // Built-in address, used when that setting is missing or empty.
            if (string.IsNullOrEmpty(this.Url)) this.Url = "http://dl.updates.example/update-center/";
            this.LastUpdate = true;

            this.DownloadFiles();

            return;

        }
        /// <summary>
        /// Resets RowIndex and RunFinalStep so every run starts at the first file and can reach the
        /// final step again. Because LoadForm sets ClientDownload to !IsServer once its checks
        /// pass, the web path is the one taken.
        /// </summary>
        private void DownloadFiles()
        {
            RowIndex = 0;
            RunFinalStep = false;
            if (Parameters.IsServer || LastUpdate || ClientDownload)
                DownloadFromServer();
            else
                DownloadFromDB();
        }

        /// <summary>
        /// Starts the download for the entry at RowIndex and returns at once. FileDownloadComplete
        /// calls back here with the next index, so files arrive one at a time in list order.
        /// Nothing happens when RowIndex is past the end of the list.
        /// </summary>
        private void DownloadFromServer()
        {
            // Forces TLS 1.2 for all later connections in the process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            if (RowIndex < VersionBradetoForDownload.Length)
            {

                string LocalFile = this.UpdateFolderPath + "\\V" + VersionBradetoForDownload[RowIndex] + ".zip";
                string DownloadFile = this.Url + "V" + VersionBradetoForDownload[RowIndex] + ".zip";
                if (LastUpdate || VersionBradetoForDownload[RowIndex].Contains("Last_"))
                {
                    LocalFile = this.UpdateFolderPath + "\\" + VersionBradetoForDownload[RowIndex] + ".zip";
                    DownloadFile = this.Url + VersionBradetoForDownload[RowIndex] + ".zip";
                }

                // Removing the handlers before adding them keeps one subscription each. Without
                // this, every call would add another handler, and each event would fire once for
                // every file downloaded so far.
                wc.DownloadProgressChanged -= new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                wc.DownloadFileCompleted -= new AsyncCompletedEventHandler(FileDownloadComplete);
                wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                wc.DownloadFileCompleted += new AsyncCompletedEventHandler(FileDownloadComplete);

                // Resumes the stopwatch that the completion handler reset, so speed is measured
                // from the start of this file.
                this.sw.Start();
                wc.DownloadFileAsync(new Uri(DownloadFile), LocalFile);

                AddNewRow("شروع دانلود نسخه " + VersionBradetoForDownload[RowIndex], false, System.DateTime.Now.ToString("HH:mm:ss"));
            }
        }
        /// <summary>
        /// Writes each row's Files bytes to V&lt;Version&gt;.zip and advances the bar by an equal
        /// share of the 50 download points per row; with two rows the bar goes to 30, then 55. The
        /// first failure adds an error row, shows the message and stops without extracting.
        /// </summary>
        private void DownloadFromDB()
        {
            foreach (DataRow dr in this.dtVersions.Rows)
            {
                try
                {
                    Byte[] bytes = (Byte[])dr["Files"];
                    using (FileStream fs = new FileStream(this.UpdateFolderPath + "\\V" + dr["Version"].ToString() + ".zip", System.IO.FileMode.Create, System.IO.FileAccess.Write))
                        fs.Write(bytes, 0, bytes.Length);
                    AddNewRow("دریافت نسخه " + dr["Version"].ToString() + " از سرور نرم افزار", false, System.DateTime.Now.ToString("HH:mm:ss"));

                    int Value = this.UpdateProgressBar_ForDownload / this.dtVersions.Rows.Count;
                    Value *= (this.RowIndex + 1);
                    this.UpdateProgressBar_Value = this.UpdateProgressBar_ForFolders + Value;

                    SetProgressValue(this.UpdateProgressBar, UpdateProgressBar_Value);
                    SetTextValue(lblUpdatePrecent, UpdateProgressBar_Value.ToString() + " %");

                    RowIndex++;
                }
                catch (Exception ex)
                {
                    AddNewRow("خطا در دریافت نسخه " + dr["Version"].ToString() + " از سرور نرم افزار", true, ex.Message);
                    SetTextValue(lblWait, ex.Message);
                    SetForeColor(lblWait, Color.Red);
                    return;
                }
            }

            RunExtractAndFinal();
        }

        #endregion UpdateThreadFunctions



        #region Events

        #region File Download

        /// <summary>
        /// Raised by the WebClient, not necessarily on the UI thread, so every label update goes
        /// through the Set helpers. Speed is the average since the stopwatch started, in KB per
        /// second.
        /// </summary>
        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            double bytesIn = e.BytesReceived;
            this.FileDownloading_TotalBytes = e.TotalBytesToReceive;
            double percentage = bytesIn / this.FileDownloading_TotalBytes * 100;

            SetTextValue(lblFileSize, string.Format("{0} MB's", (this.FileDownloading_TotalBytes / 1024 / 1024).ToString("0.00")));
            SetTextValue(lblProcess, (e.BytesReceived * 100 / e.TotalBytesToReceive).ToString() + "%");

            if (this.sw.Elapsed.TotalSeconds > 0)
                SetTextValue(lblSpeed, string.Format("{0} kb/s", (e.BytesReceived / 1024d / this.sw.Elapsed.TotalSeconds).ToString("0.00")));

            SetProgressValue(this.DownloadProgressBar, (int)percentage);

            // The download share is split evenly across entries, and the current file adds a
            // fraction of its own slice. With 3 entries each slice is 50/3 = 16, so RowIndex 1 at
            // 50 percent gives 16 + 8 = 24, and the bar shows 29.
            int Value = UpdateProgressBar_ForDownload / (VersionBradetoForDownload.Length);
            Value = (int)(Value * RowIndex + (Value * percentage) / 100);
            UpdateProgressBar_Value = UpdateProgressBar_ForFolders + Value;

            SetProgressValue(this.UpdateProgressBar, UpdateProgressBar_Value);
            SetTextValue(lblUpdatePrecent, UpdateProgressBar_Value.ToString() + " %");


        }

        /// <summary>
        /// Runs after each file. A cancel or an error shows a grid row, a red message and the
        /// ErrorPanel with the browser option, and the chain ends. Otherwise the saved file must be
        /// exactly the size the last progress event reported, or the chain stops without a message.
        /// A match logs the file, moves the bar to the end of that file's share, then starts the
        /// next download or the final step.
        /// </summary>
        private void FileDownloadComplete(object sender, AsyncCompletedEventArgs e)
        {
            // If RunFinalStep is already set, extraction has started and late completions are
            // ignored.
            if (RunFinalStep) return;
            if (RowIndex >= VersionBradetoForDownload.Length)
            {
                RunExtractAndFinal();
                UpdateProgressBar_Value = UpdateProgressBar_ForFolders + UpdateProgressBar_ForDownload;
                SetProgressValue(this.DownloadProgressBar, 100);
                SetTextValue(lblProcess, "100 %");
                SetProgressValue(this.UpdateProgressBar, UpdateProgressBar_Value);
                SetTextValue(lblUpdatePrecent, " % " + UpdateProgressBar_Value.ToString());


                return;
            }
            // Pauses this callback thread for a second before checking the saved file, then resets
            // the stopwatch for the next file.
            System.Threading.Thread.Sleep(1000);
            this.sw.Reset();

            if (e.Cancelled)
            {
                AddNewRow("لغو دانلود نسخه " + VersionBradetoForDownload[RowIndex], true, System.DateTime.Now.ToString("HH:mm:ss"));
                SetTextValue(lblWait, "دانلود فایل نسخه " + VersionBradetoForDownload[RowIndex] + " لغو شد.");
                SetForeColor(lblWait, Color.Red);
                SetControlVisible(ErrorPanel, true);
                return;
            }

            if (e.Error != null && !string.IsNullOrEmpty(e.Error.Message))
            {
                AddNewRow("خطا در دانلود نسخه " + VersionBradetoForDownload[RowIndex], true, e.Error.Message);
                SetTextValue(lblWait, "خطا : " + e.Error.Message);
                SetForeColor(lblWait, Color.Red);
                SetControlVisible(ErrorPanel, true);
                return;
            }


            // Rebuilds the local name that DownloadFromServer used, so both places must follow the
            // same V / Last_ naming rule.
            string LocalFile = this.UpdateFolderPath + "\\V" + VersionBradetoForDownload[RowIndex] + ".zip";
            if (LastUpdate || VersionBradetoForDownload[RowIndex].Contains("Last_"))
            {
                LocalFile = this.UpdateFolderPath + "\\" + VersionBradetoForDownload[RowIndex] + ".zip";
            }
            FileInfo fi = new FileInfo(LocalFile);

            if (fi.Length != this.FileDownloading_TotalBytes)
                return;

            AddNewRow("پایان دانلود نسخه " + VersionBradetoForDownload[RowIndex], false, System.DateTime.Now.ToString("HH:mm:ss"));

            // With 3 entries and RowIndex 2, 16 * 3 = 48 plus 5 gives 53. Because of integer
            // division, the bar stays short of 55 until RunExtractAndFinal sets it.
            int Value = UpdateProgressBar_ForDownload / VersionBradetoForDownload.Length;
            Value *= (RowIndex + 1);
            UpdateProgressBar_Value = UpdateProgressBar_ForFolders + Value;

            SetProgressValue(DownloadProgressBar, 100);
            SetTextValue(lblProcess, "100 %");

            SetProgressValue(this.UpdateProgressBar, UpdateProgressBar_Value);
            SetTextValue(lblUpdatePrecent, UpdateProgressBar_Value.ToString() + " %");

            RowIndex++;

            if (RowIndex < this.VersionBradetoForDownload.Length)
                DownloadFromServer();
            else RunExtractAndFinal();
        }

        /// <summary>
        /// Extracts the zips in list order into the install folder, overwriting existing files.
        /// Later versions therefore replace files from earlier ones, and the Last_ package wins.
        /// Each zip adds an equal share of the 45 extract points; with 3 zips that is 15 each,
        /// giving 70, 85 and 100. The first failing zip returns false, and files from earlier zips
        /// stay in place.
        /// </summary>
        private bool Extract_Version_Zips()
        {
            string strVersion = "";
            int i = 0;
            var sources = new string[VersionBradetoForDownload.Length];
            for (int j = 0; j < VersionBradetoForDownload.Length; j++)
            {
                if (VersionBradetoForDownload[j].Contains("Last_"))
                    sources[j] = Path.Combine(this.UpdateFolderPath, VersionBradetoForDownload[j] + ".zip");
                else
                    sources[j] = Path.Combine(this.UpdateFolderPath, "V" + VersionBradetoForDownload[j] + ".zip");
            }
            foreach (string item in sources)
            {

                FileInfo fi = new FileInfo(item);
                if (fi.Extension.ToLower().Replace(".", "") == "zip")
                {
                    try
                    {
                        strVersion = fi.Name.Replace(".zip", "").Replace("V", "");
                        // The zip library writes its per-entry status messages to the console.
                        ReadOptions zipOptions = new ReadOptions()
                        {
                            StatusMessageWriter = System.Console.Out
                        };

                        using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(item, zipOptions))
                        {
                            zip.ExtractAll(BradetoFolderPath, ExtractExistingFileAction.OverwriteSilently);

                            AddNewRow("جایگذاری فایل های نسخه " + strVersion, false, System.DateTime.Now.ToString("HH:mm:ss"));
                            int Value = UpdateProgressBar_ForExtract / sources.Length;
                            Value *= (i + 1);
                            UpdateProgressBar_Value = UpdateProgressBar_ForFolders + UpdateProgressBar_ForDownload + Value;
                            SetProgressValue(this.UpdateProgressBar, UpdateProgressBar_Value);
                            SetTextValue(lblUpdatePrecent, UpdateProgressBar_Value.ToString() + " %");
                        }
                    }
                    catch (Exception ex)
                    {
                        AddNewRow("جایگذاری فایل های نسخه " + strVersion, true, ex.Message);
                        SetTextValue(lblWait, ex.Message);
                        SetForeColor(lblWait, Color.Red);
                        return false;
                    }
                }

                i++;
            }

            UpdateProgressBar_Value = UpdateProgressBar_ForFolders + UpdateProgressBar_ForDownload + UpdateProgressBar_ForExtract;
            SetProgressValue(this.UpdateProgressBar, UpdateProgressBar_Value);
            SetTextValue(lblUpdatePrecent, UpdateProgressBar_Value.ToString() + " %");

            return true;
        }
        /// <summary>
        /// Reads the whole zip into memory and passes it, with its version, to the database
        /// procedure. A grid row is written only when the procedure returns false or an exception
        /// occurs.
        /// </summary>
        private void InsertVersionFileToDB(string Item, string strVersion)
        {
            try
            {
                FileStream fs = new FileStream(Item, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                BinaryReader br = new BinaryReader(fs);
                Byte[] bytes = br.ReadBytes((Int32)fs.Length);
                br.Close();
                fs.Close();

                if (!DBExcuteCommand.DbInstance.Pr_Update_VersionFiles_AfterDownload(strVersion, bytes))
                {
                    AddNewRow("ثبت نسخه " + strVersion + " در بانک اطلاعاتی", false, DateTime.Now.ToString("HH:mm:ss"));

                    return;
                }
            }
            catch (Exception ex)
            {
                AddNewRow("ثبت نسخه " + strVersion + " در بانک اطلاعاتی", true, ex.Message);
                return;
            }
        }

        /// <summary>
        /// Final stage, reached from the download chain or from DownloadFromDB; the flag makes it
        /// run only once even if it is reached twice. Companion programs are closed again because
        /// they may have been restarted during the download. On a server the database is prepared
        /// before extraction, and if either step fails, the method stops and its earlier message
        /// stays on screen.
        /// </summary>
        private void RunExtractAndFinal()
        {
            if (RunFinalStep) return;
            RunFinalStep = true;
            SetControlVisible(DownloadPanel, false);
            UpdateProgressBar_Value = UpdateProgressBar_ForFolders + UpdateProgressBar_ForDownload;
            SetProgressValue(this.UpdateProgressBar, UpdateProgressBar_Value);
            SetTextValue(lblUpdatePrecent, UpdateProgressBar_Value.ToString() + " %");

            Close_Softwares();

            if (!Prepair_DB_Version()) return;

            if (!Extract_Version_Zips()) return;

            AddNewRow("پایان بروزرسانی نرم افزار", false, "");
            if (Parameters.IsServer) AddNewRow("لطفا برای بروزرسانی بانک اطلاعاتی نرم افزار نمونه را اجرا کنید.", false, "");

            string Message = "بروزرسانی نرم افزار با موفقیت انجام شد.";
            if (Parameters.IsServer) Message += "\r\nلطفا برای بروزرسانی بانک اطلاعاتی نرم افزار نمونه را اجرا کنید.";
            SetTextValue(lblWait, Message);
            SetForeColor(lblWait, Color.GreenYellow);
        }

        private bool Prepair_DB_Version()
        {
            if (Parameters.IsServer)
            {
                string sqlQuery = "";
                if (LastUpdate)
                {
                    sqlQuery = "UPDATE dbo.Versions SET Comment=Comment+N'-'+'{0}'+'-ForLastChange-{2}', DBVer=N'0.0.0.0' WHERE DBVer='{1}'";
                    // Placeholders: {0} and {1} are the version, quoted through SqlText, and {2}
                    // is a yyyyMMddHHmmss stamp.
                    sqlQuery = string.Format(sqlQuery,
                                        new object[] { SqlText(txtNewVersion.Text), SqlText(txtNewVersion.Text), System.DateTime.Now.ToString("yyyyMMddHHmmss") });
                }
                else
                {
                    if (Convert.ToInt64(txtNewVersion.Text.Replace(".", "")) - 10 == Convert.ToInt64(DataBaseVersion.Replace(".", "")))
                    {
                        sqlQuery = "UPDATE dbo.Versions SET Comment=Comment+N'-'+'{0}'+'-ForUpdateTo{3}-{2}', DBVer=N'0.0.0.0' WHERE DBVer='{1}'";
                        sqlQuery = string.Format(sqlQuery,
                                           new object[] { SqlText(DataBaseVersion),
                                                        SqlText(DataBaseVersion),
                                                        System.DateTime.Now.ToString("yyyyMMddHHmmss"),
                                                        SqlText(txtNewVersion.Text.Replace(".",""))});
                    }
                }


                // A failed statement adds an error row and returns false, which stops
                // RunExtractAndFinal before extraction.
                if (!string.IsNullOrEmpty(sqlQuery.Trim()))
                {
                    if (!DBExcuteCommand.DbInstance.Run_NoOut_Query(sqlQuery, false))
                    {
                        AddNewRow("آماده سازی بانک اطلاعاتی جهت بروزرسانی با خطا مواجه شد.", true, "");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Runs only on a server install on the last-changes path. For each accounting year
        /// returned, Parameters.DataBaseName is switched to BradetoAccYear_ plus the year's Title,
        /// and the same Versions statement is run. Afterwards Parameters.DataBaseName is left
        /// naming the last year processed. The first failure adds an error row and returns false.
        /// </summary>
        private bool UpdateAccYearDB()
        {
            if (Parameters.IsServer && LastUpdate)
            {
                string sqlQuery = "";

                DataTable AccYearsDT = DBExcuteCommand.DbInstance.Pr_Select_AccYears();

                foreach (DataRow Year in AccYearsDT.Rows)
                {

                    sqlQuery = "UPDATE dbo.Versions SET Comment=Comment+N'-'+'{0}'+'-ForLastChange-{2}', DBVer=N'0.0.0.0' WHERE DBVer='{1}'";
                    sqlQuery = string.Format(sqlQuery,
                                        new object[] { SqlText(txtNewVersion.Text), SqlText(txtNewVersion.Text), System.DateTime.Now.ToString("yyyyMMddHHmmss") });

                    string yearTitle = Year["Title"].ToString();
                    Parameters.DataBaseName = "BradetoAccYear_" + yearTitle;

                    if (!string.IsNullOrEmpty(sqlQuery.Trim()))
                    {
                        if (!DBExcuteCommand.DbInstance.Run_NoOut_Query(sqlQuery, false))
                        {
                            AddNewRow("آماده سازی بانک اطلاعاتی جهت بروزرسانی با خطا مواجه شد.", true, "");
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        #endregion File Download

        /// <summary>
        /// Offered after a download is cancelled or fails. It prepares the database row as a normal
        /// finish would, then hands each zip address to the default browser in list order, one
        /// second apart. A message asks the user to unpack the files over the install in version
        /// order, and the updater then exits.
        /// </summary>
        private void btnDownloadByBrowser_Click(object sender, EventArgs e)
        {
            if (!Prepair_DB_Version()) return;

            for (int i = 0; i < VersionBradetoForDownload.Length; i++)
            {
                string DownloadFile = this.Url + "V" + VersionBradetoForDownload[i] + ".zip";
                if (LastUpdate || VersionBradetoForDownload[i].Contains("Last_"))
                {
                    DownloadFile = this.Url + VersionBradetoForDownload[i] + ".zip";
                }
                System.Diagnostics.Process.Start(DownloadFile);
                System.Threading.Thread.Sleep(1000);
            }
            string MessageText = "کاربر گرامی لطفا توجه کنید : \r\n";
            MessageText += "تعداد " + VersionBradetoForDownload.Length.ToString() + " فایل با پسوند زیپ برای دانلود به مرورگر ارسال شد.\r\n";
            MessageText += "لطفا بعد از دانلود کامل، فایلهای داخل آنها را به ترتیب شماره نسخه، در مسیر نرم‌افزار جایگزین فایلهای قبلی کنید.\r\n";
            MessageText += "و سپس نرم‌افزار را اجرا کنید.";

            System.Windows.Forms.MessageBox.Show(MessageText,
                       "بروزرسانی", System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Asterisk,
                       System.Windows.Forms.MessageBoxDefaultButton.Button1,
                       System.Windows.Forms.MessageBoxOptions.RtlReading);

            System.Windows.Forms.Application.ExitThread();
            return;
        }

        #endregion Events


        #endregion Function
    }
}
