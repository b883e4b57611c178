/*
 * Drives the update flows end to end. A test clicks btnUpdate or btnGetLastChange, or opens the
 * window with "AutoClientUpdate", then polls with Until until the wait label starts with the
 * success text. It then checks the zips in the one subfolder under Updates, version.txt, the
 * progress bar, the log rows and the Versions table. Validation is reached through reflection, and
 * the last test checks that btnExit closes the window.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace UpdateBradeto.Tests
{
    /// <summary>Update, last changes, a failed download, automatic client update and exit.</summary>
    [Collection("Program")]
    public class UpdateTests
    {
        /// <summary>
        /// Polling uses StartsWith on this text, because the label is read while the update may
        /// still be writing it.
        /// </summary>
        const string Success = "بروزرسانی نرم افزار با موفقیت انجام شد.";
        readonly Stubs stubs;
        public UpdateTests(Stubs stubs) { this.stubs = stubs; }

        static string UpdatesFolder()
        {
            // Single() fails the test if Updates holds no subfolder or more than one.
            return Directory.GetDirectories(Path.Combine(Stubs.Folder, "Updates")).Single();
        }

        static string[] Downloaded()
        {
            // File names are sorted so the comparison does not depend on file-system order.
            return Directory.GetFiles(UpdatesFolder()).Select(Path.GetFileName).OrderBy(f => f).ToArray();
        }

        [Fact]
        public void UpdateDownloadsAndExtractsEachVersionInOrder()
        {
            string database = stubs.Lay();
            using (Window w = new Window())
            {
                w.Click("btnUpdate");
                w.Until(() => w.Wait.StartsWith(Success));
                // The run's folder is named with exactly twelve digits.
                Assert.Matches(@"^\d{12}$", Path.GetFileName(UpdatesFolder()));
                Assert.Equal(new[] { "Last_V8.0.3.0.zip", "V8.0.2.0.zip", "V8.0.3.0.zip" }, Downloaded());
                Assert.Equal("Last_V8.0.3.0", File.ReadAllText(Path.Combine(Stubs.Folder, "version.txt")));
                Assert.True(File.Exists(Path.Combine(Stubs.Folder, "Docs", "V8.0.2.0.txt")));
                Assert.Equal(100, w.Field<ProgressBar>("UpdateProgressBar").Value);
                Assert.Equal("100 %", w.Field<Label>("lblUpdatePrecent").Text);
                Assert.Equal(12, w.Rows.Count);
                Assert.All(w.Rows, r => Assert.EndsWith("|موفق", r));
                Assert.Equal("پایان دانلود نسخه Last_V8.0.3.0|موفق", w.Rows[6]);
            }
            // Two versions ahead: the database is not marked.
            Assert.Equal(new[] { "8.0.1.0" }, stubs.Sql(database, "SELECT DBVer FROM Versions"));
        }

        [Fact]
        public void UpdateToTheNextVersionOnAServerMarksTheDatabase()
        {
            string database = stubs.Lay(sql: "UPDATE Versions SET DBVer=N'8.0.2.0';");
            using (Window w = new Window())
            {
                w.Click("btnUpdate");
                w.Until(() => w.Wait.StartsWith(Success));
                Assert.Equal(new[] { "Last_V8.0.3.0.zip", "V8.0.3.0.zip" }, Downloaded());
            }
            // DBVer is reset to 0.0.0.0. Comment records the old version, the target 8030 and a
            // fourteen-digit stamp.
            Assert.Equal(new[] { "0.0.0.0" }, stubs.Sql(database, "SELECT DBVer FROM Versions"));
            Assert.Matches(@"^Setup-8\.0\.2\.0-ForUpdateTo8030-\d{14}$", stubs.Sql(database, "SELECT Comment FROM Versions").Single());
        }

        [Fact]
        public void LastChangesDownloadsTheCurrentVersionAndMarksTheServer()
        {
            // Already at the newest version, last changes fetches only the Last_ zip.
            string database = stubs.Lay(sql: "UPDATE Versions SET DBVer=N'8.0.3.0';");
            using (Window w = new Window())
            {
                w.Click("btnGetLastChange");
                w.Until(() => w.Wait.StartsWith(Success));
                Assert.Equal(new[] { "Last_V8.0.3.0.zip" }, Downloaded());
                Assert.Equal("Last_V8.0.3.0", File.ReadAllText(Path.Combine(Stubs.Folder, "version.txt")));
            }
            Assert.Matches(@"^Setup-8\.0\.3\.0-ForLastChange-\d{14}$", stubs.Sql(database, "SELECT Comment FROM Versions").Single());
        }

        [Fact]
        public void VersionFileMissingOnTheServerShowsTheErrorPanel()
        {
            stubs.Lay(isServer: false);
            // The zip is moved aside so the download fails. finally moves it back for later tests.
            string last = Path.Combine(stubs.Files, "Last_V8.0.3.0.zip");
            File.Move(last, last + ".away");
            try
            {
                using (Window w = new Window())
                {
                    w.Click("btnUpdate");
                    w.Until(() => w.Shown("ErrorPanel"));
                    Panel panel = w.Field<Panel>("ErrorPanel");
                    // The panel has a handle, and InvokeRequired is false on the test thread.
                    Assert.True(panel.IsHandleCreated && !panel.InvokeRequired);
                    Assert.StartsWith("خطا : ", w.Wait);
                    Assert.StartsWith("خطا در دانلود نسخه Last_V8.0.3.0|خطا", w.Rows.Last());
                    // version.txt is not written when the download fails.
                    Assert.False(File.Exists(Path.Combine(Stubs.Folder, "version.txt")));
                }
            }
            finally
            {
                File.Move(last + ".away", last);
            }
        }

        [Fact]
        public void AutoClientUpdateOnAClientUpdatesByItself()
        {
            stubs.Lay(isServer: false);
            // The "AutoClientUpdate" argument starts the update with no click on a client.
            using (Window w = new Window("AutoClientUpdate"))
            {
                w.Until(() => w.Wait.StartsWith(Success));
                Assert.Equal(Success, w.Wait);
                Assert.Equal(3, Downloaded().Length);
            }
        }

        [Fact]
        public void ValidationRefusesWithoutANewerVersionOrBelow8010()
        {
            stubs.Lay(sql: "UPDATE Versions SET DBVer=N'8.0.3.0';");
            using (Window w = new Window())
            {
                MethodInfo validation = typeof(NorriTec.UpdateBradeto).GetMethod("Validation", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.False((bool)validation.Invoke(w.Form, new object[] { false }));
                // NowVersion is set to 8000, below 8010, so the next call fails and shows the
                // second dialog.
                typeof(NorriTec.UpdateBradeto).GetField("NowVersion", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(w.Form, 8000);
                Assert.False((bool)validation.Invoke(w.Form, new object[] { false }));
                // Passing true returns true, and the dialog count stays at two.
                Assert.True((bool)validation.Invoke(w.Form, new object[] { true }));
                Assert.Equal(2, w.Dialogs.Count);
                Assert.Contains("نرم افزار شما نیاز به بروز رسانی ندارد.", w.Dialogs[0]);
                Assert.Contains("نسخه فعلی شما کوچکتر از نسخه 8.0.1.0 است", w.Dialogs[1]);
            }
        }

        [Fact]
        public void ExitClosesTheWindow()
        {
            stubs.Lay();
            using (Window w = new Window())
            {
                w.Click("btnExit");
                // The second argument, 10, is passed to Until. The window counts as closed once it
                // is disposed or hidden.
                w.Until(() => w.Form.IsDisposed || !w.Form.Visible, 10);
            }
        }
    }
}
