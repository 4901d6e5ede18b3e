/*
 * Moves and resizes the owner window by a step chosen from a radio-button group. Each button
 * handler reads the step through GetFluctuationCount, then changes Owner's Top, Left, Width or
 * Height. Moves and grows are clamped to the primary screen, with 0 as the top and left limit and
 * the screen width and height as the right and bottom limits. Owner must be set before any button
 * is clicked, since every handler dereferences it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls.Primitives;
using Window = System.Windows.Window;

namespace PokemonPartyCaptureSv
{
    public partial class SpecifyRectWindow : Window
    {
        public SpecifyRectWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns the first checked radio button's content parsed as an integer, or 0 when none is
        /// checked, which makes the handlers no-ops; int.Parse throws if that content is not
        /// numeric.
        /// </summary>
        private int GetFluctuationCount(System.Windows.Controls.StackPanel stackPanel)
        {
            int fluctuation = 0;
            foreach (System.Windows.Controls.RadioButton radioButton in stackPanel.Children.OfType<System.Windows.Controls.RadioButton>())
            {
                if (radioButton.IsChecked == true)
                {
                    fluctuation = int.Parse(radioButton.Content.ToString());
                    break;
                }
            }

            return fluctuation;
        }
        private void ButtonPositionUp_Click(object sender, RoutedEventArgs e)
        {
            var fluctuation = GetFluctuationCount(StackPanelFluctuation);
            
            // With Top 5 and step 10, 5-10 = -5 ≤ 0, so Top snaps to 0 instead of going off
            // screen.
            if ((Owner.Top - fluctuation) <= 0)
            {
                Owner.Top = 0;
            }
            else
            {
                Owner.Top -= fluctuation;
            }
        }
        private void ButtonPositionRight_Click(object sender, RoutedEventArgs e)
        {
            var fluctuation = GetFluctuationCount(StackPanelFluctuation);

            // With screen width 1920, Left 1700, Width 200 and step 50, 1950 ≥ 1920, so Left
            // becomes 1720 and the right edge sits on the screen edge.
            if ((Owner.Left + Owner.Width + fluctuation) >= SystemParameters.PrimaryScreenWidth)
            {
                Owner.Left = SystemParameters.PrimaryScreenWidth - Owner.Width;
            }
            else
            {
                Owner.Left += fluctuation;
            }
        }
        private void ButtonPositionDown_Click(object sender, RoutedEventArgs e)
        {
            var fluctuation = GetFluctuationCount(StackPanelFluctuation);

            if ((Owner.Top + Owner.Height + fluctuation) >= SystemParameters.PrimaryScreenHeight)
            {
                Owner.Top = SystemParameters.PrimaryScreenHeight - Owner.Height;
            }
            else
            {
                Owner.Top += fluctuation;
            }
        }
        private void ButtonPositionLeft_Click(object sender, RoutedEventArgs e)
        {
            var fluctuation = GetFluctuationCount(StackPanelFluctuation);

            if ((Owner.Left - fluctuation) <= 0)
            {
                Owner.Left = 0;
            }
            else
            {
                Owner.Left -= fluctuation;
            }
        }
        private void ButtonSizeUp_Click(object sender, RoutedEventArgs e)
        {
            var fluctuation = GetFluctuationCount(StackPanelFluctuation);

            // "Up" shrinks the height, which raises the bottom edge; a step that would leave zero
            // or negative height is ignored entirely rather than clamped.
            if ((Owner.Height - fluctuation) <= 0)
            {
                return;
            }

            Owner.Height -= fluctuation;
        }
        private void ButtonSizeRight_Click(object sender, RoutedEventArgs e)
        {
            var fluctuation = GetFluctuationCount(StackPanelFluctuation);
            
            if ((Owner.Left + Owner.Width + fluctuation) >= SystemParameters.PrimaryScreenWidth)
            {
                // Growing past the right screen edge clips Width so the right edge lands exactly
                // on it, leaving Left unchanged.
                Owner.Width = SystemParameters.PrimaryScreenWidth - Owner.Left;
            }
            else
            {
                Owner.Width += fluctuation;
            }
        }
        private void ButtonSizeDown_Click(object sender, RoutedEventArgs e)
        {
            var fluctuation = GetFluctuationCount(StackPanelFluctuation);

            if ((Owner.Top + Owner.Height + fluctuation) >= SystemParameters.PrimaryScreenHeight)
            {
                // Same clipping as the width case, but for the bottom edge, using Top and the
                // screen height.
                Owner.Height = SystemParameters.PrimaryScreenHeight - Owner.Top;
            }
            else
            {
                Owner.Height += fluctuation;
            }
        }
        private void ButtonSizeLeft_Click(object sender, RoutedEventArgs e)
        {
            var fluctuation = GetFluctuationCount(StackPanelFluctuation);

            // "Left" narrows the window from the right edge; like the height shrink, it refuses
            // any step that would leave zero or negative width.
            if ((Owner.Width - fluctuation) <= 0)
            {
                return;
            }

            Owner.Width -= fluctuation;
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Every close request, including Close() calls from code, is cancelled here, so this
            // window stays open.
            e.Cancel = true; // 終了処理をキャンセル
        }
    }
}
