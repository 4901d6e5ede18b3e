using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Csv;
using OpenCvSharp.Extensions;
using Windows.Globalization;
using Windows.Graphics.Imaging;
using Windows.Media.Ocr;
using Windows.Storage.Streams;
using BitmapDecoder = Windows.Graphics.Imaging.BitmapDecoder;
using BitmapFrame = System.Windows.Media.Imaging.BitmapFrame;
using DrawingColor = System.Drawing.Color;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using OcrLine = Windows.Media.Ocr.OcrLine;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Point = System.Drawing.Point;
using Rect = System.Windows.Rect;
using Size = System.Drawing.Size;

namespace PokemonPartyCaptureSv
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static, so one instance serves every MainWindow; Window_Closing disposes it.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();
        /// <summary>
        /// Own-party window, created once in the constructor; its ppcCanvas receives the own-party
        /// capture and every own-side mark.
        /// </summary>
        private MyPartyWindow _myPartyWindow;
        /// <summary>
        /// Holds the two DataWindows and the log lists; created hidden here and shown by
        /// OpenFullAutoModeWindow once the resources have loaded.
        /// </summary>
        private FullAutoModeWindow _fullAutoModeWindow;
        /// <summary>
        /// Holds the battle counters that BattleEnd increments and SaveBattleResult reads; hidden
        /// until full auto mode starts.
        /// </summary>
        private BattleResultWindow _battleResultWindow;
        /// <summary>
        /// Becomes true after the first capture. The auto-save in the capture tick and in
        /// Window_Closing runs only while it is set, so nothing is saved before any capture exists.
        /// </summary>
        private bool _isSave;
        /// <summary>
        /// Party capture timer. Its Interval also serves as state: CaptureTime milliseconds while
        /// polling, CoolTime seconds after a manual-mode hit. The tick compares the interval
        /// against the CoolTime value to switch back.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _dispatcherTimerCapture = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
        /// <summary>
        /// Message reading timer. The capture tick starts it after a party read succeeds, and its
        /// tick returns at once while the capture timer is enabled.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _dispatcherTimerMessage = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
        /// <summary>
        /// Win/lose detection timer. It starts together with the message timer and is stopped by
        /// its own tick once a result is found.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _dispatcherTimerBattleResult = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
        /// <summary>
        /// Filled from another_name.csv; CutOutPokemonName blanks the tokens that match these
        /// entries before it parses a message.
        /// </summary>
        private readonly List<string> _anotherNamesList = new List<string>();
        /// <summary>
        /// Filled from over_write_abilities.csv. An ability close to one of these lets
        /// DrawPokemonOption replace ability text it has already drawn.
        /// </summary>
        private readonly List<string> _overwriteAbilities = new List<string>();
        /// <summary>
        /// Maps item name to Item, including the image uri, for the language's Item.xml. Used for
        /// item-name matching in the DecisionItem method and as the icon source in
        /// DrawPokemonOption.
        /// </summary>
        private Dictionary<string, Item> _itemList = new Dictionary<string, Item>();
        /// <summary>
        /// Message patterns that the DecisionItem method tries before the general item-name search.
        /// </summary>
        private readonly List<DecisionItem> _decisionItems = new List<DecisionItem>();
        /// <summary>
        /// Cancels the enemy party read. A new source is created for each read, and the field is
        /// set back to null afterwards.
        /// </summary>
        private CancellationTokenSource _tokenSourceEnemyParty;
        /// <summary>
        /// Same role as _tokenSourceEnemyParty, for the own party read.
        /// </summary>
        private CancellationTokenSource _tokenSourceMyParty;
        /// <summary>
        /// Set once LoadResources succeeds. It switches the capture tick from pixel-color checking
        /// to OCR of the waiting text and turns on automatic party reading.
        /// </summary>
        private bool _isFullAuto;
        /// <summary>
        /// Results of the last SetPokemons calls for the enemy and own party (this field and the
        /// next): true when at least one of the six slots matched.
        /// </summary>
        private bool _isReadEnemyParty;
        private bool _isReadMyParty;
        /// <summary>
        /// Result of the previous ReadMessageAsync. AfterAction reads it before the current tick
        /// stores its own result, so a rank change is applied only when the previous tick read
        /// nothing, and applying one sets it to true.
        /// </summary>
        private bool _isReadMessage;
        /// <summary>
        /// Member named by the last handled message, on whichever side; ReadMessageAsync logs its
        /// Nickname.
        /// </summary>
        private Pokemon _activePokemon;
        /// <summary>
        /// Last active member per side (this field and the next), set by
        /// SetActivePokemonAndDrawOption. ItemGetAndLost and IsPositionChange items act on these
        /// instead of on the parsed name.
        /// </summary>
        private Pokemon _enemyActivePokemon;
        private Pokemon _myActivePokemon;
        /// <summary>
        /// Delegate and hook (next field) for the color-position pick; both exist only between a
        /// menu click and the next left click or Escape.
        /// </summary>
        private MouseHookedEventHandler _mouseHookedEventHandler;
        private MouseHook _mouseHook;
        /// <summary>
        /// Send-out counters per side. They start at -1 and are incremented before use, so the
        /// first member sent out gets Order 0, which AddBattleResult prints as 選出順1. GetHp returns
        /// -1 while a side's counter is still -1.
        /// </summary>
        private int _enemyOrder = -1;
        private int _myOrder = -1;
        /// <summary>
        /// Trainer name taken from the first くりだした message of a battle. It is empty until then, and
        /// while it is empty every comparison against it gives 1000 and fails.
        /// </summary>
        private string _enemyName = "";
        private List<string> _canNotReadList = new List<string>(3000);
        /// <summary>
        /// Lines collected by AddBattleResult, which SaveBattleResult writes under the summary
        /// line.
        /// </summary>
        private List<string> _battleResults = new List<string>();
        /// <summary>
        /// Reference rectangles in 1920×1080 screen coordinates. Each use builds ScreenRectX + Left
        /// × ratio and ScreenRectY + Top × ratio and scales Width and Height by ratio; with ratio 1
        /// and the screen at (100, 50), this rectangle becomes (1436, 546, 400, 46). Ability rects
        /// 1 and 2 are the two text rows of the same panel.
        /// </summary>
        private readonly Rect _defaultHalfEnemyAbilityRect1 = new Rect(1336, 496, 400, 46);
        private readonly Rect _defaultHalfEnemyAbilityRect2 = new Rect(1336, 542, 400, 46);
        private readonly Rect _defaultHalfMyAbilityRect1 = new Rect(210, 496, 400, 46);
        private readonly Rect _defaultHalfMyAbilityRect2 = new Rect(210, 542, 400, 46);
        /// <summary>
        /// Party panels captured when IsPartyPositionAuto is on. GetMatchingPokemonSv also compares
        /// the captured image height against this height.
        /// </summary>
        private readonly Rect _defaultEnemyPartyRect = new Rect(1234, 232, 412, 602);
        private readonly Rect _defaultMyPartyRect = new Rect(274, 232, 412, 602);
        /// <summary>
        /// Upper and lower halves of the message box, OCR'd separately and joined line by line.
        /// </summary>
        private readonly Rect _defaultHalfMessageRect1 = new Rect(280, 788, 1360, 66);
        private readonly Rect _defaultHalfMessageRect2 = new Rect(280, 852, 1360, 66);
        /// <summary>
        /// Result areas on the left and right of the screen, each searched for both the win and the
        /// lose template.
        /// </summary>
        private readonly Rect _defaultWinOrLoseLeftRect = new Rect(350, 900, 500, 180);
        private readonly Rect _defaultWinOrLoseRightRect = new Rect(1080, 900, 500, 180);
        /// <summary>
        /// The HP gauges are rows one pixel high; GetHp measures the filled run along them.
        /// </summary>
        private readonly Rect _defaultEnemyHpGaugeRect = new Rect(1541, 158, 278, 1);
        private readonly Rect _defaultMyHpGaugeRect = new Rect(101, 948, 278, 1);
        /// <summary>
        /// Area whose OCR text must resemble ポケモン before the enemy name and HP are read.
        /// </summary>
        private readonly Rect _defaultFightRect = new Rect(1560, 870, 180, 80);
        private readonly Rect _defaultEnemyPokemonNameRect = new Rect(1540, 100, 280, 42);
        /// <summary>
        /// Label that DrawCanvasBattleResult draws for each result; filled in the constructor.
        /// </summary>
        private readonly Dictionary<BattleEndTypeEnum, string> _battleEndTypeEnumDictionary = new Dictionary<BattleEndTypeEnum, string>();
        /// <summary>
        /// Chooses which color position the next hooked click records: true for the enemy side,
        /// false for the own side.
        /// </summary>
        private bool _isRgbClickEnemy = true;

        [DllImport("user32.dll")]
        private static extern short GetKeyState(int nVirtkey);

        /// <summary>
        /// Frees the GDI bitmap handle that GetHbitmap creates in CopyFromScreen.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// Order matters here. Settings are upgraded and validated and the resource culture is set
        /// before InitializeComponent builds the UI, and _myPartyWindow must exist before
        /// LoadAllRectSettings positions it.
        /// </summary>
        public MainWindow()
        {
            // Makes the legacy code pages available to Encoding.GetEncoding, which
            // MenuUpdateCheck_Click calls with a code page number.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // Upgrade runs only while IsUpgrated is false; setting the flag makes it a one-time
            // step for the stored settings.
            if (!Properties.Settings.Default.IsUpgrated)
            {
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.IsUpgrated = true;
            }
            // A CaptureTime outside [CaptureTimeMinimum, CaptureTimeMaximum] is replaced by the
            // default declared on the settings property, read as a string and parsed as an int.
            // All three timers use this value as milliseconds.
            if (Properties.Settings.Default.CaptureTime < Constants.CaptureTimeMinimum || Properties.Settings.Default.CaptureTime > Constants.CaptureTimeMaximum)
            {
                Properties.Settings.Default.CaptureTime = int.Parse(Properties.Settings.Default.Properties["CaptureTime"].DefaultValue.ToString());
            }
            // An empty Language gives the invariant culture, so the neutral resources are used.
            Properties.Resources.Culture = CultureInfo.GetCultureInfo(Properties.Settings.Default.Language);
            if (Properties.Settings.Default.Language == "")
            {
                Properties.Settings.Default.LanguageNum = 0;
            }
            else
            {
                Properties.Settings.Default.LanguageNum = 7;
            }
            // ppcCanvas and the other XAML elements exist only after this call.
            InitializeComponent();
            Visibility = Visibility.Visible;
            _myPartyWindow = new MyPartyWindow();
            // Closing the own-party window clears IsMyPartyWindowOpen. That stops send-out lookups
            // on the own side and moves the result label to this window's canvas.
            _myPartyWindow.Closing += delegate (object obj, System.ComponentModel.CancelEventArgs args)
            {
                Properties.Settings.Default.IsMyPartyWindowOpen = false;
            };
            // The capture and save buttons of each canvas are wired to handlers for that canvas's
            // side.
            ppcCanvas.buttonCapture.Click += Button_Capture1_Click;
            _myPartyWindow.ppcCanvas.buttonCapture.Click += Button_Capture2_Click;
            ppcCanvas.buttonSaveImage.Click += Button_SaveImage1_Click;
            _myPartyWindow.ppcCanvas.buttonSaveImage.Click += Button_SaveImage2_Click;
            _fullAutoModeWindow = new FullAutoModeWindow();
            _fullAutoModeWindow.Visibility = Visibility.Hidden;
            // Each list gets a header row as its first entry before it is bound.
            _fullAutoModeWindow.ReadPokemonNames.Add("ポケモン名");
            _fullAutoModeWindow.ListBoxPokemonName.ItemsSource = _fullAutoModeWindow.ReadPokemonNames;
            _fullAutoModeWindow.Messages.Add("メッセージ");
            _fullAutoModeWindow.ListBoxMessage.ItemsSource = _fullAutoModeWindow.Messages;
            _fullAutoModeWindow.ButtonReset.Click += ButtonReset_Click;
            // Restores the window and capture rectangles from settings. It also moves
            // _myPartyWindow, so it must run after that window is created.
            LoadAllRectSettings();
            hiddenMenuGrid.Visibility = Visibility.Hidden;
            _battleResultWindow = new BattleResultWindow();
            _battleResultWindow.Visibility = Visibility.Hidden;
            _battleResultWindow.DataContext = Properties.Settings.Default.BattleResultWindowRectX;
            if (Properties.Settings.Default.Language == "")
            {
                ComboBoxLanguage.SelectedIndex = 0;
            }
            else
            {
                ComboBoxLanguage.SelectedValue = Properties.Settings.Default.Language;
            }
            // Two-way bindings keep each canvas's mode combo and its setting in step;
            // DrawPokemonOption reads the combo's SelectedValue as a PokeModeEnum.
            var enemyPartyModeBinding = new Binding("EnemyPartyMode") { Source = Properties.Settings.Default, Mode = BindingMode.TwoWay };
            ppcCanvas.comboBoxMode.SetBinding(Selector.SelectedIndexProperty, enemyPartyModeBinding);
            var myPartyModeBinding = new Binding("MyPartyMode") { Source = Properties.Settings.Default, Mode = BindingMode.TwoWay };
            _myPartyWindow.ppcCanvas.comboBoxMode.SetBinding(Selector.SelectedIndexProperty, myPartyModeBinding);
            // Rebuilt on every start and after a reset, under the Personal folder, so the stored
            // value is replaced each time.
            Properties.Settings.Default.SaveFolderName = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + "PokemonPartyCaptureSv";
            // Canvas heights come from the window heights that LoadAllRectSettings has just set.
            ppcCanvas.CanvasHeight = Height;
            ppcCanvas.WindowTitle = Properties.Resources.StringEnemyParty;
            _myPartyWindow.ppcCanvas.CanvasHeight = _myPartyWindow.Height;
            _myPartyWindow.ppcCanvas.WindowTitle = Properties.Resources.StringMyParty;
            ppcCanvas.FileName = Properties.Settings.Default.FileNameBackImageEnemyParty;
            _myPartyWindow.ppcCanvas.FileName = Properties.Settings.Default.FileNameBackImageMyParty;
            ppcCanvas.ChangeBackImage();
            _myPartyWindow.ppcCanvas.ChangeBackImage();
            // Selects Item.xml for the neutral language or, for example, Item.en.xml when Language
            // is "en".
            var languageName = Properties.Settings.Default.Language == "" ? "" : ("." + Properties.Settings.Default.Language);
            try
            {
                var uri = new Uri($"pack://application:,,,/Resources/Item{languageName}.xml", UriKind.Absolute);
                var source = new System.Windows.Data.XmlDataProvider
                {
                    Source = uri
                };
                var bindPocket = new System.Windows.Data.Binding()
                {
                    Source = source,
                    XPath = "menus/menu"
                };

                // The same XmlDataProvider binding feeds the item menus of both canvases.
                ppcCanvas.menuPokeItem.SetBinding(ItemsControl.ItemsSourceProperty, bindPocket);
                _myPartyWindow.ppcCanvas.menuPokeItem.SetBinding(ItemsControl.ItemsSourceProperty, bindPocket);
                // Only menu elements with a uri attribute become items, and those whose uri
                // contains Zクリスタル are left out. A duplicate name makes Dictionary.Add throw; the
                // empty catch then ends loading with the items added so far.
                foreach (var menu in XElement.Load(Application.GetResourceStream(uri).Stream).Descendants("menu").ToList())
                {
                    if (menu.Attribute("uri") != null && menu.Attribute("uri").Value.IndexOf("Zクリスタル") < 0)
                    {
                        _itemList.Add(menu.Attribute("name").Value, new Item(new System.Windows.Point(0, 0), menu.Attribute("name").Value, menu.Attribute("uri").Value));
                    }
                }
            }
            catch { }
            // Matched by the DecisionItem method: a token close to SearchText1 plus a last token
            // close to SearchText2 (or any last token when SearchText2 is empty) sets action Item
            // and sets option to the entry's Item. The kana and kanji spellings of one message are
            // separate entries.
            _decisionItems.Add(new DecisionItem("ふうせん", "ふうせん", "浮いている", false, ActionEnum.Item));
            _decisionItems.Add(new DecisionItem("ふうせん", "ふうせん", "ういている", false, ActionEnum.Item));
            _decisionItems.Add(new DecisionItem("ふうせん", "ふうせん", "割れた", false, ActionEnum.ItemLost));
            _decisionItems.Add(new DecisionItem("ふうせん", "ふうせん", "われた", false, ActionEnum.ItemLost));
            _decisionItems.Add(new DecisionItem("いのちのたま", "命が", "少し削られた", false, ActionEnum.Item));
            _decisionItems.Add(new DecisionItem("いのちのたま", "いのちが", "すこしけずられた", false, ActionEnum.Item));
            _decisionItems.Add(new DecisionItem("ゴツゴツメット", "ゴツゴツメットで", "", false, ActionEnum.Item));
            // Every value that reaches DrawCanvasBattleResult needs a key here, or the dictionary
            // lookup throws.
            _battleEndTypeEnumDictionary.Add(BattleEndTypeEnum.None, "");
            _battleEndTypeEnumDictionary.Add(BattleEndTypeEnum.Win, "WIN");
            _battleEndTypeEnumDictionary.Add(BattleEndTypeEnum.Lose, "LOSE");
            _battleEndTypeEnumDictionary.Add(BattleEndTypeEnum.Draw, "DRAW");
            _battleEndTypeEnumDictionary.Add(BattleEndTypeEnum.Disconnect, "Disconnect");
            // The folders are created before any capture or result can be saved.
            FileOperation.CreateFolders();
            // All three timers tick every CaptureTime milliseconds. Only the capture timer starts
            // here, and only when IsAutoCapture is set.
            _dispatcherTimerCapture.Interval = new TimeSpan(0, 0, 0, 0, Properties.Settings.Default.CaptureTime);
            _dispatcherTimerCapture.Tick += DispatcherTimerCapture_Tick;
            if (Properties.Settings.Default.IsAutoCapture)
            {
                _dispatcherTimerCapture.Start();
            }
            _dispatcherTimerMessage.Interval = new TimeSpan(0, 0, 0, 0, Properties.Settings.Default.CaptureTime);
            _dispatcherTimerMessage.Tick += DispatcherTimerMessage_Tick;
            _dispatcherTimerBattleResult.Interval = new TimeSpan(0, 0, 0, 0, Properties.Settings.Default.CaptureTime);
            _dispatcherTimerBattleResult.Tick += DispatcherTimerBattleResult_Tick;
        }
        /// <summary>
        /// Loads the CSV resources on a thread-pool thread, then switches to full auto mode. Once
        /// _isFullAuto is true, later calls return true without reloading; a failed load leaves it
        /// false.
        /// </summary>
        private async Task<bool> OpenFullAutoModeWindow()
        {
            if (!_isFullAuto)
            {
                if (await Task.Run(() => LoadResources()))
                {
                    _isFullAuto = true;
                    // Restarting with CaptureTime drops any CoolTime interval left over from
                    // manual mode.
                    _dispatcherTimerCapture.Stop();
                    _dispatcherTimerCapture.Interval = new TimeSpan(0, 0, 0, 0, Properties.Settings.Default.CaptureTime);
                    _dispatcherTimerCapture.Start();
                    _fullAutoModeWindow.AddMessage("キャプチャー開始");
                    _fullAutoModeWindow.Visibility = Visibility.Visible;
                    _battleResultWindow.Visibility = Visibility.Visible;
                }
            }
            return _isFullAuto;
        }
        /// <summary>
        /// Loads the four CSV resources in order; the name and hash loaders write into entries of
        /// FullAutoModeWindow.PokemonDictionary. Any exception shows a message and returns false,
        /// and whatever loaded before the failure stays loaded.
        /// </summary>
        private bool LoadResources()
        {
            try
            {
                LoadPokemonNameCsv();
                LoadAnotherNameCsv();
                LoadOverwriteAbilitiesCsv();
                LoadPokemonHash();
            }
            catch
            {
                MessageBox.Show("問題が発生しました");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Each name list holds the id followed by seven language columns. That is why name
        /// comparisons start at Names[1] and AddBattleResult prints Names[1]. Rows whose id is not
        /// in PokemonDictionary are ignored.
        /// </summary>
        private void LoadPokemonNameCsv()
        {
            foreach (var line in CsvReader.ReadFromStream(Application.GetResourceStream(new Uri("pack://application:,,,/Resources/pokemon_name.csv", UriKind.Absolute)).Stream))
            {
                var names = new List<string>();
                names.Add(line["id"]);
                names.Add(line["japanese"]);
                names.Add(line["english"]);
                names.Add(line["german"]);
                names.Add(line["french"]);
                names.Add(line["korean"]);
                names.Add(line["simplified"]);
                names.Add(line["traditional"]);
                if (FullAutoModeWindow.PokemonDictionary.ContainsKey(line["id"]))
                {
                    FullAutoModeWindow.PokemonDictionary[line["id"]].Names = names;
                }
            }
        }
        private void LoadAnotherNameCsv()
        {
            foreach (var line in CsvReader.ReadFromStream(Application.GetResourceStream(new Uri("pack://application:,,,/Resources/another_name.csv", UriKind.Absolute)).Stream))
            {
                _anotherNamesList.Add(line["japanese"]);
            }
        }
        private void LoadOverwriteAbilitiesCsv()
        {
            foreach (var line in CsvReader.ReadFromStream(Application.GetResourceStream(new Uri("pack://application:,,,/Resources/over_write_abilities.csv", UriKind.Absolute)).Stream))
            {
                _overwriteAbilities.Add(line["name"]);
            }
        }
        /// <summary>
        /// Stores each entry's image hash string, which GetMatchingPokemonSv compares through
        /// CalcHammingDistance. Entries left without a hash get a distance of 1000000000 and rank
        /// after any entry that has one.
        /// </summary>
        private void LoadPokemonHash()
        {
            foreach (var line in CsvReader.ReadFromStream(Application.GetResourceStream(new Uri("pack://application:,,,/Resources/pokemon_image_hash.csv", UriKind.Absolute)).Stream))
            {
                if (FullAutoModeWindow.PokemonDictionary.ContainsKey(line["id"]))
                {
                    FullAutoModeWindow.PokemonDictionary[line["id"]].Hash = line["hash"];
                }
            }
        }
        /// <summary>
        /// Runs the in-battle reading: ability panels, the enemy HP gauge and the message box, each
        /// only when its setting is on. It returns at once while the capture timer is enabled, so
        /// it does nothing between BattleEnd and the next successful party read.
        /// </summary>
        private async void DispatcherTimerMessage_Tick(object sender, EventArgs e)
        {
            if (_dispatcherTimerCapture.IsEnabled)
            {
                return;
            }
            if (!Properties.Settings.Default.IsReadMessage)
            {
                return;
            }
            // ratio converts the 1920-wide reference rectangles to the configured screen width.
            var ratio = Properties.Settings.Default.ScreenRectWidth / 1920;
            var halfEnemyAbilityRect1 = new Rect(Properties.Settings.Default.ScreenRectX + _defaultHalfEnemyAbilityRect1.Left * ratio, Properties.Settings.Default.ScreenRectY + _defaultHalfEnemyAbilityRect1.Top * ratio, _defaultHalfEnemyAbilityRect1.Width * ratio, _defaultHalfEnemyAbilityRect1.Height * ratio);
            var halfEnemyAbilityRect2 = new Rect(Properties.Settings.Default.ScreenRectX + _defaultHalfEnemyAbilityRect2.Left * ratio, Properties.Settings.Default.ScreenRectY + _defaultHalfEnemyAbilityRect2.Top * ratio, _defaultHalfEnemyAbilityRect2.Width * ratio, _defaultHalfEnemyAbilityRect2.Height * ratio);
            var halfMyAbilityRect1 = new Rect(Properties.Settings.Default.ScreenRectX + _defaultHalfMyAbilityRect1.Left * ratio, Properties.Settings.Default.ScreenRectY + _defaultHalfMyAbilityRect1.Top * ratio, _defaultHalfMyAbilityRect1.Width * ratio, _defaultHalfMyAbilityRect1.Height * ratio);
            var halfMyAbilityRect2 = new Rect(Properties.Settings.Default.ScreenRectX + _defaultHalfMyAbilityRect2.Left * ratio, Properties.Settings.Default.ScreenRectY + _defaultHalfMyAbilityRect2.Top * ratio, _defaultHalfMyAbilityRect2.Width * ratio, _defaultHalfMyAbilityRect2.Height * ratio);
            if (Properties.Settings.Default.IsReadAbility)
            {
                var enemyPokemons = _fullAutoModeWindow.EnemyDataWindow.Pokemons;
                var enemyNameAndAbility = await ReadAbilityAsync(halfEnemyAbilityRect1, halfEnemyAbilityRect2, enemyPokemons);
                // Null means the OCR failed or fewer than two lines were read; both the name and
                // the ability must also be non-empty.
                if (enemyNameAndAbility != null && enemyNameAndAbility[0] != "" && enemyNameAndAbility[1] != "")
                {
                    // The true flag limits the search to members that already have a nickname or a
                    // send-out order, so a member not yet seen in this battle cannot receive the
                    // ability.
                    var index = GetPokemonFromComparedPokemonNameIndex(enemyNameAndAbility[0], enemyPokemons, true);
                    if (index >= 0)
                    {
                        DrawAbilityText(true, enemyPokemons[index], enemyNameAndAbility[1]);
                    }
                }
                var myPokemons = _fullAutoModeWindow.MyDataWindow.Pokemons;
                var myNameAndAbility = await ReadAbilityAsync(halfMyAbilityRect1, halfMyAbilityRect2, myPokemons);
                if (myNameAndAbility != null && myNameAndAbility[0] != "" && myNameAndAbility[1] != "")
                {
                    var index = GetPokemonFromComparedPokemonNameIndex(myNameAndAbility[0], myPokemons, true);
                    if (index >= 0)
                    {
                        DrawAbilityText(false, myPokemons[index], myNameAndAbility[1]);
                    }
                }
            }
            if (Properties.Settings.Default.IsReadEnemyHpGauge)
            {
                // The fight area is read first; the enemy name and HP are read only when it looks
                // like ポケモン.
                var fightRect = new Rect(Properties.Settings.Default.ScreenRectX + _defaultFightRect.Left * ratio, Properties.Settings.Default.ScreenRectY + _defaultFightRect.Top * ratio, _defaultFightRect.Width * ratio, _defaultFightRect.Height * ratio);
                var ocrResult = await RectToTextAsync(fightRect);
                if (ocrResult != null && ocrResult.Text != "")
                {
                    var compareString = ocrResult.Text.Replace(" ", "");
                    // The limit is half the OCR text's length, not the target's: for the
                    // four-character text ポケモン the distance must be below 2.
                    if (CompareString(compareString, "ポケモン") < compareString.Length / 2)
                    {
                        var pokemonNameRect = new Rect(Properties.Settings.Default.ScreenRectX + _defaultEnemyPokemonNameRect.Left * ratio, Properties.Settings.Default.ScreenRectY + _defaultEnemyPokemonNameRect.Top * ratio, _defaultEnemyPokemonNameRect.Width * ratio, _defaultEnemyPokemonNameRect.Height * ratio);
                        ocrResult = await RectToTextAsync(pokemonNameRect);
                        if (ocrResult != null && ocrResult.Text != "")
                        {
                            // Spaces are removed first, as for every other OCR text compared here.
                            var pokemon = GetPokemonFromComparedNickName(ocrResult.Text.Replace(" ", ""), _fullAutoModeWindow.EnemyDataWindow.Pokemons);
                            if (pokemon != null)
                            {
                                // GetHp returns -1 before the enemy has sent anything out, or when
                                // too few gauge pixels were found; only positive values are drawn.
                                var hp = GetHp(true);
                                if (hp > 0)
                                {
                                    // Rounds up to two decimals, then to one: 33.3333 becomes
                                    // 33.34, then 33.3.
                                    hp = Math.Ceiling(hp * 100) / 100;
                                    hp = Math.Round(hp * 10) / 10;
                                    pokemon.Condition.Hp = hp;
                                    DrawHpText(true, pokemon);
                                }
                            }
                        }
                    }
                }
            }
            // Stored after the message has been handled, so AfterAction, running inside
            // ReadMessageAsync, sees the previous tick's value.
            _isReadMessage = await ReadMessageAsync();

        }
        /// <summary>
        /// Picks the ability in the side's DataWindow combo list that is closest to the OCR text,
        /// and accepts it only below a distance of 3. The list comes from
        /// ComboBoxAbilities.ItemsSource, so it reflects whatever member that window shows. Only
        /// when DrawPokemonOption actually draws is the ability stored on the pokemon and selected
        /// in the DataWindow.
        /// </summary>
        private PokemonOptionDrawEnum DrawAbilityText(bool isEnemy, Pokemon pokemon, string stringAbility)
        {
            List<Ability> abilities;
            PPCCanvas ppcCanvas;
            DataWindow dataWindow;
            if (isEnemy)
            {
                abilities = (List<Ability>)_fullAutoModeWindow.EnemyDataWindow.ComboBoxAbilities.ItemsSource;
                ppcCanvas = this.ppcCanvas;
                dataWindow = _fullAutoModeWindow.EnemyDataWindow;
            }

            else
            {
                abilities = (List<Ability>)_fullAutoModeWindow.MyDataWindow.ComboBoxAbilities.ItemsSource;
                ppcCanvas = _myPartyWindow.ppcCanvas;
                dataWindow = _fullAutoModeWindow.MyDataWindow;
            }
            if (abilities == null)
            {
                return PokemonOptionDrawEnum.CanNotDraw;
            }
            // 1000 matches CompareString's empty-string result, so an ability with an empty name
            // never becomes the minimum.
            var minCompareValue = 1000;
            var minCompareIndex = -1;
            for (var k = 0; k < abilities.Count(); k++)
            {
                var compareValue = CompareString(abilities[k].Name, stringAbility);
                if (compareValue < minCompareValue)
                {
                    minCompareValue = compareValue;
                    minCompareIndex = k;
                }
            }
            if (minCompareIndex >= 0)
            {
                // Below 3 allows up to two edits, whatever the ability's length.
                if (minCompareValue < 3)
                {
                    var pokemonOptionDrawEnum = DrawPokemonOption(pokemon, ppcCanvas, ActionEnum.Ability, abilities[minCompareIndex].Name);
                    if (pokemonOptionDrawEnum != PokemonOptionDrawEnum.CanNotDraw)
                    {
                        pokemon.Ability = abilities[minCompareIndex];
                        dataWindow.SetAbility(minCompareIndex);
                        return pokemonOptionDrawEnum;
                    }
                }
            }
            return PokemonOptionDrawEnum.CanNotDraw;
        }
        /// <summary>
        /// The drawn text reads like "HP 33.3%"; DrawPokemonOption replaces any earlier HP text of
        /// the same pokemon.
        /// </summary>
        private PokemonOptionDrawEnum DrawHpText(bool isEnemy, Pokemon pokemon)
        {
            PPCCanvas ppcCanvas;
            if (isEnemy)
            {
                ppcCanvas = this.ppcCanvas;
            }
            else
            {
                ppcCanvas = _myPartyWindow.ppcCanvas;
            }
            return DrawPokemonOption(pokemon, ppcCanvas, ActionEnum.Hp, $"HP {pokemon.Condition.Hp}%");
        }
        /// <summary>
        /// Reads one message. It OCRs both halves, parses the side, action, name and option with
        /// CutOutPokemonName, resolves the member with GetPokemonFromTestPokemonName, then runs
        /// SetPokemon and AfterAction. Returns true only when a member was resolved and SetPokemon
        /// succeeded; on a lookup failure the raw name is logged.
        /// </summary>
        private async Task<bool> ReadMessageAsync()
        {
            var ratio = Properties.Settings.Default.ScreenRectWidth / 1920;
            var halfMessageRect1 = new Rect(Properties.Settings.Default.ScreenRectX + _defaultHalfMessageRect1.Left * ratio, Properties.Settings.Default.ScreenRectY + _defaultHalfMessageRect1.Top * ratio, _defaultHalfMessageRect1.Width * ratio, _defaultHalfMessageRect1.Height * ratio);
            var halfMessageRect2 = new Rect(Properties.Settings.Default.ScreenRectX + _defaultHalfMessageRect2.Left * ratio, Properties.Settings.Default.ScreenRectY + _defaultHalfMessageRect2.Top * ratio, _defaultHalfMessageRect2.Width * ratio, _defaultHalfMessageRect2.Height * ratio);
            var ocrResult1 = await RectToTextAsync(halfMessageRect1);
            var ocrResult2 = await RectToTextAsync(halfMessageRect2);
            // If either half fails to OCR, the whole message is dropped.
            if (ocrResult1 == null || ocrResult2 == null)
            {
                return false;
            }
            if (ocrResult1.Text == "" && ocrResult2.Text == "")
            {
                return false;
            }
            var ocrLines = new List<OcrLine>();
            foreach (OcrLine ocrLine in ocrResult1.Lines)
            {
                ocrLines.Add(ocrLine);
            }
            foreach (OcrLine ocrLine in ocrResult2.Lines)
            {
                ocrLines.Add(ocrLine);
            }
            if (ocrLines.Count <= 0)
            {
                return false;
            }
            // An empty first line is reported as a capture-setting problem and is not parsed.
            if (ocrLines[0].Text == "")
            {
                _fullAutoModeWindow.AddMessage("1行目が読み取れませんでした｡\n縮小率や余白を調整してください｡");
                return false;
            }
            // CutOutPokemonName also fills _enemyName on the first send-out message of a battle.
            var testPokemonName = CutOutPokemonName(ocrLines, out var isEnemy, out var action, out var option);
            if (testPokemonName == null || testPokemonName == "")
            {
                return false;
            }
            // isEnemy may be flipped here when the name is found only on the other side.
            var pokemon = GetPokemonFromTestPokemonName(testPokemonName, ref isEnemy, action);
            // Resolved before SetPokemon so that AfterAction can record the move for attack lines;
            // null when option matches no move.
            var move = DecisionMove(option);
            if (SetPokemon(pokemon, isEnemy, action, option))
            {
                AfterAction(pokemon, move, isEnemy, action, option);
                // _activePokemon was just set by SetActivePokemonAndDrawOption inside SetPokemon.
                _fullAutoModeWindow.AddReadMessage(isEnemy, action, _activePokemon.Nickname, option);
                return true;
            }
            else
            {
                _fullAutoModeWindow.AddReadPokemonName(testPokemonName);
            }
            return false;
        }
        /// <summary>
        /// Always draws through SetActivePokemonAndDrawOption first. Change, RankChange, Item and
        /// ItemLost then count as handled whatever was drawn, and Down counts only when something
        /// was drawn. Every other case updates the DataWindow: None registers the member in its
        /// combo list and the rest select it. A null pokemon returns false with no side effects.
        /// </summary>
        private bool SetPokemon(Pokemon pokemon, bool isEnemy, ActionEnum action, string option = "")
        {
            if (pokemon == null)
            {
                return false;
            }
            DataWindow dataWindow;
            if (isEnemy)
            {
                dataWindow = _fullAutoModeWindow.EnemyDataWindow;
            }
            else
            {
                dataWindow = _fullAutoModeWindow.MyDataWindow;
            }
            var pokemonOptionDrawEnum = SetActivePokemonAndDrawOption(isEnemy, pokemon, action, option);
            if (action == ActionEnum.Change)
            {
                return true;
            }
            else if (action == ActionEnum.RankChange)
            {
                return true;
            }
            else if (action == ActionEnum.Item)
            {
                return true;
            }
            else if (action == ActionEnum.ItemLost)
            {
                // アイテムなし is also the value DrawPokemonOption checks before adding an item icon, so
                // a later item message can draw one again.
                pokemon.Item = "アイテムなし";
                dataWindow.ComboBoxItem.SelectedValue = pokemon.Item;
                return true;
            }
            else if (pokemonOptionDrawEnum != PokemonOptionDrawEnum.CanNotDraw && action == ActionEnum.Down)
            {
                return true;
            }
            // Reached by every other action, including ItemGetAndLost and a Down that drew
            // nothing.
            bool result;
            if (action == ActionEnum.None)
            {
                result = dataWindow.AddComboBoxPokemons(pokemon.Id);
            }
            else
            {
                result = dataWindow.SetDataWindow(pokemon.Id);
            }
            return result;
        }

        /// <summary>
        /// Resolves the parsed name to a member object. Send-out lines compare against each
        /// member's localized names, which also sets its nickname, and the own side is searched
        /// only while IsMyPartyWindowOpen is set. Every other action compares against nicknames,
        /// first on the side the message suggests and then on the other; isEnemy ends on the side
        /// that matched, or unchanged when neither did. Returns null when nothing matches.
        /// </summary>
        private Pokemon GetPokemonFromTestPokemonName(string testPokemonName, ref bool isEnemy, ActionEnum action)
        {
            Pokemon pokemon = null;
            Pokemon enemyPokemon = null;
            Pokemon myPokemon = null;
            var enemyPokemons = _fullAutoModeWindow.EnemyDataWindow.Pokemons;
            var myPokemons = _fullAutoModeWindow.MyDataWindow.Pokemons;
            if (action == ActionEnum.SentOut)
            {
                if (isEnemy)
                {
                    var index = GetPokemonFromComparedPokemonNameIndex(testPokemonName, enemyPokemons);
                    if (index >= 0)
                    {
                        pokemon = enemyPokemons[index];
                    }
                }
                else if (Properties.Settings.Default.IsMyPartyWindowOpen)
                {
                    var index = GetPokemonFromComparedPokemonNameIndex(testPokemonName, myPokemons);
                    if (index >= 0)
                    {
                        pokemon = myPokemons[index];
                    }
                }
            }
            else
            {
                if (isEnemy)
                {
                    enemyPokemon = GetPokemonFromComparedNickName(testPokemonName, enemyPokemons);
                    if (enemyPokemon == null)
                    {
                        // Flipped to the side now being tried; flipped back below when that side
                        // has no match either.
                        isEnemy = !isEnemy;
                        myPokemon = GetPokemonFromComparedNickName(testPokemonName, myPokemons);
                        if (myPokemon == null)
                        {
                            isEnemy = !isEnemy;
                        }
                    }
                }
                else
                {
                    myPokemon = GetPokemonFromComparedNickName(testPokemonName, myPokemons);
                    if (myPokemon == null)
                    {
                        isEnemy = !isEnemy;
                        enemyPokemon = GetPokemonFromComparedNickName(testPokemonName, enemyPokemons);
                        if (enemyPokemon == null)
                        {
                            isEnemy = !isEnemy;
                        }
                    }
                }
                if (enemyPokemon != null && myPokemon == null)
                {
                    pokemon = enemyPokemon;
                }
                else if (enemyPokemon == null && myPokemon != null)
                {
                    pokemon = myPokemon;
                }
                else if (enemyPokemon != null && myPokemon != null)
                {
                    _fullAutoModeWindow.AddMessage("敵味方の区別がつきません!");
                    pokemon = null;
                }
            }
            return pokemon;
        }
        /// <summary>
        /// Captures both result areas, encodes them as PNG in memory and template-matches the win
        /// and lose images against each. A win image on the left or a lose image on the right
        /// counts as Win; otherwise a lose image on the left or a win image on the right counts as
        /// Lose. When either is found, BattleEnd runs and this timer stops; otherwise the next tick
        /// tries again.
        /// </summary>
        private void DispatcherTimerBattleResult_Tick(object sender, EventArgs e)
        {
            var ratio = Properties.Settings.Default.ScreenRectWidth / 1920;
            var battleEndTypeEnum = BattleEndTypeEnum.None;
            var winOrLoseLeftRect = new Rect(Properties.Settings.Default.ScreenRectX + _defaultWinOrLoseLeftRect.Left * ratio, Properties.Settings.Default.ScreenRectY + _defaultWinOrLoseLeftRect.Top * ratio, _defaultWinOrLoseLeftRect.Width * ratio, _defaultWinOrLoseLeftRect.Height * ratio);
            var winOrLoseRightRect = new Rect(Properties.Settings.Default.ScreenRectX + _defaultWinOrLoseRightRect.Left * ratio, Properties.Settings.Default.ScreenRectY + _defaultWinOrLoseRightRect.Top * ratio, _defaultWinOrLoseRightRect.Width * ratio, _defaultWinOrLoseRightRect.Height * ratio);
            var winImageUri = new Uri("pack://application:,,,/Resources/WINSV.png", UriKind.Absolute);
            var loseImageUri = new Uri("pack://application:,,,/Resources/LOSESV.png", UriKind.Absolute);
            // The bitmaps are sized to the scaled rectangles because CopyFromScreen copies exactly
            // the bitmap's size.
            using (var leftBitmap = new System.Drawing.Bitmap((int)winOrLoseLeftRect.Width, (int)winOrLoseLeftRect.Height, PixelFormat.Format32bppArgb))
            using (var rightBitmap = new System.Drawing.Bitmap((int)winOrLoseRightRect.Width, (int)winOrLoseRightRect.Height, PixelFormat.Format32bppArgb))
            using (var leftMemoryStream = new MemoryStream())
            using (var rightMemoryStream = new MemoryStream())
            {
                CopyFromScreen(leftBitmap, winOrLoseLeftRect);
                CopyFromScreen(rightBitmap, winOrLoseRightRect);
                var winStreamResourceInfo = Application.GetResourceStream(winImageUri);
                var loseStreamResourceInfo = Application.GetResourceStream(loseImageUri);
                leftBitmap.Save(leftMemoryStream, ImageFormat.Png);
                rightBitmap.Save(rightMemoryStream, ImageFormat.Png);
                // PokemonPictureThreshold is compared with the peak CCoeffNormed score, which lies
                // between -1 and 1.
                var winLeftRect = TemplateMatchingToRect(winStreamResourceInfo.Stream, leftMemoryStream, Properties.Settings.Default.PokemonPictureThreshold);
                var loseLeftRect = TemplateMatchingToRect(loseStreamResourceInfo.Stream, leftMemoryStream, Properties.Settings.Default.PokemonPictureThreshold);
                var winRightRect = TemplateMatchingToRect(winStreamResourceInfo.Stream, rightMemoryStream, Properties.Settings.Default.PokemonPictureThreshold);
                var loseRightRect = TemplateMatchingToRect(loseStreamResourceInfo.Stream, rightMemoryStream, Properties.Settings.Default.PokemonPictureThreshold);
                // Win is tested first, so a frame where both patterns match counts as a win.
                if (winLeftRect != Rect.Empty || loseRightRect != Rect.Empty)
                {
                    battleEndTypeEnum = BattleEndTypeEnum.Win;
                }
                else if (loseLeftRect != Rect.Empty || winRightRect != Rect.Empty)
                {
                    battleEndTypeEnum = BattleEndTypeEnum.Lose;
                }
            }
            if (battleEndTypeEnum != BattleEndTypeEnum.None)
            {
                BattleEnd(battleEndTypeEnum);
                _dispatcherTimerBattleResult.Stop();
                _fullAutoModeWindow.AddMessage("勝敗判定読み取り停止");
            }
        }
        /// <summary>
        /// Writes the result label near the top-right corner of a canvas, 20 px from the right edge
        /// and 10 px from the top. It uses the own-party canvas while that window is flagged open,
        /// and this window's canvas otherwise.
        /// </summary>
        private void DrawCanvasBattleResult(BattleEndTypeEnum battleEndTypeEnum)
        {
            if (Properties.Settings.Default.IsMyPartyWindowOpen)
            {
                _myPartyWindow.ppcCanvas.DrawText(_myPartyWindow.ppcCanvas.ActualWidth - 20, 10, _battleEndTypeEnumDictionary[battleEndTypeEnum], 16, Colors.Black, true);
            }
            else
            {
                ppcCanvas.DrawText(ppcCanvas.ActualWidth - 20, 10, _battleEndTypeEnumDictionary[battleEndTypeEnum], 16, Colors.Black, true);
            }
        }
        /// <summary>
        /// Records the member as active for its side and globally, recenters its name box, then
        /// draws the mark that fits the action. Returns what DrawPokemonOption reported for the
        /// main mark, or CanNotDraw for actions that draw nothing here.
        /// </summary>
        private PokemonOptionDrawEnum SetActivePokemonAndDrawOption(bool isEnemy, Pokemon pokemon, ActionEnum action, string option = "")
        {
            var pokemonOptionDrawEnum = PokemonOptionDrawEnum.CanNotDraw;
            PPCCanvas ppcCanvas;
            if (isEnemy)
            {
                ppcCanvas = this.ppcCanvas;
                _enemyActivePokemon = pokemon;
            }
            else
            {
                ppcCanvas = _myPartyWindow.ppcCanvas;
                _myActivePokemon = pokemon;
            }
            _activePokemon = pokemon;
            // The name box comes from DrawText and is null when names are not drawn.
            if (pokemon.TextBoxName != null)
            {
                if (pokemon.Nickname == "")
                {

                    pokemon.TextBoxName.Text = pokemon.Name;

                }
                else
                {
                    pokemon.TextBoxName.Text = pokemon.Nickname;
                }
                // Centers the text over the member's box. With Rect.Left 0, Width 300, FontSize 16
                // and a five-character name, the left edge is 150 - 16 × 4 / 2 = 118. The top sits
                // FontSize / 2 + 8 above the box.
                Canvas.SetLeft(pokemon.TextBoxName, pokemon.Rect.Left + pokemon.Rect.Width / 2 - pokemon.TextBoxName.FontSize * (pokemon.TextBoxName.Text.Length - 1) / 2);
                Canvas.SetTop(pokemon.TextBoxName, pokemon.Rect.Top - pokemon.TextBoxName.FontSize / 2 - 8);
            }

            // DrawPokemonOption draws a send-out mark only for a member whose Order is still
            // negative, so each member gets an order once per battle and a repeated send-out
            // leaves it unchanged.
            if (action == ActionEnum.SentOut)
            {
                pokemonOptionDrawEnum = DrawPokemonOption(pokemon, ppcCanvas, ActionEnum.SentOut, option);
                if (isEnemy)
                {
                    if (pokemonOptionDrawEnum != PokemonOptionDrawEnum.CanNotDraw)
                    {
                        _enemyOrder++;
                        pokemon.Order = _enemyOrder;
                    }
                }
                else
                {
                    if (pokemonOptionDrawEnum != PokemonOptionDrawEnum.CanNotDraw)
                    {
                        _myOrder++;
                        pokemon.Order = _myOrder;
                    }
                }
            }
            else if (action == ActionEnum.Down)
            {
                // The send-out mark and order are made first, for a member that faints without a
                // send-out line having been read. The Down mark needs Order >= 0, which the first
                // call has just provided, and IsDown stops it from being drawn twice.
                pokemonOptionDrawEnum = DrawPokemonOption(pokemon, ppcCanvas, ActionEnum.SentOut, option);
                if (pokemonOptionDrawEnum != PokemonOptionDrawEnum.CanNotDraw)
                {
                    if (isEnemy)
                    {
                        _enemyOrder++;
                        pokemon.Order = _enemyOrder;
                    }
                    else
                    {
                        _myOrder++;
                        pokemon.Order = _myOrder;
                    }
                }
                pokemonOptionDrawEnum = DrawPokemonOption(pokemon, ppcCanvas, action, option);
                if (pokemonOptionDrawEnum != PokemonOptionDrawEnum.CanNotDraw)
                {
                    pokemon.IsDown = true;
                }
            }
            else if (action == ActionEnum.Item)
            {
                // Item icons from messages are drawn only on the enemy canvas.
                if (isEnemy)
                {
                    pokemonOptionDrawEnum = DrawPokemonOption(pokemon, ppcCanvas, action, option);
                }
            }
            else if (action == ActionEnum.ItemLost)
            {
                // Condition.IsItemLost makes the lost-item mark a one-time mark per member.
                if (!pokemon.Condition.IsItemLost)
                {
                    pokemonOptionDrawEnum = DrawPokemonOption(pokemon, ppcCanvas, action, option);
                    pokemon.Condition.IsItemLost = true;
                }
            }
            else if (action == ActionEnum.ItemGetAndLost)
            {
                // Uses the recorded active members of both sides, not the pokemon argument. When
                // isEnemy is false, the enemy's active member gets the item icon and the own
                // active member the lost mark; when it is true, the roles are swapped.
                if (!isEnemy)
                {
                    DrawPokemonOption(_enemyActivePokemon, this.ppcCanvas, ActionEnum.Item, option);
                    DrawPokemonOption(_myActivePokemon, _myPartyWindow.ppcCanvas, ActionEnum.ItemLost, option);
                }
                else
                {
                    DrawPokemonOption(_myActivePokemon, _myPartyWindow.ppcCanvas, ActionEnum.Item, option);
                    DrawPokemonOption(_enemyActivePokemon, this.ppcCanvas, ActionEnum.ItemLost, option);
                }
            }
            return pokemonOptionDrawEnum;
        }
        /// <summary>
        /// Captures the rectangle and pads it by MessageMargin on every side with the color of
        /// pixel (2, 2). It then converts the image to grayscale, thresholds it at
        /// MatBinaryThreshold and runs Windows OCR in the user's profile languages. With a 400×46
        /// capture and a margin of 10, the image sent to OCR is 420×66. Returns null when the
        /// capture fails or any step throws.
        /// </summary>
        private async Task<OcrResult> RectToTextAsync(Rect rect)
        {
            try
            {
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap((int)rect.Width, (int)rect.Height, PixelFormat.Format32bppArgb))
                using (System.Drawing.Bitmap fillBitmap = new System.Drawing.Bitmap(bitmap.Width + Properties.Settings.Default.MessageMargin * 2, bitmap.Height + Properties.Settings.Default.MessageMargin * 2))
                using (var memoryStream = new MemoryStream())
                {
                    if (!CopyFromScreen(bitmap, rect))
                    {
                        return null;
                    }
                    var sourceRect = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);
                    var destRect = new System.Drawing.Rectangle(Properties.Settings.Default.MessageMargin, Properties.Settings.Default.MessageMargin, bitmap.Width, bitmap.Height);
                    // Pixel (2, 2) is taken as the background, so the padding matches the
                    // capture's corner color.
                    var backColor = bitmap.GetPixel(2, 2);
                    using (Graphics fillGraphics = Graphics.FromImage(fillBitmap))
                    {
                        using (var brush = new SolidBrush(backColor))
                        {
                            fillGraphics.FillRectangle(brush, 0, 0, fillBitmap.Width, fillBitmap.Height);
                        }
                        fillGraphics.DrawImage(bitmap, destRect, sourceRect, System.Drawing.GraphicsUnit.Pixel);
                        using (var mat = fillBitmap.ToMat())
                        using (var grayMat = mat.CvtColor(OpenCvSharp.ColorConversionCodes.RGB2GRAY))
                        using (var newMat = grayMat.Threshold(Constants.MatBinaryThreshold, 255, OpenCvSharp.ThresholdTypes.Binary))
                        using (var newBitmap = newMat.ToBitmap())
                        {
                            // PNG in memory is the format handed to the WinRT decoder in
                            // LoadImageAsync.
                            newBitmap.Save(memoryStream, ImageFormat.Png);
                        }
                        using (var randomAccessStream = await ConvertToRandomAccessStreamAsync(memoryStream))
                        using (var softwareBitmap = await LoadImageAsync(randomAccessStream))
                        {
                            return await OcrEngine.TryCreateFromUserProfileLanguages().RecognizeAsync(softwareBitmap);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
            return null;
        }
        /// <summary>
        /// Reads both rows of an ability panel. The first line gives the name, with spaces and の
        /// removed, and the second gives the ability, with spaces removed. Returns null when either
        /// OCR fails, fewer than two lines come back, either line is empty, or the ability has
        /// fewer than two characters.
        /// </summary>
        private async Task<string[]> ReadAbilityAsync(Rect rect1, Rect rect2, List<Pokemon> pokemons)
        {
            var nameAndAbility = new string[] { "", "" };
            var ocrResult1 = await RectToTextAsync(rect1);
            var ocrResult2 = await RectToTextAsync(rect2);
            if (ocrResult1 == null || ocrResult2 == null)
            {
                return null;
            }
            var ocrLines = new List<OcrLine>();
            foreach (OcrLine ocrLine in ocrResult1.Lines)
            {
                ocrLines.Add(ocrLine);
            }
            foreach (OcrLine ocrLine in ocrResult2.Lines)
            {
                ocrLines.Add(ocrLine);
            }
            if (ocrLines.Count < 2 || ocrLines[0].Text == "")
            {
                return null;
            }
            else if (ocrLines[1].Text == "")
            {
                return null;
            }
            var stringAbility = ocrLines[1].Text.Replace(" ", "");
            if (stringAbility.Length > 1)
            {
                nameAndAbility[0] = ocrLines[0].Text.Replace(" ", "").Replace("の", "");
                nameAndAbility[1] = stringAbility;
                return nameAndAbility;
            }
            return null;
        }
        /// <summary>
        /// Finds item messages. The side comes from the first token (相手の, あいての or the recorded
        /// trainer name). For the enemy the name is newTexts[1] and the scan starts at index 2,
        /// past the prefix and the name; otherwise the name is newTexts[0]. Three flag scans look
        /// for the おみとおしだ, うばいとった and はたきおとした phrases, then each token is tried against
        /// _decisionItems and against the item names. Returns the name token, or null when nothing
        /// matches.
        /// </summary>
        private string DecisionItem(List<string> newTexts, ref bool isEnemy, ref ActionEnum action, ref string option)
        {
            if (newTexts.Count() < 2)
            {
                return null;
            }
            var loopStart = 1;
            // While _enemyName is empty, its comparison gives 1000 against a limit of 0 and never
            // matches.
            if (CompareString(newTexts[0], "相手の") <= "相手の".Length / 2 || CompareString(newTexts[0], "あいての") <= "あいての".Length / 2 || CompareString(newTexts[0], _enemyName) <= _enemyName.Length / 2)
            {
                isEnemy = true;
                loopStart = 2;
            }
            else
            {
                isEnemy = false;
            }
            var isOmitoosidashi = false;
            for (var i = loopStart; i < newTexts.Count; i++)
            {
                if (CompareString(newTexts[i], "おみとおしだ") <= "おみとおしだ".Length / 2 || CompareString(newTexts[i], "お見通しだ") <= "お見通しだ".Length / 2)
                {
                    isOmitoosidashi = true;
                    break;
                }
            }
            var isUbai = false;
            for (var i = loopStart; i < newTexts.Count; i++)
            {
                if (CompareString(newTexts[i], "うばいとった") <= "うばいとった".Length / 2 || CompareString(newTexts[i], "奪い取った") <= "奪い取った".Length / 2)
                {
                    isUbai = true;
                    break;
                }
            }
            var isHatakiottioshita = false;
            for (var i = loopStart; i < newTexts.Count; i++)
            {
                if (CompareString(newTexts[i], "はたきおとした") <= "はたきおとした".Length / 2 || CompareString(newTexts[i], "はたき落とした") <= "はたき落とした".Length / 2)
                {
                    isHatakiottioshita = true;
                    break;
                }
            }
            for (var i = loopStart; i < newTexts.Count; i++)
            {
                // The pattern table is skipped when either of the first two phrases was seen;
                // those messages are decided by the item-name search below.
                if (!isOmitoosidashi && !isUbai)
                {
                    foreach (var decisionItem in _decisionItems)
                    {
                        if (CompareString(newTexts[i], decisionItem.SearchText1) <= decisionItem.SearchText1.Length / 2)
                        {
                            // CompareString with an empty SearchText2 gives 1000, so the explicit
                            // empty check is what lets a pattern without a second text match any
                            // last token.
                            if (CompareString(newTexts.Last(), decisionItem.SearchText2) <= decisionItem.SearchText2.Length / 2 || decisionItem.SearchText2 == "")
                            {
                                action = ActionEnum.Item;
                                option = decisionItem.Item;
                                if (isEnemy)
                                {
                                    // IsPositionChange credits the item to the other side's active
                                    // member, taken from the recorded active-member fields.
                                    if (decisionItem.IsPositionChange)
                                    {
                                        isEnemy = !isEnemy;
                                        return _myActivePokemon.Nickname;
                                    }
                                    return newTexts[1];
                                }
                                else
                                {
                                    if (decisionItem.IsPositionChange)
                                    {
                                        isEnemy = !isEnemy;
                                        return _enemyActivePokemon.Nickname;
                                    }
                                    return newTexts[0];
                                }
                            }
                        }
                    }
                }
                var compareValue = 1000;
                var closestItemName = "";
                foreach (var item in _itemList)
                {
                    // The token's last character is cut off before comparing; for example, a token
                    // ending in を loses that character. Tokens here have at least two characters
                    // because CutOutPokemonName drops one-character tokens.
                    var subCompareValue = CompareString(newTexts[i].Substring(0, newTexts[i].Length - 1), item.Value.Name);
                    if (subCompareValue < compareValue)
                    {
                        compareValue = subCompareValue;
                        closestItemName = item.Value.Name;
                    }
                }
                // Below 2 allows at most one edit from an item name.
                if (compareValue < 2)
                {
                    action = ActionEnum.Item;
                    option = closestItemName;
                    // With this phrase the side is flipped, and the name is newTexts[1] for the
                    // enemy or newTexts[2] otherwise; fewer than three tokens gives null.
                    if (isOmitoosidashi)
                    {
                        if (newTexts.Count() < 3)
                        {
                            return null;
                        }
                        isEnemy = !isEnemy;
                        if (isEnemy)
                        {
                            return newTexts[1];
                        }
                        return newTexts[2];
                    }
                    else if (isUbai)
                    {
                        action = ActionEnum.ItemGetAndLost;
                        if (isEnemy)
                        {
                            // The name token has its last two characters cut off.
                            return newTexts[1].Substring(0, newTexts[1].Length - 2);
                        }
                        else
                        {
                            return newTexts[0].Substring(0, newTexts[0].Length - 2);
                        }
                    }
                    else if (isHatakiottioshita)
                    {
                        action = ActionEnum.ItemLost;
                        option = closestItemName;
                        if (isEnemy)
                        {
                            return newTexts[1];
                        }
                        else
                        {
                            // For the own side, the third-from-last token is used when there are
                            // more than three tokens. Otherwise this token yields nothing and the
                            // loop moves on to the next token, with action and option already set.
                            if (newTexts.Count > 3)
                            {
                                return newTexts[newTexts.Count - 3];
                            }
                        }
                    }
                    else
                    {
                        if (isEnemy)
                        {
                            return newTexts[1];
                        }
                        else
                        {
                            return newTexts[0];
                        }
                    }
                }
            }
            return null;

        }
        /// <summary>
        /// Copies the stream into a WinRT InMemoryRandomAccessStream. ToArray copies the whole
        /// buffer regardless of Position, so a stream just written by Save works, and the same
        /// stream can be converted again, as GetDecisionPokemonAsync does once per language. The
        /// caller owns and disposes the returned stream.
        /// </summary>
        public async Task<IRandomAccessStream> ConvertToRandomAccessStreamAsync(MemoryStream memoryStream)
        {
            var inMemoryRandomAccessStream = new InMemoryRandomAccessStream();
            var outputStreamAt = inMemoryRandomAccessStream.GetOutputStreamAt(0);
            var dataWriter = new DataWriter(outputStreamAt);
            Task task = new Task(() => dataWriter.WriteBytes(memoryStream.ToArray()));
            task.Start();
            await task;
            await dataWriter.StoreAsync();
            await outputStreamAt.FlushAsync();
            return inMemoryRandomAccessStream;
        }
        /// <summary>
        /// Copies the screen area at rect's top-left corner into bitmap. The size copied is the
        /// bitmap's, so callers size the bitmap from rect. Returns false if anything throws.
        /// </summary>
        private bool CopyFromScreen(System.Drawing.Bitmap bitmap, Rect rect)
        {
            try
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    // The HBITMAP from GetHbitmap is a separate GDI object; the finally block
                    // releases it whether or not the copy succeeds.
                    IntPtr hbitmap = bitmap.GetHbitmap();
                    try
                    {
                        graphics.CopyFromScreen((int)rect.Left, (int)rect.Top, 0, 0, bitmap.Size);
                        System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        return true;
                    }
                    finally
                    {
                        DeleteObject(hbitmap);
                    }
                }
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Classifies end-of-battle text. All lines are joined without spaces and stripped of !, /,
        /// commas and apostrophes in both ASCII and full-width forms. A surrender phrase is checked
        /// first; otherwise the text from the first 勝負 or しょうぶ onward is split on particles and its
        /// pieces are compared with the win, lose and draw phrases. Example: 勝負に勝った splits on に
        /// into 勝負 and 勝った, both pieces match, and the result is Win.
        /// </summary>
        private bool GetBattleEnd(List<OcrLine> ocrLines, out BattleEndTypeEnum battleEndTypeEnum)
        {

            battleEndTypeEnum = BattleEndTypeEnum.None;
            string[] arrayBattle = { "勝負", "しょうぶ" };
            string[] arrayWin = { "勝った", "かった" };
            string[] arrayLose = { "負けた", "まけた" };
            string[] arrayDraw = { "引き分けだ", "ひきわけだ" };
            string[] arraySurrender = { "選ばれました", "えらばれました" };
            string lineText = "";
            foreach (var ocrLine in ocrLines)
            {
                lineText += ocrLine.Text.Replace(" ", "");
            }
            lineText = lineText.Replace("!", "").Replace("！", "").Replace("/", "").Replace("／", "").Replace(",", "").Replace("，", "").Replace("'", "").Replace("’", "");
            for (var i = 0; i < arrayBattle.Length; i++)
            {
                for (var j = 0; j < 2; j++)
                {
                    if (CompareBattleStrings(lineText, 'が', arraySurrender[j]) || CompareBattleStrings(lineText, 'か', arraySurrender[j]))
                    {
                        battleEndTypeEnum = BattleEndTypeEnum.Surrender;
                        return true;
                    }
                }
            }
            for (var i = 0; i < arrayBattle.Length; i++)
            {
                if (lineText.IndexOf(arrayBattle[i]) >= 0)
                {
                    var compareText = lineText.Substring(lineText.IndexOf(arrayBattle[i]));
                    if (CompareBattleStrings(compareText, 'に', arrayBattle[i]))
                    {
                        for (var j = 0; j < 2; j++)
                        {
                            if (CompareBattleStrings(compareText, 'に', arrayWin[j]))
                            {
                                battleEndTypeEnum = BattleEndTypeEnum.Win;
                                return true;
                            }
                            else if (CompareBattleStrings(compareText, 'に', arrayLose[j]))
                            {
                                battleEndTypeEnum = BattleEndTypeEnum.Lose;
                                return true;
                            }
                            else if (CompareBattleStrings(compareText, 'は', arrayDraw[j]))
                            {
                                battleEndTypeEnum = BattleEndTypeEnum.Draw;
                                return true;
                            }
                        }
                    }

                }
            }
            return false;
        }
        /// <summary>
        /// True when any piece of message, split on splitChar, is within half of compareString's
        /// length; for 勝った that means one edit.
        /// </summary>
        private bool CompareBattleStrings(string message, char splitChar, string compareString)
        {
            var messages = message.Split(splitChar);
            for (var k = 0; k < messages.Length; k++)
            {
                if (CompareString(messages[k], compareString) <= compareString.Length / 2)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Paints everything outside the pokemon name's words with the image's corner color. In the
        /// OCR line containing the name, it finds the first run of words whose first characters
        /// spell the name, one word per character, and adds their boxes to a path. The path is
        /// rotated by TextAngle around the bitmap center, its bounds are filled white on a
        /// background-colored layer, white is made transparent, and the layer is drawn over
        /// graphics. Returns those bounds.
        /// </summary>
        private System.Drawing.RectangleF FillExceptPokemonName(OcrResult ocrResult, System.Drawing.Bitmap bitmap, System.Drawing.Graphics graphics, string testPokemonName)
        {
            var gp = new System.Drawing.Drawing2D.GraphicsPath();
            var margin = 5f;
            using (var filteredBitmap = new System.Drawing.Bitmap(bitmap.Width, bitmap.Height))
            {
                using (var filteredGraphics = System.Drawing.Graphics.FromImage(filteredBitmap))
                {
                    // The caller's graphics is rotated too, so the final DrawImage uses the same
                    // angle.
                    if (ocrResult.TextAngle != null && ocrResult.TextAngle != 0)
                    {
                        graphics.RotateTransform((float)ocrResult.TextAngle);
                    }
                    var backColor = bitmap.GetPixel(0, 0);
                    filteredGraphics.FillRectangle(new System.Drawing.SolidBrush(backColor), 0, 0, filteredBitmap.Width, filteredBitmap.Height);
                    foreach (var ocrLine in ocrResult.Lines)
                    {
                        if (ocrLine.Text.Replace(" ", "").IndexOf(testPokemonName) >= 0)
                        {
                            var startCount = 0;
                            // When no run matches, startCount ends at Words.Count and the next
                            // loop adds no boxes.
                            for (; startCount < ocrLine.Words.Count; startCount++)
                            {
                                var hitCount = 0;
                                for (var testPokemonNameCount = 0; testPokemonNameCount < testPokemonName.Length && startCount + testPokemonNameCount < ocrLine.Words.Count; testPokemonNameCount++)
                                {
                                    if (ocrLine.Words[startCount + testPokemonNameCount].Text[0] == testPokemonName[testPokemonNameCount])
                                    {
                                        hitCount++;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                if (hitCount == testPokemonName.Length)
                                {
                                    break;
                                }
                            }
                            for (int wordIndex = startCount, testPokemonNameCount = 0; wordIndex < ocrLine.Words.Count && testPokemonNameCount < testPokemonName.Length; wordIndex++, testPokemonNameCount++)
                            {
                                var ocrWord = ocrLine.Words[wordIndex];
                                if (ocrWord.Text[0] == testPokemonName[testPokemonNameCount])
                                {
                                    // Left and Top move out by margin while Width and Height grow
                                    // by the same amount, so each box is padded on the left and
                                    // top only.
                                    gp.AddRectangle(new System.Drawing.RectangleF((float)ocrWord.BoundingRect.Left - margin, (float)ocrWord.BoundingRect.Top - margin, (float)ocrWord.BoundingRect.Width + margin, (float)ocrWord.BoundingRect.Height + margin));
                                }
                            }
                        }
                    }
                    if (ocrResult.TextAngle != null && ocrResult.TextAngle != 0)
                    {
                        var matrix = new System.Drawing.Drawing2D.Matrix();
                        matrix.Translate(bitmap.Width / 2 * -1, bitmap.Height / 2 * -1, System.Drawing.Drawing2D.MatrixOrder.Append);
                        matrix.Rotate((float)ocrResult.TextAngle, System.Drawing.Drawing2D.MatrixOrder.Append);
                        matrix.Translate(bitmap.Width / 2, bitmap.Height / 2, System.Drawing.Drawing2D.MatrixOrder.Append);
                        gp.Transform(matrix);
                    }
                    // Only the bounding box of all name words is kept clear; gaps between the
                    // words inside it are not painted.
                    filteredGraphics.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.White), gp.GetBounds());
                    filteredBitmap.MakeTransparent(System.Drawing.Color.White);
                    graphics.DrawImage(filteredBitmap, 0, 0, filteredBitmap.Width, filteredBitmap.Height);
                    return gp.GetBounds();
                }
            }
        }
        /// <summary>
        /// Runs OCR for one language. TryCreateFromLanguage gives null for an unsupported language,
        /// and the support check returns null before the engine is used. Any exception is written
        /// to the console and gives null.
        /// </summary>
        public async Task<OcrResult> GetOcrResultAsync(SoftwareBitmap bitmap, Language language)
        {
            try
            {
                var engine = OcrEngine.TryCreateFromLanguage(language);
                if (!OcrEngine.IsLanguageSupported(language))
                {
                    return null;
                }
                return await engine.RecognizeAsync(bitmap);
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
            return null;
        }
        /// <summary>
        /// Retries the name through OCR in each of seven languages, in the listed order, and
        /// returns the first member that GetPokemonFromTestPokemonName resolves. Every non-null OCR
        /// text is logged and overwrites the testPokemonName argument. isEnemy is a copy, so a side
        /// flip does not reach the caller. Returns null when no language finds a member.
        /// </summary>
        private async Task<Pokemon> GetDecisionPokemonAsync(MemoryStream filledMemoryStream, string testPokemonName, bool isEnemy, ActionEnum action)
        {
            string[] languageTags = new string[]
            {
                "ja", "en", "de", "fr", "ko", "zh-CN", "zh-TW"
            };
            foreach (var languageTag in languageTags)
            {
                var language = new Language(languageTag);
                // The stream is converted afresh for each language; ToArray leaves
                // filledMemoryStream unchanged.
                using (var filteredRandomAccessStream = await ConvertToRandomAccessStreamAsync(filledMemoryStream))
                using (var softwareBitmap = await LoadImageAsync(filteredRandomAccessStream))
                {
                    var ocrResult = await GetOcrResultAsync(softwareBitmap, language);
                    if (ocrResult != null)
                    {
                        testPokemonName = ocrResult.Text.Replace(" ", "");
                        _fullAutoModeWindow.AddReadPokemonName(testPokemonName);
                        if (testPokemonName != null && testPokemonName != "")
                        {
                            var pokemon = GetPokemonFromTestPokemonName(testPokemonName, ref isEnemy, action);
                            if (pokemon != null)
                            {
                                return pokemon;
                            }
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Finds the party member whose localized name is closest to the OCR text. Names[0] is the
        /// id, so comparison starts at Names[1]. A match is accepted within half that name's
        /// length, so "ガブリアス" allows 2 edits. The lowest distance wins and ties keep the earlier
        /// member. At most six members are read, fewer when the list is shorter. The matched
        /// name is written into Nickname, which later nickname lookups use.
        /// </summary>
        private int GetPokemonFromComparedPokemonNameIndex(string testPokemonName, List<Pokemon> pokemons, bool isCheckNicknameAndOrder = false)
        {
            var minNameValue = 1000;
            var compareValue = 0;
            var index = -1;
            var temporaryNickname = "";
            for (var i = 0; i < 6 && i < pokemons.Count; i++)
            {
                // With isCheckNicknameAndOrder set, members with neither a nickname nor a send-out
                // order are skipped.
                if (!isCheckNicknameAndOrder || pokemons[i].Nickname != "" || pokemons[i].Order >= 0)
                {
                    for (var j = 1; j < pokemons[i].Names.Count; j++)
                    {
                        if (pokemons[i].Names[j] != "")
                        {
                            compareValue = CompareString(testPokemonName, pokemons[i].Names[j]);
                            if (compareValue <= pokemons[i].Names[j].Length / 2 && compareValue < minNameValue)
                            {
                                minNameValue = compareValue;
                                index = i;
                                temporaryNickname = pokemons[i].Names[j];
                            }
                        }
                    }
                }
            }
            if (index < 0)
            {
                return -1;
            }
            else
            {
                pokemons[index].Nickname = temporaryNickname;
                return index;
            }
        }
        /// <summary>
        /// Same nearest-match rule as the localized-name search, but on Nickname and over the whole
        /// list. A member with an empty Nickname gives 1000 and is never chosen, so only members
        /// that were given a nickname earlier can be found.
        /// </summary>
        private Pokemon GetPokemonFromComparedNickName(string testPokemonName, List<Pokemon> pokemons)
        {
            var minNameValue = 1000;
            var compareValue = 0;
            var index = -1;
            for (var i = 0; i < pokemons.Count; i++)
            {
                compareValue = CompareString(testPokemonName, pokemons[i].Nickname);
                if (compareValue <= pokemons[i].Nickname.Length / 2 && compareValue < minNameValue)
                {
                    minNameValue = compareValue;
                    index = i;
                }
            }
            if (index < 0)
            {
                return null;
            }
            return pokemons[index];
        }
        /// <summary>
        /// Fuzzy match behind every text check in this class. It returns the smallest Levenshtein
        /// distance to compareString after each single rule from the table below is applied to
        /// every occurrence in text. Only text is rewritten, so the order of the arguments
        /// matters. If either string is empty the result is 1000, which fails every "&lt;= Length /
        /// 2" test the callers use.
        /// </summary>
        private int CompareString(string text, string compareString)
        {
            var result = 1000;
            if (text == "" || compareString == "")
            {
                return result;
            }
            var orTexts = new List<string[]>();
            // Replacing a space with a space leaves text unchanged, so the plain distance is
            // always one of the candidates.
            orTexts.Add(new[] { " ", " " });
            orTexts.Add(new[] { "ァ", "ア" });
            orTexts.Add(new[] { "ィ", "イ" });
            orTexts.Add(new[] { "ゥ", "ウ" });
            orTexts.Add(new[] { "ェ", "エ" });
            orTexts.Add(new[] { "ォ", "オ" });
            orTexts.Add(new[] { "ア", "ァ" });
            orTexts.Add(new[] { "イ", "ィ" });
            orTexts.Add(new[] { "ウ", "ゥ" });
            orTexts.Add(new[] { "エ", "ェ" });
            orTexts.Add(new[] { "オ", "ォ" });
            orTexts.Add(new[] { "ャ", "ヤ" });
            orTexts.Add(new[] { "ュ", "ユ" });
            orTexts.Add(new[] { "ョ", "ヨ" });
            orTexts.Add(new[] { "ヤ", "ャ" });
            orTexts.Add(new[] { "ユ", "ュ" });
            orTexts.Add(new[] { "ヨ", "ョ" });
            orTexts.Add(new[] { "カ", "ガ" });
            orTexts.Add(new[] { "キ", "ギ" });
            orTexts.Add(new[] { "ク", "グ" });
            orTexts.Add(new[] { "ケ", "ゲ" });
            orTexts.Add(new[] { "コ", "ゴ" });
            orTexts.Add(new[] { "カ・", "ガ" });
            orTexts.Add(new[] { "キ・", "ギ" });
            orTexts.Add(new[] { "ク・", "グ" });
            orTexts.Add(new[] { "ケ・", "ゲ" });
            orTexts.Add(new[] { "コ・", "ゴ" });
            orTexts.Add(new[] { "サ", "ザ" });
            orTexts.Add(new[] { "シ", "ジ" });
            orTexts.Add(new[] { "ス", "ズ" });
            orTexts.Add(new[] { "セ", "ゼ" });
            orTexts.Add(new[] { "ソ", "ゾ" });
            orTexts.Add(new[] { "サ・", "ザ" });
            orTexts.Add(new[] { "シ・", "ジ" });
            orTexts.Add(new[] { "ス・", "ズ" });
            orTexts.Add(new[] { "セ・", "ゼ" });
            orTexts.Add(new[] { "ソ・", "ゾ" });
            orTexts.Add(new[] { "タ", "ダ" });
            orTexts.Add(new[] { "チ", "ヂ" });
            orTexts.Add(new[] { "ツ", "ヅ" });
            orTexts.Add(new[] { "テ", "デ" });
            orTexts.Add(new[] { "ト", "ド" });
            orTexts.Add(new[] { "タ・", "ダ" });
            orTexts.Add(new[] { "チ・", "ヂ" });
            orTexts.Add(new[] { "ツ・", "ヅ" });
            orTexts.Add(new[] { "テ・", "デ" });
            orTexts.Add(new[] { "ト・", "ド" });
            orTexts.Add(new[] { "ハ", "バ" });
            orTexts.Add(new[] { "ヒ", "ビ" });
            orTexts.Add(new[] { "フ", "ブ" });
            orTexts.Add(new[] { "ヘ", "ベ" });
            orTexts.Add(new[] { "ホ", "ボ" });
            orTexts.Add(new[] { "ハ・", "バ" });
            orTexts.Add(new[] { "ヒ・", "ビ" });
            orTexts.Add(new[] { "フ・", "ブ" });
            orTexts.Add(new[] { "ヘ・", "ベ" });
            orTexts.Add(new[] { "ホ・", "ボ" });
            orTexts.Add(new[] { "ハ", "パ" });
            orTexts.Add(new[] { "ヒ", "ピ" });
            orTexts.Add(new[] { "フ", "プ" });
            orTexts.Add(new[] { "ヘ", "ペ" });
            orTexts.Add(new[] { "ホ", "ポ" });
            orTexts.Add(new[] { "バ", "パ" });
            orTexts.Add(new[] { "ビ", "ピ" });
            orTexts.Add(new[] { "ブ", "プ" });
            orTexts.Add(new[] { "ベ", "ペ" });
            orTexts.Add(new[] { "ボ", "ポ" });
            orTexts.Add(new[] { "パ", "バ" });
            orTexts.Add(new[] { "ピ", "ビ" });
            orTexts.Add(new[] { "プ", "ブ" });
            orTexts.Add(new[] { "ペ", "ベ" });
            orTexts.Add(new[] { "ポ", "ボ" });
            orTexts.Add(new[] { "グ", "ゲ" });
            orTexts.Add(new[] { "ッ", "ツ" });
            orTexts.Add(new[] { "ツ", "ッ" });
            orTexts.Add(new[] { "一", "ー" });
            orTexts.Add(new[] { "-", "ー" });
            orTexts.Add(new[] { "三", "ミ" });
            orTexts.Add(new[] { "工", "エ" });
            orTexts.Add(new[] { "2", "２" });
            orTexts.Add(new[] { "２", "2" });
            orTexts.Add(new[] { "Z", "Ｚ" });
            orTexts.Add(new[] { "Ｚ", "Z" });
            orTexts.Add(new[] { "ぁ", "あ" });
            orTexts.Add(new[] { "ぃ", "い" });
            orTexts.Add(new[] { "ぅ", "う" });
            orTexts.Add(new[] { "ぇ", "え" });
            orTexts.Add(new[] { "ぉ", "お" });
            orTexts.Add(new[] { "あ", "ぁ" });
            orTexts.Add(new[] { "い", "ぃ" });
            orTexts.Add(new[] { "う", "ぅ" });
            orTexts.Add(new[] { "え", "ぇ" });
            orTexts.Add(new[] { "お", "ぉ" });
            orTexts.Add(new[] { "ゃ", "や" });
            orTexts.Add(new[] { "ゅ", "ゆ" });
            orTexts.Add(new[] { "ょ", "よ" });
            orTexts.Add(new[] { "や", "ゃ" });
            orTexts.Add(new[] { "ゆ", "ゅ" });
            orTexts.Add(new[] { "よ", "ょ" });
            orTexts.Add(new[] { "か", "が" });
            orTexts.Add(new[] { "き", "ぎ" });
            orTexts.Add(new[] { "く", "ぐ" });
            orTexts.Add(new[] { "け", "げ" });
            orTexts.Add(new[] { "こ", "ご" });
            orTexts.Add(new[] { "か・", "が" });
            orTexts.Add(new[] { "き・", "ぎ" });
            orTexts.Add(new[] { "く・", "ぐ" });
            orTexts.Add(new[] { "け・", "げ" });
            orTexts.Add(new[] { "こ・", "ご" });
            orTexts.Add(new[] { "さ", "ざ" });
            orTexts.Add(new[] { "し", "じ" });
            orTexts.Add(new[] { "す", "ず" });
            orTexts.Add(new[] { "せ", "ぜ" });
            orTexts.Add(new[] { "そ", "ぞ" });
            orTexts.Add(new[] { "さ・", "ざ" });
            orTexts.Add(new[] { "し・", "じ" });
            orTexts.Add(new[] { "す・", "ず" });
            orTexts.Add(new[] { "せ・", "ぜ" });
            orTexts.Add(new[] { "そ・", "ぞ" });
            orTexts.Add(new[] { "た", "だ" });
            orTexts.Add(new[] { "ち", "ぢ" });
            orTexts.Add(new[] { "つ", "づ" });
            orTexts.Add(new[] { "て", "で" });
            orTexts.Add(new[] { "と", "ど" });
            orTexts.Add(new[] { "た・", "だ" });
            orTexts.Add(new[] { "ち・", "ぢ" });
            orTexts.Add(new[] { "つ・", "づ" });
            orTexts.Add(new[] { "て・", "で" });
            orTexts.Add(new[] { "と・", "ど" });
            orTexts.Add(new[] { "は", "ば" });
            orTexts.Add(new[] { "ひ", "び" });
            orTexts.Add(new[] { "ふ", "ぶ" });
            orTexts.Add(new[] { "へ", "べ" });
            orTexts.Add(new[] { "ほ", "ぼ" });
            orTexts.Add(new[] { "は・", "ば" });
            orTexts.Add(new[] { "ひ・", "び" });
            orTexts.Add(new[] { "ふ・", "ぶ" });
            orTexts.Add(new[] { "へ・", "べ" });
            orTexts.Add(new[] { "ほ・", "ぼ" });
            orTexts.Add(new[] { "は", "ぱ" });
            orTexts.Add(new[] { "ひ", "ぴ" });
            orTexts.Add(new[] { "ふ", "ぷ" });
            orTexts.Add(new[] { "へ", "ぺ" });
            orTexts.Add(new[] { "ほ", "ぽ" });
            orTexts.Add(new[] { "ば", "ぱ" });
            orTexts.Add(new[] { "び", "ぴ" });
            orTexts.Add(new[] { "ぶ", "ぷ" });
            orTexts.Add(new[] { "べ", "ぺ" });
            orTexts.Add(new[] { "ぼ", "ぽ" });
            orTexts.Add(new[] { "ぱ", "ば" });
            orTexts.Add(new[] { "ぴ", "び" });
            orTexts.Add(new[] { "ぷ", "ぶ" });
            orTexts.Add(new[] { "ぺ", "べ" });
            orTexts.Add(new[] { "ぽ", "ぼ" });
            orTexts.Add(new[] { "っ", "つ" });
            orTexts.Add(new[] { "つ", "っ" });
            orTexts.Add(new[] { "0", "o" });
            orTexts.Add(new[] { "0", "O" });
            orTexts.Add(new[] { "o", "0" });
            orTexts.Add(new[] { "O", "0" });
            orTexts.Add(new[] { "O", "o" });
            orTexts.Add(new[] { "O", "0" });
            // Each rule is applied alone, never combined with another. OCR text ガプリアス against
            // ガブリアス has distance 1 as it is, but the プ→ブ rule turns it into ガブリアス with distance 0,
            // so 0 is returned. Rules like カ・→ガ turn two characters into one, so カ・ブリアス becomes
            // ガブリアス.
            foreach (var pair in orTexts)
            {
                var distance = LevenshteinDistance.Compute(text.Replace(pair[0], pair[1]), compareString);
                if (distance < result)
                {
                    result = distance;
                }
            }
            return result;
        }
        /// <summary>
        /// Draws one mark for a member on a canvas, placed relative to the center of pokemon.Rect
        /// with the unit r = ScreenRectWidth / 40 (48 at width 1920) and an offset per action. Mode
        /// None draws nothing. Returns DrawCross for a Down or lost-item mark, DrawCircleOrNumber
        /// for a send-out mark, DrawText for ability or HP text, and CanNotDraw otherwise,
        /// including after an item icon was added.
        /// </summary>
        private PokemonOptionDrawEnum DrawPokemonOption(Pokemon pokemon, PPCCanvas canvas, ActionEnum action, string option = "")
        {
            var pokeModeEnum = (PokeModeEnum)canvas.comboBoxMode.SelectedValue;
            var centerX = pokemon.Rect.Left + pokemon.Rect.Width / 2;
            var centerY = pokemon.Rect.Top + pokemon.Rect.Height / 2;
            var r = Properties.Settings.Default.ScreenRectWidth / 40;
            var adjustX = 0.0;
            var adjustY = 0.0;
            if (action == ActionEnum.Item || action == ActionEnum.ItemLost)
            {
                // Item marks sit 5.5 r to the right and r up; at r 48, the icon's left edge is
                // centerX + 48 - ItemSize + 264.
                adjustX += r * 5.5;
                adjustY += -r;
            }
            else if (action == ActionEnum.Ability)
            {
                adjustX += r * 2.5;
                adjustY += r / 3 - 2;
            }
            else if (action == ActionEnum.Hp)
            {
                adjustX += r * 2.5;
                adjustY += -r - 2;
            }
            else if (action == ActionEnum.SentOut)
            {
                adjustX += 10;
                adjustY += pokemon.Rect.Height / 2;
            }
            else if (action == ActionEnum.Down)
            {
                adjustX += -r;
                adjustY += r;
            }
            if (pokeModeEnum == PokeModeEnum.None)
            {
                return PokemonOptionDrawEnum.CanNotDraw;
            }
            else if (action == ActionEnum.Down && !pokemon.IsDown && pokemon.Order >= 0)
            {
                // A Down mark needs a member that has an order and is not already down. Each
                // listed mode draws it in red at the top-right offset, and the result is DrawCross
                // even where a circle is drawn.
                if (pokeModeEnum == PokeModeEnum.CheckCross)
                {
                    canvas.DrawCross(centerX + r + adjustX, centerY - r + adjustY, Colors.Red);
                }
                else if (pokeModeEnum == PokeModeEnum.OX)
                {
                    canvas.DrawCross(centerX + r + adjustX, centerY - r + adjustY, Colors.Red);
                }
                else if (pokeModeEnum == PokeModeEnum.CheckCircle)
                {
                    canvas.DrawCircle(centerX + r + adjustX, centerY - r + adjustY, Colors.Red);
                }
                else if (pokeModeEnum == PokeModeEnum.NumberCross)
                {
                    canvas.DrawCross(centerX + r + adjustX, centerY - r + adjustY, Colors.Red);
                }
                else if (pokeModeEnum == PokeModeEnum.NumberCircle)
                {
                    canvas.DrawCircle(centerX + r + adjustX, centerY - r + adjustY, Colors.Red);
                }
                return PokemonOptionDrawEnum.DrawCross;
            }
            else if (action == ActionEnum.SentOut && pokemon.Order < 0)
            {
                // A send-out mark is drawn only while Order is negative; a repeated send-out falls
                // through to CanNotDraw, so the order counters do not advance twice.
                if (pokeModeEnum == PokeModeEnum.CheckCross)
                {
                    canvas.DrawNumber(centerX - r + adjustX, centerY - r + adjustY, Properties.Settings.Default.PenColor);
                }
                else if (pokeModeEnum == PokeModeEnum.OX)
                {
                    canvas.DrawCircle(centerX - r + adjustX, centerY - r + adjustY, Properties.Settings.Default.PenColor);
                }
                else if (pokeModeEnum == PokeModeEnum.CheckCircle)
                {
                    canvas.DrawCheck(centerX - r + adjustX, centerY - r + adjustY, Properties.Settings.Default.PenColor);
                }
                else if (pokeModeEnum == PokeModeEnum.NumberCross)
                {
                    canvas.DrawNumber(centerX - r + adjustX, centerY - r + adjustY, Properties.Settings.Default.PenColor);
                }
                else if (pokeModeEnum == PokeModeEnum.NumberCircle)
                {
                    canvas.DrawNumber(centerX - r + adjustX, centerY - r + adjustY, Properties.Settings.Default.PenColor);
                }
                return PokemonOptionDrawEnum.DrawCircleOrNumber;
            }
            else if (action == ActionEnum.Ability)
            {
                var hitAbility = false;
                // An ability is replaced only when the stored or the new ability is close to an
                // _overwriteAbilities entry and the two differ; the old text is removed from
                // canvasOption first.
                for (var i = 0; i < _overwriteAbilities.Count; i++)
                {
                    if (CompareString(pokemon.Ability.Name, _overwriteAbilities[i]) <= _overwriteAbilities[i].Length / 2 || CompareString(option, _overwriteAbilities[i]) <= _overwriteAbilities[i].Length / 2)
                    {
                        if (pokemon.Ability.Name != option)
                        {
                            if (canvas.canvasOption.Children.Count > 0)
                            {
                                canvas.canvasOption.Children.Remove(pokemon.ThumbAbility);
                            }
                            pokemon.ThumbAbility = canvas.DrawText(centerX + adjustX, centerY + adjustY, option, 16, Colors.Black);
                            return PokemonOptionDrawEnum.DrawText;
                        }
                    }
                }
                if (!hitAbility)
                {
                    // Otherwise ability text is drawn only once, and a later, different reading
                    // leaves the first one in place.
                    if (pokemon.ThumbAbility == null)
                    {
                        pokemon.ThumbAbility = canvas.DrawText(centerX + adjustX, centerY + adjustY, option, 16, Colors.Black);
                        return PokemonOptionDrawEnum.DrawText;
                    }
                }
            }
            else if (action == ActionEnum.Hp)
            {
                // HP text is always replaced, so only the latest value is shown.
                if (canvas.canvasOption.Children.Count > 0)
                {
                    canvas.canvasOption.Children.Remove(pokemon.ThumbHp);
                }
                pokemon.ThumbHp = canvas.DrawText(centerX + adjustX, centerY + adjustY, option, 16, Colors.Black);
                return PokemonOptionDrawEnum.DrawText;
            }
            else if (action == ActionEnum.Item)
            {
                // An icon is added only while the member has no item. option must be a key of
                // _itemList, whose uri supplies the image, and the member's Item becomes option.
                if (pokemon.Item == "アイテムなし")
                {
                    var menuItem = new System.Windows.Controls.MenuItem();
                    var image = new Image();
                    var bitmapImage = new BitmapImage(new Uri(_itemList[option].Uri));
                    image.Source = bitmapImage;
                    menuItem.Icon = image;
                    canvas.AddItems(menuItem, centerX + r - Properties.Settings.Default.ItemSize + adjustX, centerY + r - Properties.Settings.Default.ItemSize + adjustY);
                    pokemon.Item = option;
                }
            }
            else if (action == ActionEnum.ItemLost)
            {
                // Lost-item marks are blue, sized by ItemSize, and placed at the item icon's
                // position.
                if (pokeModeEnum == PokeModeEnum.CheckCross)
                {
                    canvas.DrawCross(centerX + r - Properties.Settings.Default.ItemSize + adjustX, centerY + r - Properties.Settings.Default.ItemSize + adjustY, Colors.Blue, Properties.Settings.Default.ItemSize);
                }
                else if (pokeModeEnum == PokeModeEnum.OX)
                {
                    canvas.DrawCross(centerX + r - Properties.Settings.Default.ItemSize + adjustX, centerY + r - Properties.Settings.Default.ItemSize + adjustY, Colors.Blue, Properties.Settings.Default.ItemSize);
                }
                else if (pokeModeEnum == PokeModeEnum.CheckCircle)
                {
                    canvas.DrawCircle(centerX + r - Properties.Settings.Default.ItemSize + adjustX, centerY + r - Properties.Settings.Default.ItemSize + adjustY, Colors.Blue, Properties.Settings.Default.ItemSize);
                }
                else if (pokeModeEnum == PokeModeEnum.NumberCross)
                {
                    canvas.DrawCross(centerX + r - Properties.Settings.Default.ItemSize + adjustX, centerY + r - Properties.Settings.Default.ItemSize + adjustY, Colors.Blue, Properties.Settings.Default.ItemSize);
                }
                else if (pokeModeEnum == PokeModeEnum.NumberCircle)
                {
                    canvas.DrawCircle(centerX + r - Properties.Settings.Default.ItemSize + adjustX, centerY + r - Properties.Settings.Default.ItemSize + adjustY, Colors.Blue, Properties.Settings.Default.ItemSize);
                }
                return PokemonOptionDrawEnum.DrawCross;
            }
            return PokemonOptionDrawEnum.CanNotDraw;
        }
        /// <summary>
        /// Polls for the party screen. In full auto mode it OCRs the waiting text and needs exactly
        /// 待機中; otherwise it compares two stored pixel colors. On a hit it auto-saves the previous
        /// image and captures both canvases. In full auto mode it then reads both parties;
        /// otherwise it waits CoolTime seconds before polling again.
        /// </summary>
        private async void DispatcherTimerCapture_Tick(object sender, EventArgs e)
        {
            var ratio = Properties.Settings.Default.ScreenRectWidth / 1920;
            var isCaptureCheck = false;
            // A CoolTime interval means the previous hit started the cool-down; the first tick
            // after it returns to CaptureTime polling.
            if (_dispatcherTimerCapture.Interval == new TimeSpan(0, 0, 0, Properties.Settings.Default.CoolTime, 0))
            {
                _dispatcherTimerCapture.Interval = new TimeSpan(0, 0, 0, 0, Properties.Settings.Default.CaptureTime);
                _dispatcherTimerCapture.Start();
            }
            if (_isFullAuto)
            {
                var testWaiting = await ReadWatingTextAsync(true);
                if (testWaiting == "待機中")
                {
                    isCaptureCheck = true;
                }
            }
            else
            {
                isCaptureCheck = CaptureCheck(false);
            }
            if (isCaptureCheck)
            {
                // The timer is stopped during the delay, so no further tick starts while this one
                // awaits.
                if (Properties.Settings.Default.CaptureDelay > 0 && !_isFullAuto)
                {
                    _dispatcherTimerCapture.Stop();
                    await Task.Delay(Properties.Settings.Default.CaptureDelay);
                    _dispatcherTimerCapture.Start();
                }
                // Saves the image still on the canvas before it is replaced. _isSave is false
                // until the first capture, so the empty start-up canvas is not saved.
                if (Properties.Settings.Default.IsAutoSave && _isSave)
                {
                    SaveImage(Properties.Resources.StringEnemyParty);
                }
                _isSave = true;
                if (_isFullAuto && Properties.Settings.Default.IsPartyPositionAuto)
                {
                    // With IsPartyPositionAuto, the fixed enemy party rectangle is captured
                    // instead of the canvas's own default capture.
                    var rect = new Rect(Properties.Settings.Default.ScreenRectX + _defaultEnemyPartyRect.Left * ratio, Properties.Settings.Default.ScreenRectY + _defaultEnemyPartyRect.Top * ratio, _defaultEnemyPartyRect.Width * ratio, _defaultEnemyPartyRect.Height * ratio);
                    ppcCanvas.WindowSizeChange(rect);
                    ppcCanvas.Capture(rect);
                }
                else
                {
                    ppcCanvas.WindowSizeChange();
                    ppcCanvas.Capture();
                }
                ppcCanvas.canvasItems.Children.Clear();
                ppcCanvas.ClearInkCanvasAndOption();
                if (_myPartyWindow.Visibility == Visibility.Visible)
                {
                    if (_isFullAuto && Properties.Settings.Default.IsPartyPositionAuto)
                    {
                        var rect = new Rect(Properties.Settings.Default.ScreenRectX + _defaultMyPartyRect.Left * ratio, Properties.Settings.Default.ScreenRectY + _defaultMyPartyRect.Top * ratio, _defaultMyPartyRect.Width * ratio, _defaultMyPartyRect.Height * ratio);
                        _myPartyWindow.ppcCanvas.WindowSizeChange(rect);
                        _myPartyWindow.ppcCanvas.Capture(rect);
                    }
                    else
                    {
                        _myPartyWindow.ppcCanvas.WindowSizeChange();
                        _myPartyWindow.ppcCanvas.Capture();
                    }
                    // Item icons on the own canvas are cleared only in full auto mode; the enemy
                    // canvas's icons are always cleared above.
                    if (_isFullAuto)
                    {
                        _myPartyWindow.ppcCanvas.canvasItems.Children.Clear();
                    }
                    _myPartyWindow.ppcCanvas.ClearInkCanvasAndOption();
                }
                if (_isFullAuto)
                {
                    // The timer stays stopped after a full-auto read; BattleEnd or ButtonReset
                    // starts it again.
                    _dispatcherTimerCapture.Stop();
                    // Per-battle state is reset before the new parties are read.
                    _enemyOrder = -1;
                    _myOrder = -1;
                    _enemyName = "";
                    _fullAutoModeWindow.EnemyDataWindow.ClearDataWindow();
                    _fullAutoModeWindow.MyDataWindow.ClearDataWindow();
                    // A read still running from an earlier tick or button press is cancelled;
                    // SetPokemons checks the token before each slot.
                    if (_tokenSourceEnemyParty != null)
                    {
                        if (!_tokenSourceEnemyParty.IsCancellationRequested)
                        {
                            _tokenSourceEnemyParty.Cancel();
                        }
                    }
                    if (_tokenSourceMyParty != null)
                    {
                        if (!_tokenSourceMyParty.IsCancellationRequested)
                        {
                            _tokenSourceMyParty.Cancel();
                        }
                    }
                    try
                    {
                        // The new token sources are stored in the fields inside the using block,
                        // so Cancel calls made elsewhere can reach a running read; the fields are
                        // set to null once the reads end.
                        using (_tokenSourceEnemyParty = new CancellationTokenSource())
                        using (_tokenSourceMyParty = new CancellationTokenSource())
                        using (var enemyPartyStream = new MemoryStream())
                        using (var myPartyStream = new MemoryStream())
                        {
                            PPCCanvasToMemoryStream(ppcCanvas, enemyPartyStream);
                            var isMyImage = _myPartyWindow.ppcCanvas.imageCapture.Source != null;
                            if (isMyImage)
                            {
                                PPCCanvasToMemoryStream(_myPartyWindow.ppcCanvas, myPartyStream);
                            }
                            var enemyPokemons = _fullAutoModeWindow.EnemyDataWindow.Pokemons;
                            var myPokemons = _fullAutoModeWindow.MyDataWindow.Pokemons;
                            // Both parties are read in parallel on thread-pool threads. The own
                            // party is skipped, with result false, when its canvas has no image.
                            var enemyPartyTask = Task.Run(() => SetPokemons(_tokenSourceEnemyParty.Token, enemyPartyStream, enemyPokemons));
                            var myPartyTask = isMyImage ? Task.Run(() => SetPokemons(_tokenSourceMyParty.Token, myPartyStream, myPokemons)) : Task.FromResult(false);
                            var results = await Task.WhenAll(enemyPartyTask, myPartyTask);
                            _tokenSourceEnemyParty = null;
                            _tokenSourceMyParty = null;
                            // Name boxes are drawn before SetPokemon so that
                            // SetActivePokemonAndDrawOption can recenter them.
                            DrawTexts(ppcCanvas, enemyPokemons);
                            DrawTexts(_myPartyWindow.ppcCanvas, myPokemons);
                            // ActionEnum.None registers each member in its DataWindow combo list.
                            foreach (var enemyPokemon in enemyPokemons)
                            {
                                SetPokemon(enemyPokemon, true, ActionEnum.None, "");
                            }
                            foreach (var myPokemon in myPokemons)
                            {
                                SetPokemon(myPokemon, false, ActionEnum.None, "");
                            }
                            _isReadEnemyParty = results[0];
                            _isReadMyParty = results[1];
                            // A match on either side is enough to move on to message and result
                            // reading.
                            if (_isReadEnemyParty || _isReadMyParty)
                            {
                                _dispatcherTimerCapture.Stop();
                                _fullAutoModeWindow.AddMessage("ポケモンの画像認識停止");
                                _dispatcherTimerBattleResult.Start();
                                _fullAutoModeWindow.AddMessage("勝敗判定開始");
                                _dispatcherTimerMessage.Start();
                                _fullAutoModeWindow.AddMessage("メッセージ読み取り開始");
                                return;
                            }
                            else
                            {
                                // With no match, the capture timer stays stopped; ButtonReset
                                // starts it again.
                                _dispatcherTimerCapture.Stop();
                                _fullAutoModeWindow.AddMessage("ポケモンの画像認識失敗");
                                _fullAutoModeWindow.AddMessage("Switchの画面の位置またはサイズが合ってないかも");
                                return;
                            }
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        _tokenSourceEnemyParty = null;
                        _tokenSourceMyParty = null;
                        return;
                    }
                }
                // Manual mode: cool down for CoolTime seconds before polling again.
                _dispatcherTimerCapture.Interval = new TimeSpan(0, 0, 0, Properties.Settings.Default.CoolTime, 0);
                _dispatcherTimerCapture.Start();
            }
        }
        /// <summary>
        /// OCRs the waiting-text area, whose x, y, width and height come from Constants scaled by
        /// ratio. Returns the text with spaces removed, or "" when OCR fails or finds nothing.
        /// </summary>
        private async Task<string> ReadWatingTextAsync(bool isEnemy)
        {
            double x = Constants.MyWaitingTextX;
            double ratio = Properties.Settings.Default.ScreenRectWidth / 1920;
            double y = Properties.Settings.Default.ScreenRectY + Constants.WaitingTextY * ratio;
            double width = Constants.WaitingTextWidth * ratio;
            double height = Constants.WaitingTextHeight * ratio;
            var waitingRect = new Rect(Properties.Settings.Default.ScreenRectX + x * ratio, y, width, height);
            var waitingOcrResult = await RectToTextAsync(waitingRect);
            if (waitingOcrResult == null || waitingOcrResult.Text == "")
            {
                return "";
            }
            return waitingOcrResult.Text.Replace(" ", "");
        }
        /// <summary>
        /// Runs on a thread-pool thread. It matches each of the six slots and appends a copy of
        /// each match to pokemons, the DataWindow's list, so unmatched slots leave no entry and
        /// list indices are not slot numbers. The token is checked before each slot, and a cancel
        /// throws OperationCanceledException to the awaiting caller. Returns true when any slot
        /// matched.
        /// </summary>
        private bool SetPokemons(CancellationToken token, Stream stream, List<Pokemon> pokemons)
        {
            var isGetImage = false;
            using (var bitmap = new System.Drawing.Bitmap(stream))
            {
                for (var i = 0; i < 6; i++)
                {
                    token.ThrowIfCancellationRequested();
                    var matchingPokemon = GetMatchingPokemonSv(stream, i);
                    if (matchingPokemon != null)
                    {
                        pokemons.Add(new Pokemon(matchingPokemon));
                        isGetImage = true;
                    }
                }
            }
            return isGetImage;
        }
        /// <summary>
        /// Identifies the member in party slot i (0 to 5). Slots are stacked CutOutPokemonIconY ×
        /// ratio apart from an origin offset by PartyMargin, and a capture taller than the enemy
        /// party panel plus 20 and both margins shifts the origin 10 right and 80 down in reference
        /// pixels. The first contour that reaches a nearest dictionary entry decides the result;
        /// returns null when no contour qualifies.
        /// </summary>
        private Pokemon GetMatchingPokemonSv(Stream stream, int i)
        {
            var ratio = Properties.Settings.Default.ScreenRectWidth / 1920;
            double x = 0;
            double y = 0;
            double width = 0;
            double height = 0;
            using (var bitmap = new System.Drawing.Bitmap(stream))
            {
                // Example at ratio 1 with PartyMargin 0: a capture taller than 622 pixels uses the
                // shifted origin.
                if (bitmap.Height > (_defaultEnemyPartyRect.Height + 20) * ratio + Properties.Settings.Default.PartyMargin * 2)
                {
                    y += 80;
                    x += 10;
                }
            }
            width = Constants.CutOutPokemonIconWidth * ratio;
            height = Constants.CutOutPokemonIconHeight * ratio;
            var slotRect = new OpenCvSharp.Rect(
                (int)(x * ratio + Properties.Settings.Default.PartyMargin),
                (int)(y * ratio + i * Constants.CutOutPokemonIconY * ratio + Properties.Settings.Default.PartyMargin),
                (int)(width),
                (int)(height));
            using (var bitmap = new System.Drawing.Bitmap(stream))
            using (OpenCvSharp.Mat mat = bitmap.ToMat())
            using (var pokemonMat = mat.Clone(slotRect))
            using (var circleMat = pokemonMat.Clone())
            {
                OpenCvSharp.Cv2.ConvertScaleAbs(pokemonMat, pokemonMat, Constants.Brightness);
                OpenCvSharp.Cv2.Split(pokemonMat, out OpenCvSharp.Mat[] mats);
                // Merging only the first three channels drops alpha and leaves a three-channel
                // image.
                OpenCvSharp.Cv2.Merge(new[] { mats[0], mats[1], mats[2] }, pokemonMat);
                OpenCvSharp.Rect rect;
                // A flood fill from the top-left corner turns the background, within ±20 per
                // channel between neighbouring pixels, black.
                pokemonMat.FloodFill(new OpenCvSharp.Point(0, 0), new OpenCvSharp.Scalar(0, 0, 0), out rect, new OpenCvSharp.Scalar(20, 20, 20), new OpenCvSharp.Scalar(20, 20, 20), OpenCvSharp.FloodFillFlags.Link4);
                OpenCvSharp.Cv2.CvtColor(circleMat, circleMat, OpenCvSharp.ColorConversionCodes.RGBA2GRAY);
                // The contour search runs on the copy cloned before brightening, thresholded with
                // inversion so dark areas become foreground.
                OpenCvSharp.Cv2.Threshold(circleMat, circleMat, Constants.MatBinaryThreshold, 255, OpenCvSharp.ThresholdTypes.BinaryInv);
                OpenCvSharp.Cv2.FindContours(circleMat, out var contours, out var hierarchyIndexes, OpenCvSharp.RetrievalModes.External, OpenCvSharp.ContourApproximationModes.ApproxSimple);
                foreach (var contour in contours)
                {
                    var contourRect = OpenCvSharp.Cv2.BoundingRect(contour);
                    using (var subMat = pokemonMat.Clone(contourRect))
                    {
                        // Contours smaller than 10 pixels on either side are skipped.
                        if (subMat.Width < 10 || subMat.Height < 10)
                        {
                            continue;
                        }
                        OpenCvSharp.Cv2.Resize(subMat, subMat, new OpenCvSharp.Size(Constants.ReSizeWidth, Constants.ReSizeHeight), 0, 0, OpenCvSharp.InterpolationFlags.Area);
                        OpenCvSharp.Cv2.CvtColor(subMat, subMat, OpenCvSharp.ColorConversionCodes.RGBA2GRAY);
                        var dHash1 = Createhash(subMat);
                        var minHummingDistance = 10000;
                        Pokemon matchedPokemon = null;
                        // No distance limit applies: the nearest hash always wins, so a qualifying
                        // contour returns a member as long as some entry has a hash.
                        foreach (var pokemon in FullAutoModeWindow.PokemonDictionary.ToList())
                        {
                            var hammingDistance = CalcHammingDistance(dHash1, pokemon.Value.Hash);
                            if (hammingDistance < minHummingDistance)
                            {
                                minHummingDistance = hammingDistance;
                                matchedPokemon = pokemon.Value;
                            }
                        }
                        if (matchedPokemon != null)
                        {
                            // A copy of the shared dictionary entry gets the Rect, so the two
                            // parallel party reads never write into the same entry. The box is
                            // placed 20 (scaled) below the crop's top.
                            matchedPokemon = new Pokemon(matchedPokemon);
                            matchedPokemon.Rect = new Rect(slotRect.Left, slotRect.Top + 20 * ratio, slotRect.Width, slotRect.Height);
                            return matchedPokemon;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Difference hash: in each row, every pixel is compared with its right neighbour by
        /// channel sum, giving "1" when the left pixel is brighter. A W×H image yields H × (W - 1)
        /// characters.
        /// </summary>
        private string Createhash(OpenCvSharp.Mat mat)
        {
            string dHash = "";
            for (int y = 0; y < mat.Height; y++)
            {
                for (int x = 0; x < mat.Width - 1; x++)
                {
                    var matIndexer = new OpenCvSharp.Mat<OpenCvSharp.Vec3b>(mat).GetIndexer();
                    var leftPixel = matIndexer[y, x];
                    var rightPixel = matIndexer[y, x + 1];
                    if (leftPixel.Item0 + leftPixel.Item1 + leftPixel.Item2 > rightPixel.Item0 + rightPixel.Item1 + rightPixel.Item2)
                    {
                        dHash += "1";
                    }
                    else
                    {
                        dHash += "0";
                    }
                }
            }
            return dHash;
        }
        /// <summary>
        /// Counts positions where the two hash strings differ, over dHash1's length, so dHash2 must
        /// be at least that long. A null hash gives 1000000000, which ranks entries without a hash
        /// last.
        /// </summary>
        private int CalcHammingDistance(string dHash1, string dHash2)
        {
            if (dHash1 == null || dHash2 == null)
            {
                return 1000000000;
            }
            int distance = 0;
            for (int i = 0; i < dHash1.Length; i++)
            {
                if (dHash1[i] != dHash2[i])
                {
                    distance++;
                }
            }
            return distance;
        }
        /// <summary>
        /// Finds streamSmall inside streamBig. Both are converted to grayscale, and the template is
        /// scaled by ScreenRectWidth / 1920 and ScreenRectHeight / 1080 when the screen is not
        /// 1920×1080. Returns the rectangle of the best CCoeffNormed match, in streamBig
        /// coordinates, when its score reaches threshold; otherwise, or if anything throws, returns
        /// Rect.Empty.
        /// </summary>
        private Rect TemplateMatchingToRect(Stream streamSmall, Stream streamBig, double threshold)
        {
            try
            {
                using (var screenBitmap = new System.Drawing.Bitmap(streamBig))
                using (var targetBitmap = new System.Drawing.Bitmap(streamSmall))
                using (OpenCvSharp.Mat screenMat = screenBitmap.ToMat())
                using (OpenCvSharp.Mat targetMat = targetBitmap.ToMat())
                using (OpenCvSharp.Mat resultMat = new OpenCvSharp.Mat())
                {
                    OpenCvSharp.Cv2.CvtColor(screenMat, screenMat, OpenCvSharp.ColorConversionCodes.RGBA2GRAY);
                    OpenCvSharp.Cv2.CvtColor(targetMat, targetMat, OpenCvSharp.ColorConversionCodes.RGBA2GRAY);
                    if (Properties.Settings.Default.ScreenRectWidth != 1920 || Properties.Settings.Default.ScreenRectHeight != 1080)
                    {
                        var xRatio = Properties.Settings.Default.ScreenRectWidth / 1920;
                        var yRatio = Properties.Settings.Default.ScreenRectHeight / 1080;
                        OpenCvSharp.Cv2.Resize(targetMat, targetMat, new OpenCvSharp.Size(), xRatio, yRatio, OpenCvSharp.InterpolationFlags.Cubic);
                    }
                    OpenCvSharp.Cv2.MatchTemplate(screenMat, targetMat, resultMat, OpenCvSharp.TemplateMatchModes.CCoeffNormed, null);
                    OpenCvSharp.Cv2.MinMaxLoc(resultMat, out _, out double maxValue, out _, out OpenCvSharp.Point maxLocation);
                    if (maxValue >= threshold)
                    {
                        return new Rect(maxLocation.X, maxLocation.Y, targetMat.Width, targetMat.Height);
                    }
                }
            }
            catch
            {
            }
            return Rect.Empty;
        }
        /// <summary>
        /// Loads the stored enemy capture rectangle into the canvas and lets the user move and size
        /// a CapturePositionWindow bound to it. That window's own Left, Top, Width and Height then
        /// become the new rectangle in both the settings and the canvas.
        /// </summary>
        private void MenuEnemyPartyPosition_Click(object sender, RoutedEventArgs e)
        {
            ppcCanvas.CaptureRect.X = Properties.Settings.Default.EnemyPartyCaptureRectX;
            ppcCanvas.CaptureRect.Y = Properties.Settings.Default.EnemyPartyCaptureRectY;
            ppcCanvas.CaptureRect.Width = Properties.Settings.Default.EnemyPartyCaptureRectWidth;
            ppcCanvas.CaptureRect.Height = Properties.Settings.Default.EnemyPartyCaptureRectHeight;
            var capturePositionWindow = new CapturePositionWindow(Properties.Resources.StringEnemyPartyPosition, ppcCanvas.CaptureRect);
            capturePositionWindow.DataContext = ppcCanvas.CaptureRect;
            capturePositionWindow.ShowDialog();
            Properties.Settings.Default.EnemyPartyCaptureRectX = capturePositionWindow.Left;
            Properties.Settings.Default.EnemyPartyCaptureRectY = capturePositionWindow.Top;
            Properties.Settings.Default.EnemyPartyCaptureRectWidth = capturePositionWindow.Width;
            Properties.Settings.Default.EnemyPartyCaptureRectHeight = capturePositionWindow.Height;
            ppcCanvas.CaptureRect.X = capturePositionWindow.Left;
            ppcCanvas.CaptureRect.Y = capturePositionWindow.Top;
            ppcCanvas.CaptureRect.Width = capturePositionWindow.Width;
            ppcCanvas.CaptureRect.Height = capturePositionWindow.Height;
        }
        /// <summary>
        /// Runs after the options dialog. A reset restores the default settings, rebuilds the save
        /// folder and clears both canvases. In every case the background images are reloaded, and
        /// the capture timer is started or stopped to follow IsAutoCapture.
        /// </summary>
        private void MenuOption_Click(object sender, RoutedEventArgs e)
        {
            var optionWindow = new OptionWindow();
            optionWindow.ShowDialog();
            if (optionWindow.IsReset)
            {
                Properties.Settings.Default.Reset();
                Properties.Settings.Default.SaveFolderName = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + "PokemonPartyCaptureSv";
                LoadAllRectSettings();
                ppcCanvas.canvasItems.Children.Clear();
                ppcCanvas.imageCapture.Source = null;
                ppcCanvas.ClearInkCanvasAndOption();
                _myPartyWindow.ppcCanvas.canvasItems.Children.Clear();
                _myPartyWindow.ppcCanvas.imageCapture.Source = null;
                _myPartyWindow.ppcCanvas.ClearInkCanvasAndOption();
            }
            ppcCanvas.FileName = Properties.Settings.Default.FileNameBackImageEnemyParty;
            _myPartyWindow.ppcCanvas.FileName = Properties.Settings.Default.FileNameBackImageMyParty;
            if (Properties.Settings.Default.FileNameBackImageEnemyParty == null)
            {
                ppcCanvas.imageCapture.Source = null;
            }
            else
            {
                ppcCanvas.ChangeBackImage();
            }
            if (Properties.Settings.Default.FileNameBackImageMyParty == null)
            {
                _myPartyWindow.ppcCanvas.imageCapture.Source = null;
            }
            else
            {
                _myPartyWindow.ppcCanvas.ChangeBackImage();
            }
            if (Properties.Settings.Default.IsAutoCapture && !_dispatcherTimerCapture.IsEnabled)
            {
                _dispatcherTimerCapture.Start();
            }
            else if (!Properties.Settings.Default.IsAutoCapture && _dispatcherTimerCapture.IsEnabled)
            {
                _dispatcherTimerCapture.Stop();
            }
        }
        /// <summary>
        /// Saves the last image, the language, the window rectangles and the battle results, writes
        /// the settings, then ends the process with Environment.Exit(0), which also closes the
        /// hidden helper windows.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _httpClient.Dispose();
            if (Properties.Settings.Default.IsAutoSave && _isSave)
            {
                SaveImage(Properties.Resources.StringEnemyParty);
            }
            Properties.Settings.Default.Language = ComboBoxLanguage.SelectedValue.ToString();
            SaveAllRectSettings();
            SaveBattleResult();
            Properties.Settings.Default.Save();
            Environment.Exit(0);
        }
        /// <summary>
        /// Writes the session's results only in full auto mode and only when at least one battle
        /// was counted. The first line is the summary; for example, 2 wins in 3 battles gives 2 / 3
        /// × 100 = 66.67, rounded to 66.7. The lines from AddBattleResult follow, in a file named
        /// by FileOperation.GetTime() in the battle result folder.
        /// </summary>
        private void SaveBattleResult()
        {
            if (!_isFullAuto)
            {
                return;
            }
            var battleCount = _battleResultWindow.BattleCount;
            var battleWinCount = _battleResultWindow.BattleWinCount;
            var battleLoseCount = _battleResultWindow.BattleLoseCount;
            if (battleCount == 0)
            {
                return;
            }
            var rate = Math.Round((double)battleWinCount / battleCount * 100, 1, MidpointRounding.AwayFromZero);
            string filePath = Properties.Settings.Default.SaveFolderName + @"\" + Properties.Resources.StringBattleResult + @"\";
            filePath += FileOperation.GetTime() + ".txt";
            var resultStatus = $"{battleCount}戦, {battleWinCount}勝, {battleLoseCount}敗, 勝率{rate}%";
            using (var writer = new StreamWriter(filePath))
            {
                writer.WriteLine(resultStatus);
                foreach (var battleResult in _battleResults)
                {
                    writer.WriteLine(battleResult);
                }
            }
        }
        private void MenuMyPartyPosition_Click(object sender, RoutedEventArgs e)
        {
            _myPartyWindow.ppcCanvas.CaptureRect.X = Properties.Settings.Default.MyPartyCaptureRectX;
            _myPartyWindow.ppcCanvas.CaptureRect.Y = Properties.Settings.Default.MyPartyCaptureRectY;
            _myPartyWindow.ppcCanvas.CaptureRect.Width = Properties.Settings.Default.MyPartyCaptureRectWidth;
            _myPartyWindow.ppcCanvas.CaptureRect.Height = Properties.Settings.Default.MyPartyCaptureRectHeight;
            var capturePositionWindow = new CapturePositionWindow(Properties.Resources.StringMyPartyPosition, _myPartyWindow.ppcCanvas.CaptureRect);
            capturePositionWindow.DataContext = _myPartyWindow.ppcCanvas.CaptureRect;
            capturePositionWindow.ShowDialog();
            Properties.Settings.Default.MyPartyCaptureRectX = capturePositionWindow.Left;
            Properties.Settings.Default.MyPartyCaptureRectY = capturePositionWindow.Top;
            Properties.Settings.Default.MyPartyCaptureRectWidth = capturePositionWindow.Width;
            Properties.Settings.Default.MyPartyCaptureRectHeight = capturePositionWindow.Height;
            _myPartyWindow.ppcCanvas.CaptureRect.X = capturePositionWindow.Left;
            _myPartyWindow.ppcCanvas.CaptureRect.Y = capturePositionWindow.Top;
            _myPartyWindow.ppcCanvas.CaptureRect.Width = capturePositionWindow.Width;
            _myPartyWindow.ppcCanvas.CaptureRect.Height = capturePositionWindow.Height;
        }
        /// <summary>
        /// The canvas height is stored before closing; Window_Closing then saves the window
        /// rectangles.
        /// </summary>
        private void MenuClose_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.MainWindowRectHeight = ppcCanvas.CanvasHeight;
            this.Close();
        }
        /// <summary>
        /// Returns true only when the pixels at both stored positions exactly equal the stored
        /// enemy and own colors, alpha included. isPopUp shows the outcome in a message box; any
        /// exception is logged and gives false.
        /// </summary>
        private bool CaptureCheck(bool isPopUp)
        {
            try
            {
                var enemyColor = GetPixelColor(Properties.Settings.Default.EnemyColorPosition.X, Properties.Settings.Default.EnemyColorPosition.Y);
                var myColor = GetPixelColor(Properties.Settings.Default.MyColorPosition.X, Properties.Settings.Default.MyColorPosition.Y);
                if (enemyColor.ToArgb() == Properties.Settings.Default.EnemyColor.ToArgb() && myColor.ToArgb() == Properties.Settings.Default.MyColor.ToArgb())
                {
                    if (isPopUp)
                    {
                        MessageBox.Show(Properties.Resources.StringRead);
                    }
                    return true;
                }
                else
                {
                    if (isPopUp)
                    {
                        MessageBox.Show(Properties.Resources.StringNotRead);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
            return false;
        }
        /// <summary>
        /// Turns OCR lines into tokens and finds the member's name, the side (isEnemy), the action
        /// and an option. Word gaps wider than 2% of the screen width (38.4 pixels at 1920) become
        /// spaces, as does punctuation; alternate-name tokens are blanked, and tokens of one
        /// character or less are dropped. Fewer than two tokens gives null. Keyword tests come
        /// first, then the DecisionItem method, then CheckRankChange, then the attack fallback.
        /// Returned names have の, は and を removed everywhere in them.
        /// </summary>
        private string CutOutPokemonName(List<OcrLine> ocrLines, out bool isEnemy, out ActionEnum action, out string option)
        {
            var lineText = "";
            isEnemy = false;
            action = ActionEnum.Attack;
            option = "";

            foreach (var ocrLine in ocrLines)
            {
                // Each word is appended, and the line's last word is appended together with the
                // second-to-last; a line of one word adds nothing here.
                for (int i = 0; i < ocrLine.Words.Count - 1; i++)
                {
                    var word1 = ocrLine.Words[i];
                    var word2 = ocrLine.Words[i + 1];
                    var distance = word2.BoundingRect.Left - word1.BoundingRect.Right;
                    var threshold = Properties.Settings.Default.ScreenRectWidth * 0.02;
                    lineText += word1.Text;
                    if (distance > threshold)
                    {
                        lineText += " ";
                    }
                    if (i == ocrLine.Words.Count - 2)
                    {
                        lineText += word2.Text;
                    }
                }
                // Lines are separated by a space.
                lineText += " ";
            }
            // Only the last line's single word is recovered here.
            if (ocrLines.Last().Words.Count == 1)
            {
                lineText += ocrLines.Last().Text.Replace(" ", "");
            }
            lineText = lineText.Replace("!", " ").Replace("！", " ").Replace("/", " ").Replace("／", " ").Replace(".", " ");
            var texts = lineText.Split(' ').ToList();
            foreach (var anotherName in _anotherNamesList)
            {
                for (var i = 0; i < texts.Count; i++)
                {
                    // The limit is one below half the entry's length: a four-character entry
                    // allows one edit, a two-character entry none. Each entry blanks at most its
                    // first matching token.
                    if (CompareString(texts[i], anotherName) <= anotherName.Length / 2 - 1)
                    {
                        texts[i] = "";
                        break;
                    }
                }
            }
            // After this, every remaining token has at least two characters.
            texts.RemoveAll(text => text.Length == 1);
            texts.RemoveAll(text => text == "");
            if (texts.Count < 2)
            {
                return null;
            }
            var testPokemonName = "";
            for (int i = 0; i < texts.Count; i++)
            {
                // The branches are tested for each token in order. Only the くりだした branch breaks,
                // so a later token that matches another branch overwrites the result.
                if (texts[i] != "" && texts[i] != " ")
                {
                    if (CompareString(texts[i], "くりだした") <= "くりだした".Length / 2)
                    {
                        // The trainer name is recorded once per battle, from the first token with
                        // は removed; the capture tick clears it again.
                        if (_enemyName == "")
                        {
                            _enemyName = texts[0].Replace("は", "");
                        }
                        isEnemy = true;
                        action = ActionEnum.SentOut;
                        // The name is the second-to-last token.
                        testPokemonName = texts[texts.Count - 2];
                        break;
                    }
                    else if (CompareString(texts[i], "たおれた") < "たおれた".Length / 2)
                    {
                        // This branch was entered with "<", so "たおれた" allows only one edit, where
                        // "<=" would allow two.
                        if (CompareString(texts[0], "相手の") <= "相手の".Length / 2 || CompareString(texts[0], _enemyName) <= _enemyName.Length / 2)
                        {
                            isEnemy = true;
                        }
                        else
                        {
                            isEnemy = false;
                        }
                        action = ActionEnum.Down;
                        testPokemonName = texts[texts.Count - 2];
                    }
                    else if (CompareString(texts[i], "ゆけっ") <= "ゆけっ".Length / 2 || CompareString(texts[i], "がんばれ") <= "がんばれ".Length / 2 || CompareString(texts[i], "任せた") <= "任せた".Length / 2 || CompareString(texts[i], "まかせた") <= "まかせた".Length / 2 - 1 || CompareString(texts[i], "あとすこしだ") <= "あとすこしだ".Length / 2 || CompareString(texts[i], "チャンスだ") <= "チャンスだ".Length / 2)
                    {
                        isEnemy = false;
                        action = ActionEnum.SentOut;
                        testPokemonName = texts.Last();
                    }
                    else if (CompareString(texts[i], "引きずりだされた") <= "引きずりだされた".Length / 2 || CompareString(texts[i], "ひきずりだされた") <= "ひきずりだされた".Length / 2)
                    {
                        if (CompareString(texts[0], "相手の") <= "相手の".Length / 2 || CompareString(texts[0], _enemyName) <= _enemyName.Length / 2)
                        {
                            isEnemy = true;
                        }
                        else
                        {
                            isEnemy = false;
                        }
                        // With fewer than three tokens, this branch sets only the side.
                        if (texts.Count >= 3)
                        {
                            action = ActionEnum.SentOut;
                            testPokemonName = texts[texts.Count - 3];
                        }
                    }
                    else if (CompareString(texts[i], "イリュージョン") <= "イリュージョン".Length / 2)
                    {
                        if (CompareString(texts[0], "相手の") <= "相手の".Length / 2 || CompareString(texts[0], _enemyName) <= _enemyName.Length / 2)
                        {
                            isEnemy = true;
                        }
                        else
                        {
                            isEnemy = false;
                        }
                        if (texts.Count >= 3)
                        {
                            action = ActionEnum.SentOut;
                            testPokemonName = texts[texts.Count - 3];
                        }
                    }
                    else if (CompareString(texts.Last(), "戻れ") <= "戻れ".Length / 2)
                    {
                        // The remaining tests look at texts.Last() and texts[0], not texts[i], so
                        // a match repeats for every token that passes none of the earlier tests.
                        isEnemy = false;
                        action = ActionEnum.Change;
                        testPokemonName = texts.First();
                    }
                    else if (CompareString(texts.Last(), "引っ込めた") <= "引っ込めた".Length / 2)
                    {
                        isEnemy = true;
                        action = ActionEnum.Change;
                        testPokemonName = texts[1];
                    }
                    else if (CompareString(texts.Last(), "戻っていく") <= "戻っていく".Length / 2)
                    {
                        // Only the 相手の prefix decides the side here; the trainer name is not
                        // checked.
                        if (CompareString(texts[0], "相手の") <= "相手の".Length / 2)
                        {
                            isEnemy = true;
                            testPokemonName = texts[1];
                        }
                        else
                        {
                            isEnemy = false;
                            testPokemonName = texts[0];
                        }
                        action = ActionEnum.Change;
                    }
                }
            }
            // A keyword match returns at once; the item, rank and attack parsers are tried only
            // when no keyword gave a name.
            if (testPokemonName != null && testPokemonName != "")
            {
                return testPokemonName.Replace("の", "").Replace("は", "").Replace("を", "");
            }
            testPokemonName = DecisionItem(texts, ref isEnemy, ref action, ref option);
            if (testPokemonName != null && testPokemonName != "")
            {
                return testPokemonName.Replace("相手", "").Replace("の", "").Replace("は", "").Replace("を", "");
            }
            testPokemonName = CheckRankChange(ref isEnemy, ref action, ref option, texts);
            if (testPokemonName != null && testPokemonName != "")
            {
                return testPokemonName.Replace("相手", "").Replace("の", "").Replace("は", "").Replace("を", "");
            }
            // Attack fallback. With the 相手の prefix, the name and move are tokens 1 and 2, with a
            // trailing した cut from the move; otherwise they are tokens 0 and 1.
            if (CompareString(texts[0], "相手の") <= "相手の".Length / 2)
            {
                if (texts.Count >= 3)
                {
                    isEnemy = true;
                    action = ActionEnum.Attack;
                    testPokemonName = texts[1];
                    option = texts[2];
                    if (option.EndsWith("した"))
                    {
                        option = option.Remove(option.Length - 2);
                    }
                    return testPokemonName.Replace("相手", "").Replace("の", "").Replace("は", "").Replace("を", "");
                }
            }
            else
            {
                if (texts.Count >= 2)
                {
                    isEnemy = false;
                    action = ActionEnum.Attack;
                    testPokemonName = texts[0];
                    option = texts[1];
                    return testPokemonName.Replace("相手", "").Replace("の", "").Replace("は", "").Replace("を", "");
                }
            }
            return null;
        }
        /// <summary>
        /// Parses stat-stage messages into an option such as "防御 - 1" with action RankChange. A
        /// last token close to パワーぜんかいになった gives "攻撃 + 12". Otherwise the token after the name must
        /// be within one edit of a stat name plus が, and the last token must match 上がった or 下がった
        /// exactly, or a stronger phrase within one edit. The name token is returned even when no
        /// stat matched; "" is returned only when there are too few tokens.
        /// </summary>
        private string CheckRankChange(ref bool isEnemy, ref ActionEnum action, ref string option, List<string> newTexts)
        {
            string pokemonName;
            var offset = 0;
            if (newTexts.Count() < 2)
            {
                return "";
            }
            if (CompareString(newTexts.Last(), "パワーぜんかいになった") <= "パワーぜんかいになった".Length / 2)
            {
                if (CompareString(newTexts[0], "相手の") <= "相手の".Length / 2)
                {
                    isEnemy = true;
                    offset = 1;
                }
                else
                {
                    isEnemy = false;
                }
                pokemonName = newTexts[offset];
                action = ActionEnum.RankChange;
                option = "攻撃 + 12";
                return pokemonName;
            }
            if (CompareString(newTexts[0], "相手の") <= "相手の".Length / 2)
            {
                isEnemy = true;
                offset = 1;
            }
            else
            {
                isEnemy = false;
            }
            if (isEnemy && newTexts.Count() < 3)
            {
                return "";
            }
            pokemonName = newTexts[offset];
            var statNames = new string[] { "攻撃", "防御", "特攻", "特防", "素早さ" };
            foreach (var item in statNames)
            {
                // The stats are tried in this order, and the first match ends the search.
                if (CompareString(newTexts[1 + offset], item + "が") <= 1)
                {
                    if (CompareString(newTexts.Last(), "上がった") <= 0)
                    {
                        option = item + " + 1";
                        break;
                    }
                    else if (CompareString(newTexts.Last(), "下がった") <= 0)
                    {
                        option = item + " - 1";
                        break;
                    }
                    else if (CompareString(newTexts.Last(), "ぐーんと上がった") <= 1)
                    {
                        option = item + " + 2";
                        break;
                    }
                    else if (CompareString(newTexts.Last(), "ぐぐーんと上がった") <= 1)
                    {
                        option = item + " + 3";
                        break;
                    }
                    else if (CompareString(newTexts.Last(), "最大まで上がった") <= 1)
                    {
                        option = item + " + 12";
                        break;
                    }
                    else if (CompareString(newTexts.Last(), "がくっと下がった") <= 1)
                    {
                        option = item + " - 2";
                        break;
                    }
                    else if (CompareString(newTexts.Last(), "がくーんと下がった") <= 1)
                    {
                        option = item + " - 3";
                        break;
                    }
                }
            }
            if (option != "")
            {
                action = ActionEnum.RankChange;
            }
            return pokemonName;
        }
        /// <summary>
        /// Copies one screen pixel through a 1×1 bitmap and returns its ARGB value as a new Color.
        /// </summary>
        private DrawingColor GetPixelColor(int x, int y)
        {
            using (var bmp = new System.Drawing.Bitmap(1, 1, PixelFormat.Format32bppArgb))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.CopyFromScreen(x, y, 0, 0, new Size(1, 1));
                var drawingColor = bmp.GetPixel(0, 0);
                return DrawingColor.FromArgb(drawingColor.A, drawingColor.R, drawingColor.G, drawingColor.B);
            }
        }
        private void MenuHelpWindow_Click(object sender, RoutedEventArgs e)
        {
            var helpWindow = new HelpWindow();
            helpWindow.ShowDialog();
        }
        /// <summary>
        /// On enter, the current height becomes the canvas height and the window grows by
        /// HiddenControlGrid to show the controls; on leave, the window shrinks back to that stored
        /// height.
        /// </summary>
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            ppcCanvas.CanvasHeight = this.Height;
            this.Height = ppcCanvas.CanvasHeight + Constants.HiddenControlGrid;
            ppcCanvas.hiddenControlGrid.Visibility = Visibility.Visible;
            hiddenMenuGrid.Visibility = Visibility.Visible;
        }
        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Height = ppcCanvas.CanvasHeight;
            ppcCanvas.hiddenControlGrid.Visibility = Visibility.Hidden;
            hiddenMenuGrid.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Shrinks both windows to their canvas heights and hides the control grids before
        /// rendering, so the saved bitmaps contain only the canvases. With IsPictureMix, the enemy
        /// image is saved alone while the own-party window is hidden, or combined with the own
        /// image when that window is visible; otherwise windowName picks which image is saved.
        /// </summary>
        public void SaveImage(string windowName)
        {
            Height = ppcCanvas.CanvasHeight;
            hiddenMenuGrid.Visibility = Visibility.Hidden;
            _myPartyWindow.Height = _myPartyWindow.ppcCanvas.CanvasHeight;
            _myPartyWindow.ppcCanvas.hiddenControlGrid.Visibility = Visibility.Hidden;
            var enemyPartyBitmap = FileOperation.GridToBitmap(ppcCanvas.gridMain);
            var myPartyBitmap = FileOperation.GridToBitmap(_myPartyWindow.ppcCanvas.gridMain);
            if (Properties.Settings.Default.IsPictureMix)
            {
                if (_myPartyWindow.Visibility == Visibility.Hidden)
                {
                    var filePath = FileOperation.GetFullPath(Properties.Resources.StringEnemyParty);
                    FileOperation.SaveImage(enemyPartyBitmap, filePath);
                }
                else
                {
                    var filePath = FileOperation.GetFullPath(Properties.Resources.StringEnemyParty);
                    FileOperation.SaveImage(enemyPartyBitmap, myPartyBitmap, filePath);
                }
            }
            else
            {
                if (windowName == Properties.Resources.StringEnemyParty)
                {
                    var filePath = FileOperation.GetFullPath(Properties.Resources.StringEnemyParty);
                    FileOperation.SaveImage(enemyPartyBitmap, filePath);
                }
                else
                {
                    var filePath = FileOperation.GetFullPath(Properties.Resources.StringMyParty);
                    FileOperation.SaveImage(myPartyBitmap, filePath);
                }
            }
        }
        /// <summary>
        /// Only informs the user. Window_Closing writes the selection to Language, and the
        /// constructor applies it at the next start. Re-selecting the current language shows
        /// nothing.
        /// </summary>
        private void ComboBoxLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (Properties.Settings.Default.Language == comboBox.SelectedValue.ToString())
            {
                return;
            }
            MessageBox.Show("次回起動時から有効になります\nIt will become effective from the next startup");
        }
        /// <summary>
        /// Starts a global mouse hook. The next left click anywhere records the cursor position and
        /// that pixel's color for the enemy side, and Escape in this window cancels the pick.
        /// </summary>
        private void MenuEnemyColorPosition_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(Properties.Resources.StringEnemyColorPositionClick);
            _isRgbClickEnemy = true;
            _mouseHookedEventHandler = MouseHookedEventHandler;
            _mouseHook = new MouseHook(_mouseHookedEventHandler);
            KeyUp += Window_KeyUp;
        }
        /// <summary>
        /// Escape ends the pick only while a hook exists: the handler and the KeyUp subscription
        /// are removed and the hook field is cleared.
        /// </summary>
        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                if (_mouseHook != null)
                {
                    _mouseHookedEventHandler -= MouseHookedEventHandler;
                    _mouseHook = null;
                    KeyUp -= Window_KeyUp;
                    MessageBox.Show(Properties.Resources.StringCancel);
                }
            }
        }
        /// <summary>
        /// On the first left-button press the hook is torn down before anything else, so only one
        /// click is recorded. The position and color go to the side chosen by _isRgbClickEnemy.
        /// </summary>
        private void MouseHookedEventHandler(object obj, MouseHookedEventArgs args)
        {
            if (args.Message == MouseMessage.LDown)
            {
                if (_mouseHook != null)
                {
                    _mouseHookedEventHandler -= MouseHookedEventHandler;
                    _mouseHook = null;
                    KeyUp -= Window_KeyUp;
                    Point point = System.Windows.Forms.Cursor.Position;
                    if (_isRgbClickEnemy)
                    {
                        Properties.Settings.Default.EnemyColorPosition = point;
                        Properties.Settings.Default.EnemyColor = GetPixelColor(Properties.Settings.Default.EnemyColorPosition.X, Properties.Settings.Default.EnemyColorPosition.Y);
                    }
                    else
                    {
                        Properties.Settings.Default.MyColorPosition = point;
                        Properties.Settings.Default.MyColor = GetPixelColor(Properties.Settings.Default.MyColorPosition.X, Properties.Settings.Default.MyColorPosition.Y);
                    }
                    MessageBox.Show(Properties.Resources.StringGotColor);
                }
            }
        }
        private void MenuMyColorPosition_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(Properties.Resources.StringMyColorPositionClick);
            _isRgbClickEnemy = false;
            _mouseHookedEventHandler = MouseHookedEventHandler;
            _mouseHook = new MouseHook(_mouseHookedEventHandler);
            KeyUp += Window_KeyUp;
        }
        /// <summary>
        /// Reads the latest version string from StringAppUrl + "latest" and compares it with the
        /// file version for exact equality, so any difference offers the update. Accepting starts
        /// the updater with the URL, the app name and the current version, then closes this window.
        /// Errors are written to the console.
        /// </summary>
        private void MenuUpdateCheck_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var latestVersion = "";
                using (var webClient = new System.Net.WebClient())
                using (var versionStream = webClient.OpenRead(Properties.Resources.StringAppUrl + "latest"))
                {
                    latestVersion = new StreamReader(versionStream, Encoding.GetEncoding(51932)).ReadToEnd();
                }
                var currentVersion = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;
                if (latestVersion != currentVersion)
                {
                    if (MessageBox.Show(Properties.Resources.StringUpdateAvailable, "Update", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        Process.Start(Constants.UpdaterName, Properties.Resources.StringAppUrl + " " + Properties.Resources.StringAppName + " " + currentVersion);
                        this.Close();
                    }
                }
                else
                {
                    MessageBox.Show(Properties.Resources.StringNoUpdate);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// Decodes the image stream into a Bgra8 SoftwareBitmap with premultiplied alpha, which is
        /// handed to OcrEngine.
        /// </summary>
        private async Task<SoftwareBitmap> LoadImageAsync(IRandomAccessStream stream)
        {
            var decoder = await BitmapDecoder.CreateAsync(stream);
            return await decoder.GetSoftwareBitmapAsync(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied);
        }
        /// <summary>
        /// Counts the battle (a draw counts only toward BattleCount), logs the result, appends the
        /// member lines, labels the canvas and restarts the capture timer at CaptureTime. The
        /// message timer keeps running, but its tick returns while the capture timer is enabled.
        /// </summary>
        private void BattleEnd(BattleEndTypeEnum battleEndType)
        {
            _fullAutoModeWindow.ClearPokemonNameAndMessage();
            _battleResultWindow.BattleCount++;
            if (battleEndType == BattleEndTypeEnum.Win)
            {
                _battleResultWindow.BattleWinCount++;
                _fullAutoModeWindow.AddMessage("WIN");
            }
            else if (battleEndType == BattleEndTypeEnum.Lose)
            {
                _battleResultWindow.BattleLoseCount++;
                _fullAutoModeWindow.AddMessage("LOSE");
            }
            else if (battleEndType == BattleEndTypeEnum.Draw)
            {
                _fullAutoModeWindow.AddMessage("DRAW");
            }
            AddBattleResult();
            DrawCanvasBattleResult(battleEndType);
            _dispatcherTimerCapture.Interval = new TimeSpan(0, 0, 0, 0, Properties.Settings.Default.CaptureTime);
            _dispatcherTimerCapture.Start();
            _fullAutoModeWindow.AddMessage("ポケモン画像認識開始");
        }
        /// <summary>
        /// Builds one line per member with at least two names: own members first as 自分n, then enemy
        /// members as 相手n. Each line holds Names[1], then 選出順 with Order + 1 (or 非選出 when Order is
        /// negative), then the item (なし when empty); an Order of 0 prints 選出順1. The battle number
        /// heads the block.
        /// </summary>
        private void AddBattleResult()
        {
            var results = new List<string>();
            string result;
            var enemyPokemons = _fullAutoModeWindow.EnemyDataWindow.Pokemons;
            var myPokemons = _fullAutoModeWindow.MyDataWindow.Pokemons;
            for (var i = 0; i < myPokemons.Count; i++)
            {
                if (myPokemons[i] != null)
                {
                    if (myPokemons[i].Names.Count >= 2)
                    {
                        result = $"自分{(i + 1)}";
                        result += ("," + myPokemons[i].Names[1]);
                        if (myPokemons[i].Order >= 0)
                        {
                            result += $",選出順{myPokemons[i].Order + 1}";
                        }
                        else
                        {
                            result += $",非選出";
                        }
                        if (myPokemons[i].Item != "")
                        {
                            result += ("," + myPokemons[i].Item);
                        }
                        else
                        {
                            result += $",なし";
                        }
                        results.Add(result);
                    }
                }
            }
            for (var i = 0; i < enemyPokemons.Count; i++)
            {
                if (enemyPokemons[i] != null)
                {
                    if (enemyPokemons[i].Names.Count >= 2)
                    {
                        result = $"相手{(i + 1)}";
                        // Enemy lines put a space after the first comma; own lines do not.
                        result += (", " + enemyPokemons[i].Names[1]);
                        if (enemyPokemons[i].Order >= 0)
                        {
                            result += $",選出順{enemyPokemons[i].Order + 1}";
                        }
                        else
                        {
                            result += $",非選出";
                        }
                        if (enemyPokemons[i].Item != "")
                        {
                            result += ("," + enemyPokemons[i].Item);
                        }
                        else
                        {
                            result += $",なし";
                        }
                        results.Add(result);
                    }
                }
            }
            _battleResults.Add($"{_battleResultWindow.BattleCount}戦目");
            foreach (var battleResult in results)
            {
                _battleResults.Add(battleResult);
            }
        }
        /// <summary>
        /// Encodes the canvas's captured image as PNG into memoryStream, leaving Position at the
        /// end. The image source must be a BitmapSource.
        /// </summary>
        private MemoryStream PPCCanvasToMemoryStream(PPCCanvas canvas, MemoryStream memoryStream)
        {
            var bitmapSource = canvas.imageCapture.Source as BitmapSource;
            var pngBitmapEncoder = new PngBitmapEncoder();
            pngBitmapEncoder.Frames.Add(BitmapFrame.Create(bitmapSource));
            pngBitmapEncoder.Save(memoryStream);
            return memoryStream;
        }
        /// <summary>
        /// Each list index becomes the Tag of that member's name box, which OnDrawTextKeyUp uses to
        /// find the member again.
        /// </summary>
        private void DrawTexts(PPCCanvas canvas, List<Pokemon> pokemons)
        {
            for (var i = 0; i < pokemons.Count; i++)
            {
                var pokemon = pokemons[i];
                DrawText(pokemon, canvas, i);
            }
        }
        /// <summary>
        /// Adds an editable name box for a member when names are loaded and IsDrawPokemonName is
        /// on. The box starts at the canvas's left edge, FontSize / 2 + 8 above the member's box,
        /// and SetActivePokemonAndDrawOption centers it later.
        /// </summary>
        private void DrawText(Pokemon pokemon, PPCCanvas canvas, int index)
        {
            if (pokemon.Names.Count > 0 && Properties.Settings.Default.IsDrawPokemonName)
            {
                var textBox = new TextBox
                {
                    FontSize = 16,
                    Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black),
                    Text = pokemon.Name,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    FontFamily = new System.Windows.Media.FontFamily("Yu Gothic UI"),
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Tag = index,
                };
                textBox.KeyUp += OnDrawTextKeyUp;
                textBox.LostKeyboardFocus += (s, e) => TextBoxUndoFirst((TextBox)s);
                // SelectAll is queued on the dispatcher so it runs after the mouse press has been
                // handled and the caret placed.
                textBox.PreviewMouseLeftButtonDown += (s, e) =>
                {
                    ((TextBox)s).Dispatcher.InvokeAsync(() =>
                    {
                        Task.Delay(0);
                        ((TextBox)s).SelectAll();
                    });
                };
                canvas.canvasOption.Children.Add(textBox);
                pokemon.TextBoxName = textBox;
                Canvas.SetLeft(textBox, 0);
                Canvas.SetTop(textBox, pokemon.Rect.Top - textBox.FontSize / 2 - 8);
            }

        }
        /// <summary>
        /// Undoes repeatedly until an Undo leaves the text unchanged, which reaches the oldest
        /// state on the undo stack.
        /// </summary>
        private void TextBoxUndoFirst(TextBox textBox)
        {
            string previousText;
            do
            {
                previousText = textBox.Text;
                textBox.Undo();
            }
            while (textBox.Text != previousText);
        }
        /// <summary>
        /// Enter replaces the member at the box's index with the pokemon named, keeping its screen
        /// box. The side is the enemy's when the box sits in this window. An unknown name
        /// reverts the text.
        /// </summary>
        private void OnDrawTextKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            var textBox = sender as TextBox;
            if (e.Key == System.Windows.Input.Key.Return)
            {
                var pokemon = FullAutoModeWindow.GetPokemon(textBox.Text);
                if (pokemon != null)
                {
                    var parent = Window.GetWindow(textBox);
                    DataWindow dataWindow;
                    if (parent == this)
                    {
                        dataWindow = _fullAutoModeWindow.EnemyDataWindow;
                    }
                    else
                    {
                        dataWindow = _fullAutoModeWindow.MyDataWindow;
                    }
                    var pokemons = dataWindow.Pokemons;
                    for (var i = 0; i < pokemons.Count(); i++)
                    {
                        // The Tag is the list index set by DrawTexts.
                        if ((int)textBox.Tag == i)
                        {
                            // The new member takes over the screen box of the member it replaces.
                            pokemon.Rect.X = pokemons[i].Rect.X;
                            pokemon.Rect.Y = pokemons[i].Rect.Y;
                            pokemon.Rect.Width = pokemons[i].Rect.Width;
                            pokemon.Rect.Height = pokemons[i].Rect.Height;
                            var ppcCanvas = (PPCCanvas)parent.FindName("ppcCanvas");
                            ppcCanvas.canvasOption.Children.Remove(textBox);
                            dataWindow.RemovePokemon(i, pokemon.Id);
                            // Inserting at i keeps the member at the position its Tag names.
                            pokemons.Insert(i, pokemon);
                            DrawText(pokemon, ppcCanvas, i);
                            dataWindow.AddComboBoxPokemons(pokemon.Id, i);
                            dataWindow.SetDataWindow(pokemon.Id);
                            dataWindow.Focus();
                            break;
                        }
                    }
                }
                else
                {
                    TextBoxUndoFirst(textBox);
                }
            }
        }
        /// <summary>
        /// Applies the stored window positions and sizes and both capture rectangles; called at
        /// start-up and after a settings reset.
        /// </summary>
        private void LoadAllRectSettings()
        {
            Left = Properties.Settings.Default.MainWindowRectX;
            Top = Properties.Settings.Default.MainWindowRectY;
            Width = Properties.Settings.Default.MainWindowRectWidth;
            Height = Properties.Settings.Default.MainWindowRectHeight;
            _myPartyWindow.Left = Properties.Settings.Default.MyPartyWindowRectX;
            _myPartyWindow.Top = Properties.Settings.Default.MyPartyWindowRectY;
            _myPartyWindow.Width = Properties.Settings.Default.MyPartyWindowRectWidth;
            _myPartyWindow.Height = Properties.Settings.Default.MyPartyWindowRectHeight;
            ppcCanvas.CaptureRect.X = Properties.Settings.Default.EnemyPartyCaptureRectX;
            ppcCanvas.CaptureRect.Y = Properties.Settings.Default.EnemyPartyCaptureRectY;
            ppcCanvas.CaptureRect.Width = Properties.Settings.Default.EnemyPartyCaptureRectWidth;
            ppcCanvas.CaptureRect.Height = Properties.Settings.Default.EnemyPartyCaptureRectHeight;
            _myPartyWindow.ppcCanvas.CaptureRect.X = Properties.Settings.Default.MyPartyCaptureRectX;
            _myPartyWindow.ppcCanvas.CaptureRect.Y = Properties.Settings.Default.MyPartyCaptureRectY;
            _myPartyWindow.ppcCanvas.CaptureRect.Width = Properties.Settings.Default.MyPartyCaptureRectWidth;
            _myPartyWindow.ppcCanvas.CaptureRect.Height = Properties.Settings.Default.MyPartyCaptureRectHeight;
            _myPartyWindow.ppcCanvas.CaptureRect.X = Properties.Settings.Default.MyPartyCaptureRectX;
            _myPartyWindow.ppcCanvas.CaptureRect.Y = Properties.Settings.Default.MyPartyCaptureRectY;
            _myPartyWindow.ppcCanvas.CaptureRect.Width = Properties.Settings.Default.MyPartyCaptureRectWidth;
            _myPartyWindow.ppcCanvas.CaptureRect.Height = Properties.Settings.Default.MyPartyCaptureRectHeight;
        }
        /// <summary>
        /// Copies the current window bounds and capture rectangles into settings; Window_Closing
        /// saves them afterwards.
        /// </summary>
        private void SaveAllRectSettings()
        {
            Properties.Settings.Default.MainWindowRectX = Left;
            Properties.Settings.Default.MainWindowRectY = Top;
            Properties.Settings.Default.MainWindowRectWidth = Width;
            Properties.Settings.Default.MainWindowRectHeight = Height;
            Properties.Settings.Default.MyPartyWindowRectX = _myPartyWindow.Left;
            Properties.Settings.Default.MyPartyWindowRectY = _myPartyWindow.Top;
            Properties.Settings.Default.MyPartyWindowRectWidth = _myPartyWindow.Width;
            Properties.Settings.Default.MyPartyWindowRectHeight = _myPartyWindow.Height;
            Properties.Settings.Default.EnemyPartyCaptureRectX = ppcCanvas.CaptureRect.Left;
            Properties.Settings.Default.EnemyPartyCaptureRectY = ppcCanvas.CaptureRect.Top;
            Properties.Settings.Default.EnemyPartyCaptureRectWidth = ppcCanvas.CaptureRect.Width;
            Properties.Settings.Default.EnemyPartyCaptureRectHeight = ppcCanvas.CaptureRect.Height;
            Properties.Settings.Default.MyPartyCaptureRectX = _myPartyWindow.ppcCanvas.CaptureRect.Left;
            Properties.Settings.Default.MyPartyCaptureRectY = _myPartyWindow.ppcCanvas.CaptureRect.Top;
            Properties.Settings.Default.MyPartyCaptureRectWidth = _myPartyWindow.ppcCanvas.CaptureRect.Width;
            Properties.Settings.Default.MyPartyCaptureRectHeight = _myPartyWindow.ppcCanvas.CaptureRect.Height;
            if (_battleResultWindow != null)
            {
                Properties.Settings.Default.BattleResultWindowRectX = _battleResultWindow.Left;
                Properties.Settings.Default.BattleResultWindowRectY = _battleResultWindow.Top;
                Properties.Settings.Default.BattleResultWindowRectWidth = _battleResultWindow.Width;
                Properties.Settings.Default.BattleResultWindowRectHeight = _battleResultWindow.Height;
            }
            if (_fullAutoModeWindow != null)
            {
                Properties.Settings.Default.FullAutoWindowRectX = _fullAutoModeWindow.Left;
                Properties.Settings.Default.FullAutoWindowRectY = _fullAutoModeWindow.Top;
            }
            if (_fullAutoModeWindow.EnemyDataWindow != null)
            {
                Properties.Settings.Default.EnemyDataWindowRectX = _fullAutoModeWindow.EnemyDataWindow.Left;
                Properties.Settings.Default.EnemyDataWindowRectY = _fullAutoModeWindow.EnemyDataWindow.Top;
            }
            if (_fullAutoModeWindow.MyDataWindow != null)
            {
                Properties.Settings.Default.MyDataWindowRectX = _fullAutoModeWindow.MyDataWindow.Left;
                Properties.Settings.Default.MyDataWindowRectY = _fullAutoModeWindow.MyDataWindow.Top;
            }
        }
        /// <summary>
        /// Applies a message's effects to the Pokemon currently shown in the side's DataWindow, not
        /// to the pokemon argument; nothing happens when that window shows none. It handles stat
        /// changes, rank resets on a switch, the down and switch flags, the last move, items and
        /// ステラ move-type tracking.
        /// </summary>
        private void AfterAction(Pokemon pokemon, Move move, bool isEnemy, ActionEnum action, string option)
        {
            DataWindow dataWindow;
            if (isEnemy)
            {
                dataWindow = _fullAutoModeWindow.EnemyDataWindow;
            }
            else
            {
                dataWindow = _fullAutoModeWindow.MyDataWindow;
            }
            if (dataWindow.Pokemon == null)
            {
                return;
            }
            if (action == ActionEnum.RankChange)
            {
                // "防御 - 1" splits into 防御, - and 1, so ScrollBarB is lowered by 1; the rank names
                // and scroll bars are in the same order.
                var splitOption = option.Split(' ');
                var rankNames = new string[] { "攻撃", "防御", "特攻", "特防", "素早さ" };
                var scrollBars = new ScrollBar[]
                {
                    dataWindow.ScrollBarA,
                    dataWindow.ScrollBarB,
                    dataWindow.ScrollBarC,
                    dataWindow.ScrollBarD,
                    dataWindow.ScrollBarS
                };
                for (var i = 0; i < rankNames.Count(); i++)
                {
                    if (splitOption[0] == rankNames[i])
                    {
                        if (splitOption[1] == "+")
                        {
                            // A rank change is applied only when _isReadMessage, still holding the
                            // previous tick's result, is false; applying one sets it to true.
                            if (_isReadMessage == true)
                            {
                                break;
                            }
                            scrollBars[i].Value += int.Parse(splitOption[2]);
                            _isReadMessage = true;
                        }
                        else
                        {
                            if (_isReadMessage == true)
                            {
                                break;
                            }
                            scrollBars[i].Value -= int.Parse(splitOption[2]);
                            _isReadMessage = true;
                        }
                        break;
                    }
                }
            }
            if (action == ActionEnum.Change)
            {
                // A switch resets the stat ranks of every member on that side, unless the last
                // move was バトンタッチ.
                if (dataWindow.Pokemon.Condition.PreviewTurnsMove != null)
                {
                    if (dataWindow.Pokemon.Condition.PreviewTurnsMove.Name != "バトンタッチ")
                    {
                        foreach (var localPokemon in dataWindow.Pokemons)
                        {
                            localPokemon.Condition.RankA = 0;
                            localPokemon.Condition.RankB = 0;
                            localPokemon.Condition.RankC = 0;
                            localPokemon.Condition.RankD = 0;
                            localPokemon.Condition.RankS = 0;
                        }
                    }
                }
            }
            if (action == ActionEnum.Down)
            {
                dataWindow.Pokemon.Condition.IsDownNow = true;
                dataWindow.Pokemon.Condition.PreviewTurnsMove = null;
            }
            else if (action == ActionEnum.Change)
            {
                dataWindow.Pokemon.Condition.IsChangeNow = true;
                dataWindow.Pokemon.Condition.PreviewTurnsMove = null;
            }
            else if (action == ActionEnum.Attack)
            {
                dataWindow.Pokemon.Condition.IsDownNow = false;
                dataWindow.Pokemon.Condition.IsChangeNow = false;
                // The move becomes PreviewTurnsMove, which the バトンタッチ check above reads on the
                // next switch.
                dataWindow.Pokemon.Condition.PreviewTurnsMove = move;
            }
            else if (action == ActionEnum.Item && option != "")
            {
                dataWindow.ComboBoxItem.SelectedValue = option;
            }
            // For the ステラ terastal type, each recorded move's type is added to UseTypeForTerastal.
            if (dataWindow.Pokemon.Condition.TerastalType == "ステラ" && move != null)
            {
                dataWindow.Pokemon.Condition.UseTypeForTerastal.Add(move.Type);
            }
        }
        /// <summary>
        /// Measures a side's HP gauge as a percentage, returning -1 before that side has sent
        /// anything out. A one-pixel row of the gauge is captured, and a flood fill from x = 2,
        /// with tolerance 20 between neighbours, counts the connected run of similar pixels. At
        /// least 5 such pixels give pixels / width × 100; for example, 139 of 278 gives 50. Fewer
        /// than 5 give -1.
        /// </summary>
        private double GetHp(bool isEnemy)
        {
            double result = -1;
            Rect rect;
            var ratio = Properties.Settings.Default.ScreenRectWidth / 1920;
            if (isEnemy)
            {
                if (_enemyOrder < 0)
                {
                    return -1;
                }
                rect = new Rect(Properties.Settings.Default.ScreenRectX + _defaultEnemyHpGaugeRect.Left * ratio, Properties.Settings.Default.ScreenRectY + _defaultEnemyHpGaugeRect.Top * ratio, _defaultEnemyHpGaugeRect.Width * ratio, 1);
            }
            else
            {
                if (_myOrder < 0)
                {
                    return -1;
                }
                rect = new Rect(Properties.Settings.Default.ScreenRectX + _defaultMyHpGaugeRect.Left * ratio, Properties.Settings.Default.ScreenRectY + _defaultMyHpGaugeRect.Top * ratio, _defaultMyHpGaugeRect.Width * ratio, 1);
            }
            using (var bitmap = new System.Drawing.Bitmap((int)rect.Width, (int)rect.Height, PixelFormat.Format32bppRgb))
            {
                CopyFromScreen(bitmap, rect);
                using (OpenCvSharp.Mat mat = bitmap.ToMat())
                {
                    var pixels = mat.FloodFill(new OpenCvSharp.Point(2, 0), new OpenCvSharp.Scalar(255, 255, 255), out _, new OpenCvSharp.Scalar(20, 20, 20), new OpenCvSharp.Scalar(20, 20, 20), OpenCvSharp.FloodFillFlags.Link4);
                    if (pixels >= 5)
                    {
                        result = (double)pixels / bitmap.Width * 100;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the first move, in MoveDictionary enumeration order, within half its name's
        /// length of the text, and logs the text. Returns null when no move is close enough or the
        /// text is empty.
        /// </summary>
        private Move DecisionMove(string testMoveName)
        {
            Move resultMove = null;
            foreach (var move in FullAutoModeWindow.MoveDictionary.Values)
            {
                if (CompareString(move.Name, testMoveName) <= move.Name.Length / 2)
                {
                    resultMove = move;
                    _fullAutoModeWindow.AddMessage(testMoveName);
                    break;
                }
            }
            return resultMove;
        }
        /// <summary>
        /// Manual enemy capture. In full auto mode it also cancels any running enemy read, resets
        /// the enemy order and trainer name, re-reads the six slots in the background and draws
        /// their name boxes.
        /// </summary>
        private async void Button_Capture1_Click(object obj, RoutedEventArgs args)
        {
            _isSave = true;
            ppcCanvas.canvasItems.Children.Clear();
            if (_isFullAuto && Properties.Settings.Default.IsPartyPositionAuto)
            {
                var ratio = Properties.Settings.Default.ScreenRectWidth / 1920;
                Rect rect = new Rect
                {
                    X = Properties.Settings.Default.ScreenRectX + _defaultEnemyPartyRect.Left * ratio,
                    Y = Properties.Settings.Default.ScreenRectY + _defaultEnemyPartyRect.Top * ratio,
                    Width = _defaultEnemyPartyRect.Width * ratio,
                    Height = _defaultEnemyPartyRect.Height * ratio
                };
                ppcCanvas.WindowSizeChange(rect);
                ppcCanvas.Capture(rect);
            }
            else
            {
                ppcCanvas.WindowSizeChange();
                ppcCanvas.Capture();
            }
            if (_isFullAuto)
            {
                _enemyOrder = -1;
                _enemyName = "";
                if (_tokenSourceEnemyParty != null)
                {
                    _tokenSourceEnemyParty.Cancel();
                }
                try
                {
                    using (_tokenSourceEnemyParty = new CancellationTokenSource())
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        PPCCanvasToMemoryStream(ppcCanvas, memoryStream);
                        var pokemons = _fullAutoModeWindow.EnemyDataWindow.Pokemons;

                        _isReadEnemyParty = await Task.Run(() => SetPokemons(_tokenSourceEnemyParty.Token, memoryStream, pokemons));
                        DrawTexts(ppcCanvas, _fullAutoModeWindow.EnemyDataWindow.Pokemons);
                    }
                    _tokenSourceEnemyParty = null;
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }
        /// <summary>
        /// Own-party counterpart of Button_Capture1_Click. It captures only while MyPartyWindow is
        /// visible, and in full auto mode it reads the party whenever that canvas holds an image.
        /// </summary>
        private async void Button_Capture2_Click(object obj, RoutedEventArgs args)
        {
            _isSave = true;
            if (_myPartyWindow.Visibility == Visibility.Visible)
            {
                if (_isFullAuto && Properties.Settings.Default.IsPartyPositionAuto)
                {
                    var ratio = Properties.Settings.Default.ScreenRectWidth / 1920;
                    var rect = new Rect
                    {
                        X = Properties.Settings.Default.ScreenRectX + _defaultMyPartyRect.Left * ratio,
                        Y = Properties.Settings.Default.ScreenRectY + _defaultMyPartyRect.Top * ratio,
                        Width = _defaultMyPartyRect.Width * ratio,
                        Height = _defaultMyPartyRect.Height * ratio
                    };
                    _myPartyWindow.ppcCanvas.WindowSizeChange(rect);
                    _myPartyWindow.ppcCanvas.Capture(rect);
                }
                else
                {
                    _myPartyWindow.ppcCanvas.WindowSizeChange();
                    _myPartyWindow.ppcCanvas.Capture();
                }
                if (_isFullAuto)
                {
                    _myPartyWindow.ppcCanvas.canvasItems.Children.Clear();
                }
                _myPartyWindow.ppcCanvas.ClearInkCanvasAndOption();
            }
            if (_isFullAuto && _myPartyWindow.ppcCanvas.imageCapture.Source != null)
            {
                _myOrder = -1;
                if (_tokenSourceMyParty != null)
                {
                    _tokenSourceMyParty.Cancel();
                }
                try
                {
                    using (_tokenSourceMyParty = new CancellationTokenSource())
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        PPCCanvasToMemoryStream(_myPartyWindow.ppcCanvas, memoryStream);
                        var pokemons = _fullAutoModeWindow.MyDataWindow.Pokemons;
                        _isReadMyParty = await Task.Run(() => SetPokemons(_tokenSourceMyParty.Token, memoryStream, pokemons));
                        DrawTexts(_myPartyWindow.ppcCanvas, _fullAutoModeWindow.MyDataWindow.Pokemons);
                    }
                    _tokenSourceMyParty = null;
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }
        private void Button_SaveImage1_Click(object obj, RoutedEventArgs args)
        {
            SaveImage(Properties.Resources.StringEnemyParty);
        }
        private void Button_SaveImage2_Click(object obj, RoutedEventArgs args)
        {
            SaveImage(Properties.Resources.StringMyParty);
        }
        /// <summary>
        /// Full auto mode starts once the window has rendered; the resources load in the
        /// background.
        /// </summary>
        private async void Window_ContentRendered(object sender, EventArgs e)
        {
            await OpenFullAutoModeWindow();
        }
        /// <summary>
        /// Stops all three timers and restarts party polling at CaptureTime; this is how polling
        /// resumes after a failed party read.
        /// </summary>
        private void ButtonReset_Click(object obj, RoutedEventArgs args)
        {
            _fullAutoModeWindow.AddMessage("リセットしました");
            _dispatcherTimerMessage.Stop();
            _dispatcherTimerBattleResult.Stop();
            _dispatcherTimerCapture.Stop();
            _dispatcherTimerCapture.Interval = new TimeSpan(0, 0, 0, 0, Properties.Settings.Default.CaptureTime);
            _dispatcherTimerCapture.Start();
            _fullAutoModeWindow.AddMessage("ポケモンの画像認識開始");
        }
    }
}
