/*
 * Fills in the version text when built, and opens the home page through the shell when its link is
 * clicked.
 */
using System.Diagnostics;
using System.Reflection;
using System.Windows;

namespace PokemonPartyCaptureSv
{
    /// <summary>
    /// ヘルプ。プログラム名、ファイルバージョン、作者、ホームページへのリンク。
    /// </summary>
    public partial class HelpWindow : Window
    {
        public HelpWindow()
        {
            InitializeComponent();
            // MainWindow のアップデート確認と同じ読み方
            TextBlockVersion.Text = Properties.Resources.StringVersion + " " + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // UseShellExecute lets the shell open the URL in the default browser; a URL cannot be
            // started as a process directly.
            Process.Start(new ProcessStartInfo(Properties.Resources.StringHomePageUrl) { UseShellExecute = true });
        }
    }
}
