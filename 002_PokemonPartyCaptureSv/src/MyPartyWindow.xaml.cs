using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace PokemonPartyCaptureSv
{
    /// <summary>
    /// My party's canvas. Shown while IsMyPartyWindowOpen is true and hidden while it is false;
    /// closing only hides it (MainWindow then clears the setting).
    /// </summary>
    public partial class MyPartyWindow : Window
    {
        public MyPartyWindow()
        {
            InitializeComponent();
            // Any settings change, the menu's toggle or a reset, applies the setting again.
            Properties.Settings.Default.PropertyChanged += (s, e) => ShowOrHide();
            ShowOrHide();
        }
        private void ShowOrHide()
        {
            Visibility = Properties.Settings.Default.IsMyPartyWindowOpen ? Visibility.Visible : Visibility.Hidden;
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }
        /// <summary>
        /// Grows the window to show the control strip below the canvas, as MainWindow does.
        /// </summary>
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            ppcCanvas.CanvasHeight = Height;
            Height = ppcCanvas.CanvasHeight + Constants.HiddenControlGrid;
            ppcCanvas.hiddenControlGrid.Visibility = Visibility.Visible;
        }
        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            Height = ppcCanvas.CanvasHeight;
            ppcCanvas.hiddenControlGrid.Visibility = Visibility.Hidden;
        }
    }
}
