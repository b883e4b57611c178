/*
 * Test fixtures for the updater. xUnit creates one Stubs per run of the "Program" collection.
 * Stubs builds three zip packages in a temporary folder, starts two python3 scripts on free ports
 * and writes their addresses into the config. Lay then empties the program folder and creates a
 * new database for each test, and Sql runs batches against it. Window shows the UpdateBradeto
 * form, reads its private controls and records any other window it opens. Tests run one at a time
 * because they share that folder, the config file and the static Program.Args.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NorriTec;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UpdateBradeto.Tests
{
    /// <summary>
    /// Starts the stand-ins of stubs/ on free ports for the run, the update server holding
    /// V8.0.2.0, V8.0.3.0 and Last_V8.0.3.0, and points the updater's settings at them.
    /// </summary>
    public sealed class Stubs : IDisposable
    {
        /// <summary>
        /// Walks up from the test output folder to the first ancestor that holds a stubs directory.
        /// </summary>
        public static readonly string Repo = FindRepo(AppDomain.CurrentDomain.BaseDirectory);
        /// <summary>
        /// The parent of the test binaries' folder: Lay clears it, sparing only a subfolder named
        /// Updater.
        /// </summary>
        public static readonly string Folder = Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\')).FullName;
        /// <summary>
        /// A new folder for each run; the SQL script gets the same path plus "-sql" as its data
        /// folder.
        /// </summary>
        public readonly string Files = Path.Combine(Path.GetTempPath(), "bradeto-tests-" + Guid.NewGuid().ToString("N"));
        public readonly int SqlPort = FreePort(), WebPort = FreePort();
        public readonly string Service;
        readonly List<Process> processes = new List<Process>();
        /// <summary>
        /// Static, so the names Db1, Db2 and so on never repeat within the process, even across
        /// fixtures.
        /// </summary>
        static int databases;

        public Stubs()
        {
            Directory.CreateDirectory(Files);
            // Each zip holds version.txt with its own name and a 200000-character entry, so every
            // package has real size to download.
            foreach (string name in new[] { "V8.0.2.0", "V8.0.3.0", "Last_V8.0.3.0" })
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    zip.AddEntry("version.txt", name);
                    zip.AddEntry("Docs/" + name + ".txt", new string('x', 200000));
                    zip.Save(Path.Combine(Files, name + ".zip"));
                }
            Python("sqlserver.py", "--data \"" + Files + "-sql\"", SqlPort);
            Python("updateserver.py", "--files \"" + Files + "\"", WebPort);
            Service = "http://127.0.0.1:" + WebPort + "/WebService2.asmx";
            // Both the primary address and the fallback address start out pointing at the same
            // update server.
            Services(Service, Service);
        }

        /// <summary>
        /// Sets the proxies' addresses in the config file, with the update-center address of the
        /// stand-in. Mono's ConfigurationManager reads the entry assembly's config, which a test
        /// host lacks, and never refreshes it; System.Web, which the proxies load, then puts a
        /// configuration system of its own in its place. The client one comes back here, holding
        /// this assembly's config.
        /// </summary>
        public void Services(string primary, string fallback)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings.Clear();
            config.AppSettings.Settings.Add("NorriTec_ir_baransoftware_WebService2", primary);
            config.AppSettings.Settings.Add("NorriTec_com_baransys_services_WebService2", fallback);
            config.AppSettings.Settings.Add("UpdateCenterUrl", "http://127.0.0.1:" + WebPort + "/");
            config.Save();
            // Building a proxy makes System.Web load and swap the configuration system. It must
            // happen before the two lines below, or a later load would undo the restore.
            new NorriTec.ir.baransoftware.WebService2().Dispose();
            ConfigSystem.SetValue(null, ClientConfigSystem);
            // Replaces the client system's cached configuration with a freshly opened one, so the
            // values saved above are the ones read.
            ClientConfigSystem.GetType().GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(ClientConfigSystem, ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None));
        }

        static readonly FieldInfo ConfigSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
        /// <summary>
        /// Captured when Stubs is first used, which is before Services builds any proxy, so this is
        /// the client system and not the System.Web one.
        /// </summary>
        static readonly object ClientConfigSystem = ConfigSystem.GetValue(null);

        /// <summary>
        /// Lays out the program folder with a Config pointing at a new database seeded from
        /// stubs/seed.sql and then changed by the SQL given; returns the database's name.
        /// </summary>
        public string Lay(bool isServer = true, string sql = "", int? sqlPort = null)
        {
            // Every other subfolder and every file goes, so each test starts from an empty program
            // folder.
            foreach (string dir in Directory.GetDirectories(Folder).Where(d => Path.GetFileName(d) != "Updater"))
                Directory.Delete(dir, true);
            foreach (string file in Directory.GetFiles(Folder))
                File.Delete(file);
            string database = "Db" + Interlocked.Increment(ref databases);
            File.WriteAllText(Path.Combine(Folder, "Config"), "[BradetoDb]\nIsServer=" + (isServer ? 1 : 0)
                + "\nServerIp=127.0.0.1," + (sqlPort ?? SqlPort) + "\nDataBaseName=" + database
                + "\nDataBaseUserName=sa\nDataBasePassword=stand-in\n");
            File.WriteAllText(Path.Combine(Folder, "BradetoProject.exe"), "");
            // The extra SQL is appended to the seed, so it runs after the seed in one batch.
            Sql(database, File.ReadAllText(Path.Combine(Repo, "stubs", "seed.sql")) + sql);
            return database;
        }

        /// <summary>Runs a batch on the stand-in; the first column of its rows.</summary>
        public List<string> Sql(string database, string batch)
        {
            List<string> rows = new List<string>();
            // With pooling off, each call opens a new connection instead of reusing a pooled one.
            using (SqlConnection cn = new SqlConnection("Data Source=127.0.0.1," + SqlPort + ";Initial Catalog=" + database + ";User ID=sa;Password=x;Pooling=false"))
            {
                cn.Open();
                // The do/while walks every result set. Convert.ToString turns a DBNull first
                // column into "".
                using (SqlDataReader reader = new SqlCommand(batch, cn).ExecuteReader())
                    do
                        while (reader.Read()) rows.Add(Convert.ToString(reader[0]));
                    while (reader.NextResult());
            }
            return rows;
        }

        public void Dispose()
        {
            // Waiting for exit lets the data folders be deleted afterwards. Errors from processes
            // that have already ended are ignored.
            foreach (Process p in processes) { try { p.Kill(); p.WaitForExit(); } catch { } }
            Directory.Delete(Files, true);
            Directory.Delete(Files + "-sql", true);
        }

        void Python(string script, string args, int port)
        {
            processes.Add(Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Repo, "stubs", script) + "\" " + args + " --port " + port) { UseShellExecute = false }));
            // Polls up to 100 times, 100 ms apart (about ten seconds), until a TCP connect to the
            // port succeeds.
            for (int i = 0; i < 100; i++)
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            throw new TimeoutException(script + " did not start");
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a free port. Stopping the listener releases it for the
            // script to bind.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string FindRepo(string dir)
        {
            while (!Directory.Exists(Path.Combine(dir, "stubs"))) dir = Directory.GetParent(dir).FullName;
            return dir;
        }
    }

    /// <summary>
    /// Test classes marked [Collection("Program")] share the one Stubs instance.
    /// </summary>
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<Stubs> { }

    /// <summary>
    /// The UpdateBradeto window, shown and driven as a user would, with the message boxes it
    /// opens recorded and closed.
    /// </summary>
    public sealed class Window : IDisposable
    {
        public readonly NorriTec.UpdateBradeto Form = new NorriTec.UpdateBradeto();
        public readonly List<string> Dialogs = new List<string>();
        /// <summary>
        /// Runs on the UI thread, so it only ticks while Until pumps messages with DoEvents.
        /// </summary>
        readonly System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };

        public Window(params string[] args)
        {
            // The update runs on worker threads: each change to the window must go through Invoke.
            Control.CheckForIllegalCrossThreadCalls = true;
            Args(args);
            closer.Tick += delegate
            {
                // Every visible form other than the updater window is recorded as "title: texts of
                // its controls" and closed. ToList copies the forms first, because Close changes
                // OpenForms.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != Form && f.Visible).ToList())
                {
                    Dialogs.Add(f.Text + ": " + string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text)));
                    f.Close();
                }
            };
            closer.Start();
            Form.Show();
            // The constructor returns only once the form's private timer_first timer is disabled.
            Until(() => !Field<System.Windows.Forms.Timer>("timer_first").Enabled);
        }

        public T Field<T>(string name)
        {
            // Reads a private field by name; a wrong name gives a null reference here.
            return (T)typeof(NorriTec.UpdateBradeto).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public string Wait { get { return Field<Label>("lblWait").Text; } }
        public string Now { get { return Field<Label>("txtNowVersion").Text; } }
        public string Newest { get { return Field<Label>("txtNewVersion").Text; } }
        public bool Shown(string control) { return Field<Control>(control).Visible; }
        public void Click(string button) { Field<Button>(button).PerformClick(); }

        /// <summary>The grid's rows as "description|state".</summary>
        public List<string> Rows
        {
            // Takes the text of cells 1 and 2 of each row, in grid order.
            get { return Field<DataGridView>("dgvList").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value + "|" + r.Cells[2].Value).ToList(); }
        }

        /// <summary>
        /// Polls every 20 ms while DoEvents keeps the form and the closer timer running. After the
        /// given seconds it throws a TimeoutException quoting lblWait.
        /// </summary>
        public void Until(Func<bool> condition, int seconds = 60)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.Elapsed.TotalSeconds > seconds) throw new TimeoutException("Waited in vain; the window says: " + Wait);
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        static void Args(string[] args)
        {
            NorriTec.Program.Args = args;
        }

        public void Dispose()
        {
            closer.Dispose();
            // Program.Args is static, so it is cleared here; otherwise the next window would start
            // with these arguments.
            Args(null);
            // Skipped when the form has already closed and disposed itself.
            if (!Form.IsDisposed) Form.Dispose();
        }
    }
}
