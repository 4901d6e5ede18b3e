/*
 * Binds the caller's own list as ItemsSource; a List raises no change events, so later edits are
 * not shown.
 */
using System.Collections.Generic;
using System.Windows;

namespace PokemonPartyCaptureSv
{
    /// <summary>
    /// 文字列を一行ずつ並べて見せるウィンドウ
    /// </summary>
    public partial class ListViewWindow : Window
    {
        public ListViewWindow(List<string> items)
        {
            InitializeComponent();
            ListViewItems.ItemsSource = items;
        }
    }
}
