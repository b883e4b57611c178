/*
 * Tests of the smaller pieces, run one at a time in the Program collection. They cover the modal
 * message box, error log appends, Config reading, WebView2Installer's sources, registry reads,
 * installer run and delete, VersionStepper painting and UiTheme's font fallback. The registry
 * tests write machine keys. Under Mono these are files, so the static constructor points them at a
 * new temporary folder for each run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BradetoErrorLogs;
using Microsoft.Win32;
using NorriTec;
using PublicFunctions;
using Xunit;

namespace UpdateBradeto.Tests
{
    /// <summary>The message box, the error log, the Config file and the classes nothing calls.</summary>
    [Collection("Program")]
    public class PartsTests
    {
        /// <summary>
        /// Runs before any test of this class touches Registry, so the keys these tests create and
        /// delete stay in that folder.
        /// </summary>
        static PartsTests()
        {
            // Mono keeps the machine registry in files: the tests keep theirs apart.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "bradeto-registry-" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void InfoMessageIsModalUntilItsButtonClosesIt()
        {
            List<string> seen = new List<string>();
            // The timer ticks only while Show_InfoMessage blocks. If the call returned at once,
            // the timer would be disposed before its first tick, seen would stay empty and the
            // assertion would fail.
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    foreach (InfoMessageBox box in Application.OpenForms.OfType<InfoMessageBox>().ToList())
                    {
                        // Records the box's Modal flag with its label text, then closes it through
                        // its own button.
                        seen.Add(box.Modal + " " + box.Controls.OfType<Label>().Single().Text);
                        box.Controls.OfType<Button>().Single().PerformClick();
                    }
                };
                timer.Start();
                privonix.Funcsmes.Show_InfoMessage("پیام آزمایشی", 0);
            }
            Assert.Equal(new[] { "True پیام آزمایشی" }, seen);
        }

        [Fact]
        public void ErrorLogAppendsEachEntry()
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ErrorLog.txt");
            // File.Delete does not throw on a missing file; it leaves only this test's two entries
            // in the log.
            File.Delete(log);
            Application_Log.Write_To_LogFile("first message", "first title", "at A()", "0", "");
            Application_Log.Write_To_LogFile("second message", "second title", "at B()", "7", "extra");
            string text = File.ReadAllText(log);
            // The second entry must come after the first, which shows the file was appended to and
            // not overwritten.
            Assert.True(text.IndexOf("first title") < text.IndexOf("second message"));
            Assert.Contains("at B()", text);
        }

        [Fact]
        public void ConfigSectionIsReadAndAMissingOneRefused()
        {
            string file = Path.GetTempFileName();
            // The "[Other]" ServerIp must be ignored, the lowercase header must match "BradetoDb",
            // and the spaces around " IsServer = true " must be trimmed. TinyServerIP is absent,
            // so tiny must stay "kept".
            File.WriteAllText(file, "[Other]\nServerIp=10.0.0.9\n[bradetodb]\n IsServer = true \nServerIp=127.0.0.1,1433\nDataBaseName=Db\n");
            bool isServer = false;
            string ip = "", tiny = "kept", instance = "", name = "", user = "", password = "";
            Assert.True(Funcs.Read_DBFileSetting(ref isServer, ref ip, ref tiny, ref instance, ref name, ref user, ref password, file, "BradetoDb"));
            Assert.True(isServer);
            Assert.Equal("127.0.0.1,1433", ip);
            Assert.Equal("Db", name);
            Assert.Equal("kept", tiny);
            // A missing section and a missing file both return false.
            Assert.False(Funcs.Read_DBFileSetting(ref isServer, ref ip, ref tiny, ref instance, ref name, ref user, ref password, file, "Missing"));
            Assert.False(Funcs.Read_DBFileSetting(ref isServer, ref ip, ref tiny, ref instance, ref name, ref user, ref password, file + ".none", "BradetoDb"));
        }

        [Fact]
        public void WebView2SourcesFollowTheWindows()
        {
            // The expected sources: a legacy 64-bit system gets one setup file, a newer 64-bit one
            // gets the x64 file then the setup file, and the default WindowsInfo's first URL ends
            // in the x86 file.
            Assert.Equal(new[] { "MicrosoftEdgeWebview2Setup.exe" },
                WebView2Installer.GetSources(new WebView2Installer.WindowsInfo { IsLegacy = true, Is64Bit = true }).Select(s => s.FileName));
            Assert.Equal(new[] { "WebView2_x64.exe", "MicrosoftEdgeWebview2Setup.exe" },
                WebView2Installer.GetSources(new WebView2Installer.WindowsInfo { Is64Bit = true }).Select(s => s.FileName));
            Assert.EndsWith("WebView2_x86.exe", WebView2Installer.GetSources(new WebView2Installer.WindowsInfo()).First().Url);
        }

        [Fact]
        public void WebView2ReadsWindowsAndTheInstalledVersionFromTheRegistry()
        {
            string bits = Environment.Is64BitOperatingSystem ? " x64" : " x86";
            const string current = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            // false means no error when the key is absent, so the first read sees no Windows key
            // and must give the fallback text plus the bitness.
            Registry.LocalMachine.DeleteSubKeyTree(current, false);
            Assert.Equal("ویندوز نامشخص" + bits, WebView2Installer.GetWindows().Display);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(current))
            {
                key.SetValue("ProductName", "Windows 10 Pro");
                key.SetValue("CurrentBuildNumber", "22631");
                key.SetValue("CurrentMajorVersionNumber", 10);
            }
            WebView2Installer.WindowsInfo windows = WebView2Installer.GetWindows();
            // The test expects build 22631 to show "Windows 11 Pro" although ProductName says 10,
            // and a major version of 10 not to count as legacy.
            Assert.Equal("Windows 11 Pro" + bits, windows.Display);
            Assert.False(windows.IsLegacy);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(current))
            {
                key.SetValue("CurrentBuildNumber", "19045");
                key.DeleteValue("CurrentMajorVersionNumber");
                key.SetValue("CurrentVersion", "6.1");
            }
            windows = WebView2Installer.GetWindows();
            Assert.Equal("Windows 10 Pro" + bits, windows.Display);
            // With no major version and CurrentVersion 6.1, the test expects IsLegacy to be true
            // while build 19045 shows "Windows 10 Pro".
            Assert.True(windows.IsLegacy);

            const string client = @"SOFTWARE\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";
            Assert.Equal("", WebView2Installer.GetInstalledVersion());
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(client))
                key.SetValue("pv", "0.0.0.0");
            Assert.Equal("", WebView2Installer.GetInstalledVersion());
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(client))
                key.SetValue("pv", "131.0.2903.70");
            Assert.Equal("131.0.2903.70", WebView2Installer.GetInstalledVersion());
        }

        [Fact]
        public void WebView2InstallerRunsSilentlyAndIsDeletedAfter()
        {
            string installer = Path.Combine(WebView2Installer.GetDownloadFolder(), "WebView2_x64.exe");
            Assert.Equal(Path.GetDirectoryName(installer), WebView2Installer.GetDownloadFolder());
            // A shell script that exits 3 only when its first two arguments are "/silent /install"
            // and 1 otherwise. A result of 3 therefore shows those arguments were passed and the
            // exit code returned. chmod makes it executable.
            File.WriteAllText(installer, "#!/bin/sh\n[ \"$1 $2\" = \"/silent /install\" ] && exit 3\nexit 1\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + installer + "\"").WaitForExit();
            Assert.Equal(3, WebView2Installer.RunInstaller(installer));
            WebView2Installer.TryDelete(installer);
            Assert.False(File.Exists(installer));
            // A second TryDelete on a file that is already gone must not throw.
            WebView2Installer.TryDelete(installer);
        }

        [Fact]
        public void VersionStepperPaintsTheLastChangesNodeApartAndIgnoresUnknownNodes()
        {
            using (VersionStepper stepper = new VersionStepper { Width = 400, Height = 80 })
            {
                stepper.SetVersions(new[] { "8.0.2.0", "Last_V8.0.2.0" });
                Bitmap pending = Paint(stepper);
                // Node 5 does not exist among the two versions, so the painted colours must not
                // change.
                stepper.SetNode(5, VersionStepper.NodeState.Done, 100, null);
                Assert.Equal(Colours(pending), Colours(Paint(stepper)));
                // Node 0 sits on the right (centre 300), the Last_V node on the left (centre 100).
                Assert.Contains(Color.FromArgb(122, 79, 214).ToArgb(), Colours(pending, 0, 200));
                // The colour (122, 79, 214) must appear only in the left half, where the Last_V
                // node sits.
                Assert.DoesNotContain(Color.FromArgb(122, 79, 214).ToArgb(), Colours(pending, 200, 400));
                stepper.SetNode(0, VersionStepper.NodeState.Done, 100, null);
                // Pixel (290, 18) lies within node 0 near its centre at 300, and must turn to
                // UiTheme.Success once that node is Done.
                Assert.Equal(UiTheme.Success.ToArgb(), Paint(stepper).GetPixel(290, 18).ToArgb());
            }
        }

        [Fact]
        public void FontFallbackLeavesOtherFacesAlone()
        {
            using (Panel panel = new Panel())
            using (Label serif = new Label { Font = new Font(FontFamily.GenericSerif, 9F, FontStyle.Bold) })
            {
                panel.Controls.Add(serif);
                Font before = serif.Font;
                UiTheme.ApplyFontFallback(panel);
                // Assert.Same requires the very same Font object, not merely an equal one.
                Assert.Same(before, serif.Font);
            }
        }

        static Bitmap Paint(Control control)
        {
            // DrawToBitmap renders the control without showing it on screen.
            Bitmap bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new Rectangle(0, 0, control.Width, control.Height));
            return bitmap;
        }

        static HashSet<int> Colours(Bitmap bitmap, int from = 0, int to = -1)
        {
            HashSet<int> colours = new HashSet<int>();
            // A to of -1 means up to the full width. For example, Colours(pending, 0, 200) takes
            // columns 0 to 199 of the 400-wide stepper, across every row.
            for (int x = from; x < (to < 0 ? bitmap.Width : to); x++)
                for (int y = 0; y < bitmap.Height; y++)
                    colours.Add(bitmap.GetPixel(x, y).ToArgb());
            return colours;
        }
    }
}
