/*
 * Runs the updater only when exactly three command-line arguments are given and shuts down
 * otherwise, registering the code-page encodings the window uses before opening it with those
 * arguments.
 */
using System.Text;
using System.Windows;

namespace Updater
{
    ///
    /// App.xaml の相互作用ロジック
    ///
    public partial class App : Application
    {
        void Application_Startup(object sender, StartupEventArgs e)
        {
            if (e.Args.Length != 3)
            {
                Shutdown(); // アプリ終了
                return;
            }
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); // 51932(EUC-JP)を使えるようにする
            var mainWindow = new MainWindow(e.Args); // 引数(string[]型)を渡してメインウインドウ生成
            mainWindow.Show(); // メインウインドウ表示
        }
    }
}
