/*
 * Allows one running instance through a named mutex: startup shows the main window only after
 * acquiring it, otherwise the app shuts down.
 */
using System.Windows;
using System.Threading;

namespace PokemonPartyCaptureSv
{
    public partial class App : Application
    {
        Mutex _mutex = new Mutex(false, "PokemonPartyCaptureSv");
        void Application_Startup(object sender, StartupEventArgs e)
        {
            if (!_mutex.WaitOne(0, false))
            {
                _mutex.Close();
                // Nulling the field tells Application_Exit not to release a mutex this instance
                // never owned.
                _mutex = null;
                this.Shutdown();
                return;
            }

            var mainWindow = new MainWindow();
            mainWindow.Show();
        }
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            if (this._mutex != null)
            {
                this._mutex.ReleaseMutex();
                this._mutex.Close();
            }
        }
    }
}
