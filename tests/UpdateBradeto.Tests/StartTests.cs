/*
 * Runs the update window's start-up check through xUnit. Each test first calls stubs.Lay,
 * optionally passing extra SQL, a client role or an SQL port, then opens a Window and reads its
 * title, the current and newest versions, which buttons are visible and the wait label. The tests
 * share the "Program" collection with UpdateTests, so they run one after another on the same
 * fixture. Tests that repoint the web services restore them to stubs.Service in finally, so a
 * failed assertion cannot leave later tests on a closed port.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NorriTec;
using Xunit;

namespace UpdateBradeto.Tests
{
    /// <summary>The start check (LoadForm) against the stand-ins.</summary>
    [Collection("Program")]
    public class StartTests
    {
        /// <summary>
        /// The fixture is shared by the whole collection, so each test calls Lay before opening a
        /// window.
        /// </summary>
        readonly Stubs stubs;
        public StartTests(Stubs stubs) { this.stubs = stubs; }

        [Fact]
        public void StartCheckShowsPackageNumberDatabaseVersionAndTheUpdate()
        {
            stubs.Lay();
            using (Window w = new Window())
            {
                // With no arguments, Lay gives package 1001 on a server, and the title ends with
                // the server word.
                Assert.Equal("بروز رسانی نرم افزار شماره بسته 1001 - سرور", w.Form.Text);
                Assert.Equal("8.0.1.0", w.Now);
                Assert.Equal("8.0.3.0", w.Newest);
                Assert.True(w.Shown("btnUpdate"));
                Assert.False(w.Shown("btnGetLastChange"));
            }
        }

        [Fact]
        public void UpToDateOffersTheLastChanges()
        {
            stubs.Lay(isServer: false, sql: "UPDATE Versions SET DBVer=N'8.0.3.0';");
            using (Window w = new Window())
            {
                Assert.Equal("بروز رسانی نرم افزار شماره بسته 1001 - کلاینت", w.Form.Text);
                Assert.Equal("8.0.3.0", w.Newest);
                Assert.True(w.Shown("btnGetLastChange"));
                Assert.False(w.Shown("btnUpdate"));
                Assert.Equal(Color.GreenYellow, w.Field<Label>("lblWait").ForeColor);
            }
        }

        [Theory]
        [InlineData("Config", "نام فایل : Config")]
        [InlineData("BradetoProject.exe", "نام فایل : BradetoProject.exe")]
        [InlineData("database", "اتصال به بانک اطلاعاتی برقرار نیست.")]
        [InlineData("package", "شماره بسته نرم‌افزاری شما پیدا نشد.")]
        [InlineData("version", "نسخه بانک اطلاعاتی شما کمتر از 8010 است و امکان استفاده از این نسخه نیست. نسخه : 8.0.0.9")]
        [InlineData("service", "دریافت اطلاعات از سرور با خطا مواجه شد.")]
        public void EachFailingStepShowsItsMessageInRed(string missing, string message)
        {
            stubs.Lay(sql: missing == "package" ? "DELETE FROM SoftwareMasterInfo;" : missing == "version" ? "UPDATE Versions SET DBVer=N'8.0.0.9';" : "",
                sqlPort: missing == "database" ? Stubs.FreePort() : (int?)null);
            // Only "Config" and "BradetoProject.exe" name real files in Stubs.Folder, so for the
            // other cases nothing is deleted.
            if (File.Exists(Path.Combine(Stubs.Folder, missing))) File.Delete(Path.Combine(Stubs.Folder, missing));
            // A loopback URL on a free port, so any call to it fails. Both services get it only in
            // the "service" case.
            string closed = "http://127.0.0.1:" + Stubs.FreePort() + "/WebService2.asmx";
            if (missing == "service") stubs.Services(closed, closed);
            try
            {
                using (Window w = new Window())
                {
                    Assert.Contains(message, w.Wait);
                    Assert.Equal(Color.Red, w.Field<Label>("lblWait").ForeColor);
                    Assert.False(w.Shown("btnUpdate") || w.Shown("btnGetLastChange"));
                }
            }
            finally
            {
                // Both services point back to the working one even if an assertion above threw.
                stubs.Services(stubs.Service, stubs.Service);
            }
        }

        [Fact]
        public void PrimaryServiceFailingFallsBackToTheSecond()
        {
            stubs.Lay();
            // Only the first service is closed, so the newest version must still come from the
            // second one.
            stubs.Services("http://127.0.0.1:" + Stubs.FreePort() + "/WebService2.asmx", stubs.Service);
            try
            {
                using (Window w = new Window())
                {
                    Assert.Equal("8.0.3.0", w.Newest);
                    Assert.True(w.Shown("btnUpdate"));
                }
            }
            finally
            {
                stubs.Services(stubs.Service, stubs.Service);
            }
        }

        [Fact]
        public void RunScriptsMakesTheTableAndProceduresAndRunsAgain()
        {
            string database = stubs.Lay();
            // RunScripts is called while a window is open. An empty returned string counts as
            // success.
            using (new Window())
                Assert.Equal("", new RunDBScripts().RunScripts());
            // The two tables already present are excluded, so this lists only what the scripts
            // created, sorted by name.
            Assert.Equal(new[] { "Pr_Select_VersionFiles_ForUpdateClient", "Pr_Update_VersionFiles_AfterDownload", "VersionFiles" },
                stubs.Sql(database, "SELECT name FROM sys.objects WHERE name NOT IN ('SoftwareMasterInfo', 'Versions') ORDER BY name"));
            // A 70000-byte payload is stored through the new procedure, and the row's Version
            // column must read 8.0.2.0.
            Assert.True(DBExcuteCommand.DbInstance.Pr_Update_VersionFiles_AfterDownload("8.0.2.0", new byte[70000]));
            Assert.Equal(new[] { "8.0.2.0" }, stubs.Sql(database, "SELECT Version FROM VersionFiles"));
        }
    }
}
