/*
 * Detects, downloads and installs the Microsoft Edge WebView2 runtime for the updater. GetWindows
 * describes the system, and GetInstalledVersion reports an existing runtime, with an empty string
 * meaning none. GetSources turns the Windows description into an ordered list of download
 * locations. A caller downloads a source into GetDownloadFolder, runs it with RunInstaller only
 * when VerifyMicrosoftSignature returns an empty string, and then removes it with TryDelete. The
 * signature check calls WinVerifyTrust through the nested WinTrust class, then also checks the
 * signer's organisation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using BradetoErrorLogs;

namespace NorriTec
{
    /// <summary>
    /// Detection and installation of the Microsoft Edge WebView2 runtime.
    /// </summary>
    public static class WebView2Installer
    {
        // Microsoft's fixed product identifier for the WebView2 runtime.
        private const string ClientGuid = "{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";
        /// <summary>
        /// ReadVersion opens this registration key under each hive and registry view and reads its
        /// pv value.
        /// </summary>
        private const string ClientKey =
            @"SOFTWARE\Microsoft\EdgeUpdate\Clients\" + ClientGuid;

        private const string BradetoUrlX64 =
            "https://dl.updates.example/download-center/Softwares/Prerequisites/WebView2_x64.exe";
        private const string BradetoUrlX86 =
            "https://dl.updates.example/download-center/Softwares/Prerequisites/WebView2_x86.exe";
        private const string MicrosoftBootstrapperUrl =
            "https://go.microsoft.com/fwlink/p/?LinkId=2124703";

        /// <summary>
        /// WaitForExit takes milliseconds: 20 * 60000 = 1,200,000.
        /// </summary>
        private const int InstallTimeoutMinutes = 20;

        // ------------------------------------------------------------------ windows --

        public class WindowsInfo
        {
            /// <summary>Marketing name with the architecture, e.g. "Windows 11 x64".</summary>
            public string Display;
            /// <summary>
            /// Taken from the OS, not the process, so a 32-bit updater on 64-bit Windows still
            /// picks the x64 installer.
            /// </summary>
            public bool Is64Bit;
            public bool IsLegacy;   // version major below 10: Windows 7 / 8 / 8.1
        }

        public static WindowsInfo GetWindows()
        {
            WindowsInfo info = new WindowsInfo();
            info.Is64Bit = Environment.Is64BitOperatingSystem;
            // This fallback label is kept when the registry cannot be read or has no product name;
            // the architecture suffix is appended either way.
            info.Display = "ویندوز نامشخص";

            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(
                    @"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    if (key != null)
                    {
                        string product = Convert.ToString(key.GetValue("ProductName", "")).Trim();
                        object major = key.GetValue("CurrentMajorVersionNumber");
                        int build;
                        // CurrentBuildNumber is read first and CurrentBuild is the fallback. A
                        // value that does not parse leaves build at 0, which never counts as
                        // Windows 11.
                        int.TryParse(Convert.ToString(key.GetValue(
                            "CurrentBuildNumber", key.GetValue("CurrentBuild", "0"))), out build);

                        // When CurrentMajorVersionNumber is missing, CurrentVersion is parsed
                        // instead. A missing value defaults to 6.1, which is legacy, and a value
                        // that does not parse is also treated as legacy.
                        if (major != null)
                            info.IsLegacy = Convert.ToInt32(major) < 10;
                        else
                        {
                            Version v;
                            info.IsLegacy = !Version.TryParse(Convert.ToString(
                                key.GetValue("CurrentVersion", "6.1")), out v) || v.Major < 10;
                        }

                        // Windows 11 still reports a "Windows 10 ..." product name - build 22000
                        // is the line that tells them apart.
                        if (build >= 22000 && product.StartsWith("Windows 10"))
                            product = "Windows 11" + product.Substring("Windows 10".Length);

                        // By this point, build 22631 with "Windows 10 Pro" has become "Windows 11
                        // Pro". An empty product keeps the fallback label.
                        if (product != "") info.Display = product;
                    }
                }
            }
            catch (Exception ex)
            {
                // A registry failure is logged, and the partly filled info is still returned, so
                // callers always get an object with Display and Is64Bit set.
                Application_Log.Write_To_LogFile(ex.Message, "WebView2Installer.GetWindows", ex.StackTrace, "0", "");
            }

            info.Display += info.Is64Bit ? " x64" : " x86";
            return info;
        }

        // ---------------------------------------------------------------- detection --

        /// <summary>
        /// 32-bit programs register under Wow6432Node even on 64-bit Windows, and a 32-bit
        /// updater must be able to see the 64-bit registration as well.
        /// </summary>
        public static string GetInstalledVersion()
        {
            // The first non-empty answer wins, in this order: machine 32-bit view, machine 64-bit
            // view, user 32-bit view, user 64-bit view. Empty from all four means the runtime is
            // not registered.
            string v = ReadVersion(RegistryHive.LocalMachine, RegistryView.Registry32);
            if (v == "") v = ReadVersion(RegistryHive.LocalMachine, RegistryView.Registry64);
            if (v == "") v = ReadVersion(RegistryHive.CurrentUser, RegistryView.Registry32);
            if (v == "") v = ReadVersion(RegistryHive.CurrentUser, RegistryView.Registry64);
            return v;
        }

        private static string ReadVersion(RegistryHive hive, RegistryView view)
        {
            try
            {
                // On 32-bit Windows the 64-bit lookups answer empty at once.
                if (view == RegistryView.Registry64 && !Environment.Is64BitOperatingSystem) return "";
                using (RegistryKey root = RegistryKey.OpenBaseKey(hive, view))
                using (RegistryKey key = root.OpenSubKey(ClientKey))
                {
                    if (key == null) return "";
                    string v = Convert.ToString(key.GetValue("pv", "")).Trim();
                    return v == "" || v == "0.0.0.0" ? "" : v;
                }
            }
            catch
            {
                return "";
            }
        }

        // ------------------------------------------------------------------- sources --

        public class Source
        {
            public string Title;
            public string Url;
            public string FileName;
        }

        /// <summary>
        /// The offline installer first where Windows is not legacy, then the Microsoft
        /// bootstrapper.
        /// </summary>
        public static List<Source> GetSources(WindowsInfo windows)
        {
            List<Source> list = new List<Source>();
            // Legacy Windows gets only the bootstrapper. Elsewhere the offline installer for the
            // OS architecture comes first, so a caller trying sources in list order falls back to
            // the bootstrapper. The list is never empty.
            if (!windows.IsLegacy)
                list.Add(new Source
                {
                    Title = "مرکز دانلود باران",
                    Url = windows.Is64Bit ? BradetoUrlX64 : BradetoUrlX86,
                    FileName = windows.Is64Bit ? "WebView2_x64.exe" : "WebView2_x86.exe"
                });
            list.Add(new Source
            {
                Title = "سایت مایکروسافت",
                Url = MicrosoftBootstrapperUrl,
                FileName = "MicrosoftEdgeWebview2Setup.exe"
            });
            return list;
        }

        /// <summary>
        /// Downloads land in the user's own temp directory, never beside the program.
        /// </summary>
        public static string GetDownloadFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "PrivoNixr", "WebView2");
            // CreateDirectory does nothing when the folder already exists, so repeated calls
            // return the same usable path.
            Directory.CreateDirectory(dir);
            return dir;
        }

        // ---------------------------------------------------------------- signature --

        /// <summary>
        /// The installer runs with the user's rights, so its signature is checked before it is
        /// run. Returns "" when the signature is good, otherwise why it was rejected.
        /// </summary>
        public static string VerifyMicrosoftSignature(string filePath)
        {
            int hr = WinTrust.Verify(filePath);
            // Any non-zero result is a rejection. The code is shown as eight hex digits, so -1
            // appears as 0xFFFFFFFF.
            if (hr != 0)
                return "امضای دیجیتال فایل معتبر نیست (کد 0x" + hr.ToString("X8") + ").";

            try
            {
                // A trusted chain alone is not enough: the signer certificate's subject must also
                // contain O=Microsoft Corporation, compared without regard to case. A file whose
                // signer cannot be read lands in the catch and is rejected with the exception
                // message.
                X509Certificate cert = X509Certificate.CreateFromSignedFile(filePath);
                string subject = cert.Subject ?? "";
                if (subject.IndexOf("O=Microsoft Corporation", StringComparison.OrdinalIgnoreCase) < 0)
                    return "فایل امضای مایکروسافت ندارد (" + subject + ").";
            }
            catch (Exception ex)
            {
                return "امضای دیجیتال فایل خوانده نشد: " + ex.Message;
            }

            return "";
        }

        // --------------------------------------------------------------- execution --

        /// <summary>
        /// Silent install, waiting. Returns null if it did not finish in time.
        /// </summary>
        public static int? RunInstaller(string filePath)
        {
            // The file is started directly, with silent install switches and no window, and its
            // own folder becomes the working directory.
            ProcessStartInfo psi = new ProcessStartInfo(filePath, "/silent /install");
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.WorkingDirectory = Path.GetDirectoryName(filePath);

            using (Process p = Process.Start(psi))
            {
                // On timeout, null is returned at once without waiting further. Otherwise the exit
                // code is passed back for the caller to judge.
                if (!p.WaitForExit(InstallTimeoutMinutes * 60000)) return null;
                return p.ExitCode;
            }
        }

        public static void TryDelete(string filePath)
        {
            // Any failure, such as a file that is still locked, is swallowed, so cleanup never
            // throws into the caller.
            try { if (File.Exists(filePath)) File.Delete(filePath); } catch { }
        }

        /// <summary>
        /// WinVerifyTrust, signature-only: no UI and no revocation check.
        /// </summary>
        private static class WinTrust
        {
            private static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 =
                new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

            private const uint WTD_UI_NONE = 2;
            private const uint WTD_REVOKE_NONE = 0;
            private const uint WTD_CHOICE_FILE = 1;
            private const uint WTD_STATEACTION_IGNORE = 0;
            private const uint WTD_REVOCATION_CHECK_NONE = 0x10;
            private const uint WTD_CACHE_ONLY_URL_RETRIEVAL = 0x1000;

            /// <summary>
            /// Returns 0 when the file's signature is trusted, otherwise an error code that Verify
            /// passes straight back.
            /// </summary>
            [DllImport("wintrust.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
            private static extern int WinVerifyTrust(
                IntPtr hwnd,
                [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID,
                [In] WINTRUST_DATA pWVTData);

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            private class WINTRUST_FILE_INFO
            {
                /// <summary>
                /// Carries the marshalled size, which the API reads to tell which structure layout
                /// it was given.
                /// </summary>
                public uint cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO));
                [MarshalAs(UnmanagedType.LPWStr)] public string pcwszFilePath;
                public IntPtr hFile = IntPtr.Zero;
                public IntPtr pgKnownSubject = IntPtr.Zero;
            }

            [StructLayout(LayoutKind.Sequential)]
            private class WINTRUST_DATA
            {
                public uint cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA));
                public IntPtr pPolicyCallbackData = IntPtr.Zero;
                public IntPtr pSIPClientData = IntPtr.Zero;
                public uint dwUIChoice = WTD_UI_NONE;
                public uint fdwRevocationChecks = WTD_REVOKE_NONE;
                public uint dwUnionChoice = WTD_CHOICE_FILE;
                public IntPtr pFile;
                /// <summary>
                /// The ignore state action keeps no state handle, so nothing has to be closed after
                /// the call.
                /// </summary>
                public uint dwStateAction = WTD_STATEACTION_IGNORE;
                public IntPtr hWVTStateData = IntPtr.Zero;
                public IntPtr pwszURLReference = IntPtr.Zero;
                /// <summary>
                /// Neither revocation checking nor network retrieval of certificate data is done,
                /// so the verdict does not depend on being online.
                /// </summary>
                public uint dwProvFlags = WTD_REVOCATION_CHECK_NONE | WTD_CACHE_ONLY_URL_RETRIEVAL;
                public uint dwUIContext = 0;
                public IntPtr pSignatureSettings = IntPtr.Zero;
            }

            public static int Verify(string filePath)
            {
                WINTRUST_FILE_INFO fileInfo = new WINTRUST_FILE_INFO();
                fileInfo.pcwszFilePath = filePath;

                // The file info is copied into unmanaged memory because WINTRUST_DATA holds only a
                // pointer to it. The path string inside the copy gets its own allocation.
                IntPtr pFileInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
                try
                {
                    Marshal.StructureToPtr(fileInfo, pFileInfo, false);
                    WINTRUST_DATA trustData = new WINTRUST_DATA();
                    trustData.pFile = pFileInfo;
                    // A window handle of -1 tells WinVerifyTrust that no interactive window is
                    // available.
                    return WinVerifyTrust(new IntPtr(-1), WINTRUST_ACTION_GENERIC_VERIFY_V2, trustData);
                }
                finally
                {
                    // DestroyStructure frees the marshalled path string, so it has to run before
                    // FreeHGlobal releases the block that points to it.
                    Marshal.DestroyStructure(pFileInfo, typeof(WINTRUST_FILE_INFO));
                    Marshal.FreeHGlobal(pFileInfo);
                }
            }
        }
    }
}
