/*
 * Takes a base URL, a file name and a local version string from the command line, waits five
 * seconds after the window appears, then runs an update on a worker thread. The update reads the
 * remote "latest" text and compares it with the local version. When they differ, it downloads the
 * matching zip and extracts it into the current directory. After a successful extraction it starts
 * the named file; otherwise it shows the arguments and any error. The window closes either way.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace Updater
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The constructor sets these once; Update reads them on a worker thread, and error is
        /// written only in Update's catch block.
        /// </summary>
        string url = "";
        string fileName = "";
        string localVer = "";
        string error = "";
        public MainWindow(string[] args)
        {
            InitializeComponent();
            bool isError = false;
            if (args == null) isError = true;
            if (args.Length != 3) isError = true;
            // Every argument must be non-null and non-empty, so { "A/", "Tool.exe", "" } exits
            // because the third is empty.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == null)
                {
                    isError = true;
                }
                else if (args[i] == "")
                {
                    isError = true;
                }
            }

            if (isError)
            {
                // Environment.Exit ends the process at once with code 0, so the window is never
                // shown.
                Environment.Exit(0);
            }
            // Remote paths are built by plain concatenation, so url "A/" with fileName "Tool.exe"
            // gives "A/latest" and "A/Tool.exe.zip".
            url = args[0];
            fileName = args[1];
            localVer = args[2];
        }

        /// <summary>
        /// Returns true only after a zip has been processed; a matching version or any exception
        /// gives false.
        /// </summary>
        private bool Update()
        {
            try
            {
                // Entries whose name contains this process name are not written.
                string processName = Process.GetCurrentProcess().ProcessName;
                using (WebClient wc = new WebClient())
                {
                    using (Stream st = wc.OpenRead(url + "latest"))
                    {
                        using (StreamReader sr = new StreamReader(st, Encoding.GetEncoding(51932)))
                        {

                            // The whole remote text must equal localVer exactly, so a trailing
                            // newline in the remote file counts as a new version.
                            if (sr.ReadToEnd() != localVer)
                            {
                                using (Stream zippedStream = wc.OpenRead(url + fileName + ".zip"))
                                {
                                    using (StreamReader sr2 = new StreamReader(zippedStream, Encoding.GetEncoding(51932)))
                                    {
                                        // The zip is read from the raw base stream, so the
                                        // reader's EUC-JP decoding is not applied to its bytes.
                                        using (var archive = new ZipArchive(sr2.BaseStream, ZipArchiveMode.Read))
                                        {
                                            var baseDir = Path.GetFullPath(Directory.GetCurrentDirectory());
                                            // The trailing separator keeps the prefix check below
                                            // from accepting a sibling such as "C:\app2" when the
                                            // base is "C:\app".
                                            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                                            {
                                                baseDir += Path.DirectorySeparatorChar;
                                            }
                                            foreach (ZipArchiveEntry entry in archive.Entries)
                                            {
                                                // Directory entries have an empty Name and are
                                                // skipped; their folders are created from the file
                                                // paths instead.
                                                if (string.IsNullOrEmpty(entry.Name))
                                                {
                                                    continue;
                                                }
                                                if (!entry.Name.Contains(processName))
                                                {
                                                    var filePath = Path.GetFullPath(Path.Combine(baseDir, entry.FullName));
                                                    // An entry whose FullName resolves outside baseDir,
                                                    // for example through "..", is skipped.
                                                    if (!filePath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                                                    {
                                                        continue;
                                                    }
                                                    var dirPath = Path.GetDirectoryName(filePath);
                                                    if (!Directory.Exists(dirPath))
                                                    {
                                                        Directory.CreateDirectory(dirPath);
                                                    }

                                                    // File.Create overwrites any existing file at that
                                                    // path.
                                                    using (var s = entry.Open())
                                                    using (var writer = File.Create(filePath))
                                                        s.CopyTo(writer);

                                                    Console.WriteLine(" -> extracted to '{0}'", filePath);
                                                }
                                            }
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return false;
        }
        private async void Window_ContentRendered(object sender, EventArgs e)
        {
            await Task.Delay(5000);
            // Update runs on the thread pool so the UI stays responsive, and the continuation
            // resumes on the UI thread.
            if (await Task.Run(() =>
            {
                return Update();
            }))
            {
                Process.Start(fileName);
                Close();
            }
            else
            {
                // When the versions matched, error is still empty, so only the three arguments are
                // shown.
                MessageBox.Show(url + " " + fileName + " " + localVer + Environment.NewLine + error);
                Close();
            }
        }
    }
}
