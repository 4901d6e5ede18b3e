/*
 * Options dialog whose buttons write straight into Properties.Settings.Default: a pen colour
 * chosen in the WinForms colour dialog, and two back-image file paths. Closing keeps whatever was
 * changed, and the reset button does nothing to the settings itself; it only flags the choice and
 * closes.
 */
using System.Windows;
using Microsoft.Win32;
using Color = System.Windows.Media.Color;

namespace PokemonPartyCaptureSv
{
    /// <summary>
    /// オプション。各コントロールは設定に TwoWay でバインドされ、変更はすぐに設定へ入る。
    /// </summary>
    public partial class OptionWindow : Window
    {
        /// <summary>
        /// 設定のリセットが選ばれたとき true（リセットは呼び出し元が行う）
        /// </summary>
        public bool IsReset { get; private set; }

        public OptionWindow()
        {
            InitializeComponent();
        }
        private void ButtonPenColor_Click(object sender, RoutedEventArgs e)
        {
            var color = Properties.Settings.Default.PenColor;
            var colorDialog = new System.Windows.Forms.ColorDialog();
            // The WPF colour is copied channel by channel into a System.Drawing.Color, so the
            // dialog opens on the current pen colour, alpha included.
            colorDialog.Color = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The chosen colour goes back the same way; a cancel leaves the setting as it was.
                Properties.Settings.Default.PenColor = Color.FromArgb(colorDialog.Color.A, colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
            }
        }
        private void ButtonBackImageEnemyParty_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.FileNameBackImageEnemyParty = SelectFile(Properties.Settings.Default.FileNameBackImageEnemyParty);
        }
        private void ButtonBackImageMyParty_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.FileNameBackImageMyParty = SelectFile(Properties.Settings.Default.FileNameBackImageMyParty);
        }
        /// <summary>
        /// 画像ファイルを選ぶ。キャンセルのときは fileName をそのまま返す。
        /// </summary>
        private static string SelectFile(string fileName)
        {
            var openFileDialog = new OpenFileDialog();
            // Filter entries come in name|pattern pairs: "Image" with common picture extensions,
            // and "*.*" for all files.
            openFileDialog.Filter = "Image|*.png;*.jpg;*.jpeg;*.bmp;*.gif|*.*|*.*";
            // ShowDialog returns bool?, so comparing with true treats both false and null as a
            // cancel.
            return openFileDialog.ShowDialog() == true ? openFileDialog.FileName : fileName;
        }
        private void ButtonSettingsReset_Click(object sender, RoutedEventArgs e)
        {
            // Set before Close, so a caller reading IsReset after the dialog returns sees it.
            IsReset = true;
            Close();
        }
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
