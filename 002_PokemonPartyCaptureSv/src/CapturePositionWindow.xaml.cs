/*
 * A movable frame placed from a caller's Rect; the two preset buttons snap it to rects kept in
 * Constants. Loading also opens a SpecifyRectWindow owned by this window. The chosen area lives
 * only in the window's own Left, Top, Width and Height.
 */
using System.Windows;
using System.Windows.Input;

namespace PokemonPartyCaptureSv
{
    /// <summary>
    /// キャプチャー範囲を指定する枠。ドラッグで移動、右下のグリップで大きさを変え、
    /// 閉じた後の Left/Top/Width/Height を呼び出し元が読み取る。
    /// </summary>
    public partial class CapturePositionWindow : Window
    {
        public CapturePositionWindow(string title, Rect rect, bool isScreenRect = false)
        {
            InitializeComponent();
            Title = title;
            // The rect's four values go straight into Left, Top, Width and Height, so rect is in
            // the same device-independent units WPF uses for window placement.
            SetRect(rect.Left, rect.Top, rect.Width, rect.Height);
            // Only the true case touches the panel; with false it keeps the visibility the XAML
            // gives it.
            if (isScreenRect)
            {
                PanelScreenRect.Visibility = Visibility.Visible;
            }
        }
        private void SetRect(double x, double y, double width, double height)
        {
            Left = x;
            Top = y;
            Width = width;
            Height = height;
        }
        /// <summary>
        /// SpecifyRectWindow needs a shown owner, so it is opened here. It cancels its own closing
        /// and is closed together with this window, its owner.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var specifyRectWindow = new SpecifyRectWindow();
            specifyRectWindow.Owner = this;
            specifyRectWindow.Show();
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, which holds in this handler; it returns
            // when the button is released.
            DragMove();
        }
        private void ButtonDefault_Click(object sender, RoutedEventArgs e)
        {
            // Both presets set position and size together, so a preset replaces the whole frame,
            // not only its size.
            SetRect(Constants.DefaultWindowSizeRectX, Constants.DefaultWindowSizeRectY,
                Constants.DefaultWindowSizeRectWidth, Constants.DefaultWindowSizeRectHeight);
        }
        private void ButtonRecommended_Click(object sender, RoutedEventArgs e)
        {
            SetRect(Constants.RecommendedWindowSizeRectX, Constants.RecommendedWindowSizeRectY,
                Constants.RecommendedWindowSizeRectWidth, Constants.RecommendedWindowSizeRectHeight);
        }
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
