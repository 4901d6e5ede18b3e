/*
 * Keeps a battle tally in a WPF window that exposes a battle count, a win count and a lose count
 * as properties raising PropertyChanged, so bound controls refresh on every set. The constructor
 * places and sizes the window from saved application settings. Up and down buttons adjust wins and
 * losses, and the down handlers stop at zero. The buttons show only while the pointer is over the
 * window, and closing is cancelled so the window and its counts are never disposed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace PokemonPartyCaptureSv
{
    /// <summary>
    /// BattleResultWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class BattleResultWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields start at zero and are meant to be set through the properties so that each
        /// change is announced.
        /// </summary>
        private int _battleCount;
        private int _battleWinCount;
        private int _battleLoseCount;

        public int BattleCount
        {
            get { return _battleCount; }
            set
            {
                _battleCount = value;
                // The raised name must equal the property name exactly, or a binding on that
                // property is not refreshed.
                NotifiyPropertyChanged("BattleCount");
            }
        }
        public int BattleWinCount
        {
            get { return _battleWinCount; }
            set
            {
                _battleWinCount = value;
                NotifiyPropertyChanged("BattleWinCount");
            }
        }
        public int BattleLoseCount
        {
            get { return _battleLoseCount; }
            set
            {
                _battleLoseCount = value;
                NotifiyPropertyChanged("BattleLoseCount");
            }
        }

        //INotifyPropertyChanged実装。
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifiyPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        //コンストラクタ
        public BattleResultWindow()
        {
            InitializeComponent();

            //各種位置を調整
            Left = Properties.Settings.Default.BattleResultWindowRectX;
            Top = Properties.Settings.Default.BattleResultWindowRectY;
            Width = Properties.Settings.Default.BattleResultWindowRectWidth;
            Height = Properties.Settings.Default.BattleResultWindowRectHeight;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling every close keeps this instance alive, so a later show keeps the same
            // counts.
            e.Cancel = true;
        }

        private void ButtonWinUp_Click(object sender, RoutedEventArgs e)
        {
            BattleWinCount++;
        }

        private void ButtonWinDown_Click(object sender, RoutedEventArgs e)
        {
            // At zero the click does nothing, so the count never goes negative.
            if (BattleWinCount > 0)
            {
                BattleWinCount--;
            }
        }

        private void ButtonLoseUp_Click(object sender, RoutedEventArgs e)
        {
            BattleLoseCount++;
        }

        private void ButtonLoseDown_Click(object sender, RoutedEventArgs e)
        {
            if (BattleLoseCount > 0)
            {
                BattleLoseCount--;
            }
        }

        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            ButtonWinUp.Visibility = Visibility.Visible;
            ButtonWinDown.Visibility = Visibility.Visible;
            ButtonLoseUp.Visibility = Visibility.Visible;
            ButtonLoseDown.Visibility = Visibility.Visible;
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            // Hidden keeps the buttons' layout space, unlike Collapsed, so the layout does not
            // shift when the pointer leaves.
            ButtonWinUp.Visibility = Visibility.Hidden;
            ButtonWinDown.Visibility = Visibility.Hidden;
            ButtonLoseUp.Visibility = Visibility.Hidden;
            ButtonLoseDown.Visibility = Visibility.Hidden;
        }
    }
}
