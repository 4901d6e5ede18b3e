/*
 * Loads species, move, item, ability and form tables from embedded CSV and JSON resources into
 * static lookups, keeps two newest-first lists of read Pokémon names and battle messages, and
 * computes damage ranges for the moves shown in two DataWindow instances. The constructor fills
 * the tables in a fixed order, because LoadPokesRateJson resolves move, item, form and ability ids
 * against tables loaded before it and attaches them to entries made by LoadStatsCsv.
 * Window_ContentRendered creates the enemy and own DataWindow. GetDamage reads the current
 * Pokémon, stats and ranks from them and works through power, attack, defense and final modifier
 * stages in 4096-based fixed point. SetPokemonMovesDamage formats each result and hands it back to
 * its window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Resources;
using Csv;
using Newtonsoft.Json.Linq;

namespace PokemonPartyCaptureSv
{
    public partial class FullAutoModeWindow : Window
    {
        // ポケモン名を管理するリスト
        public ObservableCollection<string> ReadPokemonNames = new ObservableCollection<string>();

        // メッセージを管理するリスト
        public ObservableCollection<string> Messages = new ObservableCollection<string>();

        // 図鑑Noとポケモン情報を管理するディクショナリ
        public static readonly Dictionary<string, Pokemon> PokemonDictionary = new Dictionary<string, Pokemon>();

        // 種族値読み取りウィンドウ
        public DataWindow EnemyDataWindow = null;
        /// <summary>
        /// Both data windows stay null until Window_ContentRendered creates them; GetDamage and
        /// SetPokemonMovesDamage read their Pokemon without first checking the windows themselves,
        /// so those methods must not run before the first render.
        /// </summary>
        public DataWindow MyDataWindow = null;

        // 特性
        private static readonly Dictionary<string, Ability> _abilitieDictionary = new Dictionary<string, Ability>();
        //Move dictionary
        public static readonly Dictionary<string, Move> MoveDictionary = new Dictionary<string, Move>();
        /// <summary>
        /// Maps form keys to form names; LoadPokesRateJson looks entries up with keys it builds as
        /// three-digit dex number, underscore, three-digit form number, and turns the names it
        /// finds into key suffixes.
        /// </summary>
        private static readonly Dictionary<string, string> _formDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Maps item ids to item names; it is read only while LoadPokesRateJson resolves the item
        /// ids in the JSON, and an id missing here throws there.
        /// </summary>
        private static readonly Dictionary<string, string> _itemDictionary = new Dictionary<string, string>();

        /// <summary>
        /// Plain name lists read by GetDamage only: moves boosted by ちからずく, moves boosted by きれあじ,
        /// and moves boosted by パンチグローブ, each matched by exact move name.
        /// </summary>
        private static readonly List<string> _bruteForceApplicableMoveList = new List<string>();
        private static readonly List<string> _cuttingAbilityMoveList = new List<string>();
        private static readonly List<string> _punchingMoveList = new List<string>();
        /// <summary>
        /// Each entry is a two-element array: [item name, move type] for _plateEtcList and
        /// _halveBerryList, [Pokémon name, item name] for _canNotLostItemList. GetDamage requires
        /// both elements of a pair to match and stops at the first pair that does.
        /// </summary>
        private static readonly List<string[]> _plateEtcList = new List<string[]>();
        private static readonly List<string[]> _canNotLostItemList = new List<string[]>();
        /// <summary>
        /// Sound move names; GetDamage uses the same list both to raise power for a パンクロック attacker
        /// and to halve the final modifier against a パンクロック defender.
        /// </summary>
        private static readonly List<string> _soundMoveList = new List<string>();
        private static readonly List<string[]> _halveBerryList = new List<string[]>();
        /// <summary>
        /// Type names with "なし" at index 0 and "ステラ" last, 20 names per construction. The list is
        /// public and static and appended to in the constructor, so every new window adds the 20
        /// names again.
        /// </summary>
        public static readonly List<string> Type = new List<string>();

        /// <summary>
        /// Order matters: abilities, items, moves and forms are loaded before LoadStatsCsv and
        /// LoadPokesRateJson, because the JSON loader looks ids up in all four and attaches the
        /// results to entries LoadStatsCsv created. The loaders' boolean results are ignored, so a
        /// loader that returns false leaves its table partly filled and construction carries on.
        /// The tables are static and filled with Dictionary.Add, so a second construction in the
        /// same process meets keys that are already present.
        /// </summary>
        public FullAutoModeWindow()
        {
            InitializeComponent();

            // Restores the window position saved in the application settings before anything else
            // is loaded.
            Left = Properties.Settings.Default.FullAutoWindowRectX;
            Top = Properties.Settings.Default.FullAutoWindowRectY;
            Type.Add("なし");
            Type.Add("ノーマル");
            Type.Add("ほのお");
            Type.Add("みず");
            Type.Add("でんき");
            Type.Add("くさ");
            Type.Add("こおり");
            Type.Add("かくとう");
            Type.Add("どく");
            Type.Add("じめん");
            Type.Add("ひこう");
            Type.Add("エスパー");
            Type.Add("むし");
            Type.Add("いわ");
            Type.Add("ゴースト");
            Type.Add("ドラゴン");
            Type.Add("あく");
            Type.Add("はがね");
            Type.Add("フェアリー");
            Type.Add("ステラ");

            // _canDoList and _canNotDoList are instance fields with initializers, which run before
            // this constructor body, so they already exist here; their texts are shown only
            // through ButtonCanDoList_Click and ButtonCanNotDoList_Click.
            _canNotDoList.Add("ダブルバトル系");
            _canNotDoList.Add("シェルアームズの物理か特殊かがランダムで決まるやつ未実装");

            _canNotDoList.Add("急所ダメージ未実装");
            _canNotDoList.Add("特性バッテリーはダブル専用特性なので未実装");
            _canNotDoList.Add("特性パワースポットはダブル用なので未実装");
            _canNotDoList.Add("技さきどり未実装");
            _canNotDoList.Add("技てだすけはダブル用なので未実装");
            _canNotDoList.Add("技クロスサンダー クロスフレイムのダメージアップ未実装");
            _canNotDoList.Add("特性プラスとマイナスはダブル用の特性なので未実装");
            _canNotDoList.Add("特性スナイパー 急所1.5倍→2.25倍 未実装");
            _canNotDoList.Add("特性フレンドガードはダブル用なので未実装");
            _canNotDoList.Add("アイテムメトロノーム未実装");
            _canNotDoList.Add("技じしん+あなをほる未実装");
            _canNotDoList.Add("技マグニチュード+あなをほる未実装");
            _canNotDoList.Add("技なみのり+ダイビング未実装");
            _canNotDoList.Add("技きょじゅうざん+ダイマックス未実装");
            _canNotDoList.Add("技きょじゅうだん+ダイマックス未実装");
            _canNotDoList.Add("技ダイマックスほう+ダイマックス未実装");
            _canNotDoList.Add("複数対象未実装");
            _canNotDoList.Add("特性おやこあい未実装");
            _canNotDoList.Add("Z技まもる未実装");
            _canNotDoList.Add("ダイマックス技まもる未実装");
            _canNotDoList.Add("");
            _canDoList.Add("相手と自分のパーティの画像認識");
            _canDoList.Add("メッセージ読み取り(繰り出し、技、交代、ひんし、持ち物、能力ランク)");
            _canDoList.Add("特性読み取り");
            _canDoList.Add("相手HPゲージ読み取り");
            _canDoList.Add("勝敗判定と勝ち負けの数え上げ");
            _canDoList.Add("ダメージ計算");

            LoadAbilitiesCsv();
            LoadItemsCsv();
            LoadMovesCsv();
            LoadPokemonFormCsv();

            // LoadStatsCsv creates one PokemonDictionary entry per stats row; LoadPokesRateJson
            // then adds moves, items and abilities to those entries and fills forms that got none
            // from their base form, so it needs every entry to exist first.
            LoadStatsCsv();
            LoadPokesRateJson();

            // These lists feed only the per-move and per-item checks in GetDamage and none of them
            // is read by LoadPokesRateJson, so their place after it does not affect loading.
            LoadBruteForceApplicableMoveCsv();
            LoadCuttingAbilityMoveCsv();
            LoadPunchingMoveCsv();
            LoadPlateEtcCsv();
            LoadCanNotLostItemCsv();
            LoadSoundMoveCsv();
            LoadHalveBerryCsv();
            // Runs after LoadPokesRateJson, so this entry has already taken part in the base-form
            // fallback pass before it is dropped; Remove on a key that is absent just returns
            // false.
            PokemonDictionary.Remove("0963-00");
        }

        /// <summary>
        /// Setting Cancel on every Closing event means a close request on this window is ignored;
        /// the window stays open and visible.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }

        // ポケモン名とメッセージのListを初期化
        public void ClearPokemonNameAndMessage()
        {
            // Each list is left holding one header entry. AddReadPokemonName, AddReadMessage and
            // AddMessage add nothing while their list is empty, so this must run before the first
            // read result arrives.
            ReadPokemonNames.Clear();
            ReadPokemonNames.Add("ポケモン名");
            Messages.Clear();
            Messages.Add("メッセージ");
        }

        // ポケモン名リストに読み取ったポケモン名を追加
        public void AddReadPokemonName(string pokemonName)
        {
            // Only the seven newest entries are searched for a duplicate, so a name last seen
            // further back is inserted again. An empty name, or a list with no entries at all,
            // adds nothing. New names go to index 0, keeping the list newest first.
            if (ReadPokemonNames.Count > 0 && pokemonName != "")
            {
                // Example: with 10 entries the count is 7 and indexes 0 to 6 are checked; with 3
                // entries all 3 are checked, the header included.
                int count = ReadPokemonNames.Count >= 7 ? 7 : ReadPokemonNames.Count;
                bool alreadyExist = false;
                for (int i = 0; i < count; i++)
                {
                    if (ReadPokemonNames[i] == pokemonName)
                    {
                        alreadyExist = true;
                    }
                }

                if (!alreadyExist)
                {
                    ReadPokemonNames.Insert(0, pokemonName);
                }
            }
        }
        /// <summary>
        /// Builds one message line and inserts it at the front. Example: enemy true, SentOut,
        /// "ピカチュウ" and a null option give "相手 ピカチュウ 繰り出した"; a non-null option is appended after one
        /// more space.
        /// </summary>
        public void AddReadMessage(bool enemy, ActionEnum action, string pokemonName, string option)
        {
            // Display text per action; the indexer further down throws KeyNotFoundException for
            // any action value that has no entry in this table.
            var actionTexts = new Dictionary<ActionEnum, string>(){
                { ActionEnum.None, "ない" },
                { ActionEnum.SentOut, "繰り出した" },
                { ActionEnum.Attack, "攻撃or変化技" },
                { ActionEnum.StatusMove, "変化技" },
                { ActionEnum.Change, "交代" },
                { ActionEnum.Ability, "特性" },
                { ActionEnum.Down, "倒れた" },
                { ActionEnum.Item, "アイテム" },
                { ActionEnum.ItemLost, "アイテム消費" },
                { ActionEnum.ItemGetAndLost, "奪った" },
                { ActionEnum.RankChange, "ランク" },
            };
            // A None action or a null name produces no message; an empty name is not filtered and
            // still yields a line.
            if (action == ActionEnum.None)
            {
                return;
            }

            if (pokemonName == null)
            {
                return;
            }

            string text = "";

            if (enemy)
            {
                text += "相手";
            }
            else
            {
                text += "自分";
            }

            text += " " + pokemonName + " " + actionTexts[action];

            if (option != null)
            {
                text += " ";
                text += option;
            }

            // A line equal to the newest message is not inserted, so a repeated call with the same
            // text adds one line only while nothing else came between; an identical line further
            // back does not block it.
            if (Messages.Count > 0 && Messages[0] != text)
            {
                Messages.Insert(0, text);
            }
        }
        /// <summary>
        /// Same newest-first insert and consecutive-duplicate rule as AddReadMessage, for text that
        /// the caller has already formatted.
        /// </summary>
        public void AddMessage(string text)
        {
            if (Messages.Count > 0 && Messages[0] != text)
            {
                Messages.Insert(0, text);
            }
        }
        /// <summary>
        /// Returns the newest message. First() throws InvalidOperationException on an empty list,
        /// which ClearPokemonNameAndMessage avoids by leaving the header entry in place.
        /// </summary>
        public string GetMessage()
        {
            return Messages.First();
        }
        // 画面の位置と大きさの設定
        private void ButtonScreenRect_Click(object sender, RoutedEventArgs e)
        {
            // Opens the placement window at the saved screen rectangle, then copies whatever
            // position and size that window has once the modal dialog returns; closing it without
            // moving writes the same values back.
            Rect screenRect = new Rect();
            screenRect.X = Properties.Settings.Default.ScreenRectX;
            screenRect.Y = Properties.Settings.Default.ScreenRectY;
            screenRect.Width = Properties.Settings.Default.ScreenRectWidth;
            screenRect.Height = Properties.Settings.Default.ScreenRectHeight;

            MessageBox.Show("次に出るウィンドウを､Switchの画面全体と同じ大きさにしてください｡");
            CapturePositionWindow capturePositionWindow = new CapturePositionWindow("画面の位置と大きさ", screenRect, true);
            capturePositionWindow.ShowDialog();

            Properties.Settings.Default.ScreenRectX = capturePositionWindow.Left;
            Properties.Settings.Default.ScreenRectY = capturePositionWindow.Top;
            Properties.Settings.Default.ScreenRectWidth = capturePositionWindow.Width;
            Properties.Settings.Default.ScreenRectHeight = capturePositionWindow.Height;
        }

        // ポケモン名とメッセージのリストを初期化
        private void ButtonReset_Click(object sender, RoutedEventArgs e)
        {
            ClearPokemonNameAndMessage();
        }

        //stats.csvを読み取る
        public bool LoadStatsCsv()
        {
            // Parses every row into a Pokemon keyed by the CSV id, with base stats added in HABCDS
            // order. int.Parse throws on a non-numeric dex or stat cell and Dictionary.Add throws
            // on an id already present; neither is caught in this method.
            var lines = CsvReader.ReadFromStream(Application.GetResourceStream(new Uri("pack://application:,,,/" + "Resources/stats.csv")).Stream);
            foreach (ICsvLine data in lines)
            {
                Pokemon pokemon = new Pokemon();
                pokemon.Id = data["id"];
                pokemon.Pokedex = int.Parse(data["pokedex"]);
                pokemon.Name = data["name"];
                pokemon.Form = data["form"];

                pokemon.BaseStats.Add(new Stat("H", int.Parse(data["h"])));
                pokemon.BaseStats.Add(new Stat("A", int.Parse(data["a"])));
                pokemon.BaseStats.Add(new Stat("B", int.Parse(data["b"])));
                pokemon.BaseStats.Add(new Stat("C", int.Parse(data["c"])));
                pokemon.BaseStats.Add(new Stat("D", int.Parse(data["d"])));
                pokemon.BaseStats.Add(new Stat("S", int.Parse(data["s"])));
                pokemon.Type1 = data["type1"];
                pokemon.Type2 = data["type2"];

                // Every species gets the same level from Constants.Level; GetDamage returns null
                // when the attacker's level is 0, so this value is what enables damage output.
                pokemon.Level = Constants.Level;

                // If the picture Uri cannot be built, the method returns false at once: this row
                // is not added and rows after it are never read.
                try
                {
                    pokemon.Uri = new Uri("pack://application:,,,/Resources/PokemonPictures/Sv/" + pokemon.Id + ".png");
                }
                catch
                {
                    return false;
                }

                PokemonDictionary.Add(data["id"], pokemon);
            }
            return true;
        }

        //waza.csvを読み込む
        public bool LoadMovesCsv()
        {
            // Stores each row as a Move keyed by id, with Power, Accuracy and Pp kept as strings;
            // GetDamage parses Power later and gives no damage when it is not a whole number. Any
            // exception ends loading, is written to the console and returns false, keeping the
            // rows already added.
            try
            {
                var lines = CsvReader.ReadFromStream(Application.GetResourceStream(new Uri("pack://application:,,,/" + "Resources/waza.csv")).Stream);
                foreach (ICsvLine data in lines)
                {
                    Move move = new Move();
                    move.Id = data["id"];
                    move.Name = data["name"];
                    move.Type = data["type"];
                    move.Category = data["category"];
                    move.Power = data["power"];
                    move.Accuracy = data["accuracy"];
                    move.Pp = data["pp"];
                    move.Makes = data["makes"];
                    move.Affected = data["affected"];
                    move.Target = data["target"];
                    move.Text = data["text"];
                    // The CSV holds line breaks as the four characters backslash, r, backslash, n;
                    // this turns them into real CR LF pairs so the text shows on separate lines.
                    move.Text = move.Text.Replace(@"\r\n", "\r\n");
                    MoveDictionary.Add(data["id"], move);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
            return true;
        }

        //motimono.csvを読み込む
        public bool LoadItemsCsv()
        {
            try
            {
                // Item id to item name; any exception stops loading with the rows read so far
                // kept, and LoadPokesRateJson throws later on an item id that did not get in.
                var lines = CsvReader.ReadFromStream(Application.GetResourceStream(new Uri("pack://application:,,,/" + "Resources/motimono.csv")).Stream);
                foreach (ICsvLine data in lines)
                {
                    _itemDictionary.Add(data["id"], data["name"]);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
            return true;
        }
        /// <summary>
        /// Unlike the other tables, abilities are keyed by name, which GetAbility(string) looks up
        /// directly; GetAbility(int) instead scans the stored values for a matching Id. A failure
        /// returns false with no log and keeps rows already added.
        /// </summary>
        public bool LoadAbilitiesCsv()
        {
            try
            {
                StreamResourceInfo info = Application.GetResourceStream(new Uri("pack://application:,,,/" + "Resources/abilities.csv"));
                using (StreamReader fs = new StreamReader(info.Stream))
                {
                    var lines = CsvReader.ReadFromStream(info.Stream);
                    foreach (ICsvLine data in lines)
                    {
                        var ability = new Ability();
                        ability.Id = data["id"];
                        ability.Name = data["name"];
                        ability.Text = data["text"];
                        // Same literal backslash-r-backslash-n to CR LF conversion as the move
                        // text, so ability descriptions show on separate lines.
                        ability.Text = ability.Text.Replace(@"\r\n", "\r\n");

                        _abilitieDictionary.Add(data["name"], ability);
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        //zkn_form_ja.csvを読み込む
        public bool LoadPokemonFormCsv()
        {
            try
            {
                // Loads form names keyed by the CSV id column; LoadPokesRateJson looks them up by
                // form key and maps names such as アローラ or オス to key suffixes, so forms missing
                // here get the default "-00" key.
                StreamResourceInfo info = Application.GetResourceStream(new Uri("pack://application:,,,/" + "Resources/zkn_form_ja.csv"));
                using (StreamReader fs = new StreamReader(info.Stream))
                {
                    var lines = CsvReader.ReadFromStream(info.Stream);
                    foreach (ICsvLine data in lines)
                    {
                        _formDictionary.Add(data["id"], data["name"]);
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends each row's name column; a failure returns false and keeps rows already added.
        /// The cutting, punching and sound lists are read the same way from their own files.
        /// </summary>
        public bool LoadBruteForceApplicableMoveCsv()
        {
            try
            {
                StreamResourceInfo info = Application.GetResourceStream(new Uri("pack://application:,,,/" + "Resources/brute_force_applicable_move.csv"));
                using (StreamReader fs = new StreamReader(info.Stream))
                {
                    var lines = CsvReader.ReadFromStream(info.Stream);
                    foreach (ICsvLine data in lines)
                    {
                        _bruteForceApplicableMoveList.Add(data["name"]);
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        public bool LoadCuttingAbilityMoveCsv()
        {
            try
            {
                StreamResourceInfo info = Application.GetResourceStream(new Uri("pack://application:,,,/" + "Resources/cutting_ability_move.csv"));
                using (StreamReader fs = new StreamReader(info.Stream))
                {
                    var lines = CsvReader.ReadFromStream(info.Stream);
                    foreach (ICsvLine data in lines)
                    {
                        _cuttingAbilityMoveList.Add(data["name"]);
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        public bool LoadPunchingMoveCsv()
        {
            try
            {
                StreamResourceInfo info = Application.GetResourceStream(new Uri("pack://application:,,,/" + "Resources/punching_move.csv"));
                using (StreamReader fs = new StreamReader(info.Stream))
                {
                    var lines = CsvReader.ReadFromStream(info.Stream);
                    foreach (ICsvLine data in lines)
                    {
                        _punchingMoveList.Add(data["name"]);
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Stores [name, type] pairs; GetDamage applies a ×4915/4096 power step when the attacker
        /// holds the named item and the move has that type.
        /// </summary>
        public bool LoadPlateEtcCsv()
        {
            try
            {
                StreamResourceInfo info = Application.GetResourceStream(new Uri("pack://application:,,,/" + "Resources/plate_etc.csv"));
                using (StreamReader fs = new StreamReader(info.Stream))
                {
                    var lines = CsvReader.ReadFromStream(info.Stream);
                    foreach (ICsvLine data in lines)
                    {
                        string[] temp = { data["name"], data["type"] };
                        _plateEtcList.Add(temp);
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        public bool LoadSoundMoveCsv()
        {
            try
            {
                StreamResourceInfo info = Application.GetResourceStream(new Uri("pack://application:,,,/" + "Resources/sound_move.csv"));
                using (StreamReader fs = new StreamReader(info.Stream))
                {
                    var lines = CsvReader.ReadFromStream(info.Stream);
                    foreach (ICsvLine data in lines)
                    {
                        _soundMoveList.Add(data["name"]);
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Stores [Pokémon name, item name] pairs; はたきおとす gets no power boost against a defender
        /// whose name and held item match one pair.
        /// </summary>
        public bool LoadCanNotLostItemCsv()
        {
            try
            {
                StreamResourceInfo info = Application.GetResourceStream(new Uri("pack://application:,,,/" + "Resources/can_not_lost_item.csv"));
                using (StreamReader fs = new StreamReader(info.Stream))
                {
                    var lines = CsvReader.ReadFromStream(info.Stream);
                    foreach (ICsvLine data in lines)
                    {
                        string[] temp = { data["name"], data["item"] };
                        _canNotLostItemList.Add(temp);
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Stores [berry name, type] pairs; GetDamage halves the final modifier when the defender
        /// holds the berry, the move has that type and the hit is super effective.
        /// </summary>
        public bool LoadHalveBerryCsv()
        {
            try
            {
                StreamResourceInfo info = Application.GetResourceStream(new Uri("pack://application:,,,/" + "Resources/halve_berry.csv"));
                using (StreamReader fs = new StreamReader(info.Stream))
                {
                    var lines = CsvReader.ReadFromStream(info.Stream);
                    foreach (ICsvLine data in lines)
                    {
                        string[] temp = { data["name"], data["type"] };
                        _halveBerryList.Add(temp);
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Attaches usage data to the stats entries. For each JSON entry it builds the dictionary
        /// key as four-digit dex number plus form, gender and region suffixes, then appends every
        /// listed move with its rate, every item and every ability to that entry. A second pass
        /// gives entries that received nothing the lists of their base form. There is no catch
        /// here, so a parse error or an unknown move or item id leaves the constructor.
        /// </summary>
        public bool LoadPokesRateJson()
        {
            using (StreamReader fs = new StreamReader(Application.GetResourceStream(new Uri("pack://application:,,,/" + "Resources/pokes_rate.json")).Stream))
            {
                var entries = (JToken.Parse(fs.ReadToEnd())).Children();
                foreach (JToken data in entries)
                {
                    var pokedexNumber = data.SelectToken("pokeDexNum").Value<int>();
                    // Example: pokeDexNum 25 and formID 1 give the form key "025_001" and the id
                    // "0025". When the form name is not regional or a gender, the form number 1
                    // gives "-01", so the key becomes "0025-01".
                    string pokedexNumberText = String.Format("{0:000}", pokedexNumber);
                    var formNumber = data.SelectToken("formID").Value<int>();
                    string formKey = pokedexNumberText + "_" + String.Format("{0:000}", formNumber);

                    var movesData = data.SelectToken("waza");
                    var items = data.SelectToken("motimono");
                    var abilities = data.SelectToken("tokusei");

                    // Example: 25 becomes "0025". form stays "-00" unless the form table says
                    // otherwise, and gender and region start empty, so a plain entry maps to the
                    // key "0025-00".
                    string id = String.Format("{0:0000}", pokedexNumber);
                    string form = "-00";
                    string gender = "";
                    string region = "";

                    // Entry 0668 always uses the "-ma" key, and each move, item and ability found
                    // for it is also added to the "-fe" entry of the same form and region.
                    if (id == "0668")
                    {
                        gender = "-ma";
                    }

                    // Only a form listed in the form table can change the suffixes. The text のすがた
                    // is removed before comparing, so a name written with it matches the bare
                    // region name.
                    if (_formDictionary.ContainsKey(formKey))
                    {
                        string formName = _formDictionary[formKey];
                        formName = formName.Replace("のすがた", "");
                        if (formName == "アローラ")
                        {
                            region = "-al";
                        }
                        else if (formName == "ガラル")
                        {
                            region = "-gl";
                        }
                        else if (formName == "ヒスイ")
                        {
                            region = "-hi";
                        }
                        else if (formName == "パルデア")
                        {
                            region = "-pa";
                        }
                        //alやbaですらない"-"で表示されるフォルムがあるので対応
                        if (region == "" && !formKey.EndsWith("0"))
                        {
                            // A form that got no region suffix and whose padded form number does
                            // not end in 0 gets its own two-digit suffix; a form number of 3 gives
                            // "-03".
                            form = String.Format("-{0:00}", formNumber);
                        }
                        // Gendered forms reset the form suffix to "-00" and carry the difference
                        // in the gender part, so a メス form ends in "-00-fe".
                        if (formName == "オス")
                        {
                            gender = "-ma";
                            form = "-00";
                        }
                        else if (formName == "メス")
                        {
                            gender = "-fe";
                            form = "-00";
                        }
                    }

                    // The key is the same on every pass of this loop, so when it is missing the
                    // first iteration breaks and no move of this entry is stored; the item and
                    // ability loops below behave the same way.
                    foreach (JToken moveData in movesData)
                    {
                        var moveId = moveData.SelectToken("id").Value<string>();
                        // An unknown move id throws KeyNotFoundException here. Nothing in this
                        // method catches it, so the exception leaves the constructor.
                        // Each species gets its own copy, as Rate differs between species.
                        Move move = new Move(MoveDictionary[moveId]);
                        move.Id = moveId;
                        move.Rate = moveData.SelectToken("rate").Value<double>();
                        if (PokemonDictionary.ContainsKey(id + form + gender + region))
                        {
                            PokemonDictionary[id + form + gender + region].Moves.Add(move);

                            if (id == "0668")
                            {
                                PokemonDictionary[id + form + "-fe" + region].Moves.Add(move);

                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    foreach (JToken itemData in items)
                    {
                        // The item id must exist in _itemDictionary; the indexer throws otherwise,
                        // before the key check below is reached.
                        var itemId = itemData.SelectToken("id").Value<string>();
                        string item = _itemDictionary[itemId];

                        if (PokemonDictionary.ContainsKey(id + form + gender + region))
                        {
                            PokemonDictionary[id + form + gender + region].Items.Add(item);

                            if (id == "0668")
                            {
                                PokemonDictionary[id + form + "-fe" + region].Items.Add(item);

                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    foreach (JToken abilityData in abilities)
                    {
                        // The id arrives as a string and is parsed to int, so a non-numeric id
                        // throws; GetAbility(int) returns null for an id it cannot find, and that
                        // null value is added to the list like any other.
                        var ability = GetAbility(Int32.Parse(abilityData.SelectToken("id").Value<string>()));
                        if (PokemonDictionary.ContainsKey(id + form + gender + region))
                        {
                            PokemonDictionary[id + form + gender + region].Abilities.Add(ability);
                            if (id == "0668")
                            {
                                PokemonDictionary[id + form + "-fe" + region].Abilities.Add(ability);

                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            // Fallback pass: an entry whose Id does not end in "0" and whose moves, items or
            // abilities are still empty takes that list from the base entry, each list checked
            // separately. Example: "0052-00-gl" splits into ["0052", "00", "gl"], becomes ["0052",
            // "00", null], joins to "0052-00-" and loses the trailing dash, giving "0052-00".
            // Entries ending in "0", such as "0052-00", are left alone.
            foreach (KeyValuePair<string, Pokemon> kvp in PokemonDictionary)
            {
                if (kvp.Value.Moves.Count == 0 && !kvp.Value.Id.EndsWith("0"))
                {
                    var splitID = kvp.Value.Id.Split('-');
                    splitID[1] = "00";
                    for (int i = 2; i < splitID.Length; i++)
                    {
                        splitID[i] = null;
                    }
                    string newId = String.Join("-", splitID);
                    if (newId.EndsWith("-"))
                    {
                        newId = newId.Remove(newId.Length - 1);
                    }
                    if (PokemonDictionary.ContainsKey(newId))
                    {
                        var pokemon = PokemonDictionary[newId];
                        kvp.Value.Moves = pokemon.Moves;

                    }
                }
                if (kvp.Value.Items.Count == 0 && !kvp.Value.Id.EndsWith("0"))
                {
                    var splitID = kvp.Value.Id.Split('-');
                    splitID[1] = "00";
                    for (int i = 2; i < splitID.Length; i++)
                    {
                        splitID[i] = null;
                    }
                    string newId = String.Join("-", splitID);
                    if (newId.EndsWith("-"))
                    {
                        newId = newId.Remove(newId.Length - 1);
                    }
                    if (PokemonDictionary.ContainsKey(newId))
                    {
                        var pokemon = PokemonDictionary[newId];
                        kvp.Value.Items = pokemon.Items;

                    }
                }
                if (kvp.Value.Abilities.Count == 0 && !kvp.Value.Id.EndsWith("0"))
                {
                    var splitID = kvp.Value.Id.Split('-');
                    splitID[1] = "00";
                    for (int i = 2; i < splitID.Length; i++)
                    {
                        splitID[i] = null;
                    }
                    string newId = String.Join("-", splitID);
                    if (newId.EndsWith("-"))
                    {
                        newId = newId.Remove(newId.Length - 1);
                    }
                    if (PokemonDictionary.ContainsKey(newId))
                    {
                        var pokemon = PokemonDictionary[newId];
                        kvp.Value.Abilities = pokemon.Abilities;

                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Collects every stored variant of a species: the first five characters of id (e.g.
        /// "0025-" from "0025-00") are combined with form numbers 00 to 29 and each of the seven
        /// suffixes, 210 lookups in all, in suffix order. An id shorter than five characters throws
        /// inside the try, which is caught, so an empty list comes back.
        /// </summary>
        public static List<Pokemon> GetPokemonSpecies(string id)
        {
            List<Pokemon> species = new List<Pokemon>();
            string[] suffixes = { "", "-ma", "-fe", "-al", "-gl", "-hi", "-pa" };
            try
            {
                for (int i = 0; i < suffixes.Length; i++)
                {
                    for (int j = 0; j < 30; j++)
                    {
                        Pokemon pokemon = GetPokemon(id.Substring(0, 5) + j.ToString("00") + suffixes[i]);
                        if (pokemon != null)
                        {
                            species.Add(pokemon);
                        }
                    }
                }
            }
            catch
            { }
            return species;
        }
        /// <summary>
        /// Tries the argument as a dictionary key first, then scans all entries for one whose Name
        /// equals it and takes the first match in enumeration order. A hit is returned as a new
        /// Pokemon built from the stored one; null means neither check matched.
        /// </summary>
        public static Pokemon GetPokemon(string idOrName)
        {
            if (PokemonDictionary.ContainsKey(idOrName))
            {
                return new Pokemon(PokemonDictionary[idOrName]);
            }
            foreach (var d in PokemonDictionary)
            {
                if (d.Value.Name == idOrName)
                {
                    return new Pokemon(d.Value);
                }
            }
            return null;
        }
        /// <summary>
        /// An empty name, or a name not in the table, gives null; a found ability is returned as a
        /// new Ability built from the stored one.
        /// </summary>
        public static Ability GetAbility(string name)
        {
            if (name == "")
            {
                return null;
            }
            Ability ability = null;
            if (_abilitieDictionary.ContainsKey(name))
            {
                ability = new Ability(_abilitieDictionary[name]);
            }
            return ability;
        }
        /// <summary>
        /// Finds an ability by numeric id by comparing each stored Id string with id.ToString(), so
        /// 12 matches only an Id of exactly "12". Negative ids give null. Unlike the name overload,
        /// the object held in the table is returned directly.
        /// </summary>
        public static Ability GetAbility(int id)
        {
            if (id < 0)
            {
                return null;
            }
            Ability ability = null;
            foreach (var d in _abilitieDictionary.Values.ToList())
            {
                if (d.Id == id.ToString())
                {
                    ability = d;
                    break;
                }
            }
            return ability;
        }
        /// <summary>
        /// Returns the Move object held in the table for an id, or null for an empty id or one that
        /// is not found; the missing-key exception is caught, and a null id also ends as null
        /// because the indexer throws ArgumentNullException inside the try.
        /// </summary>
        public static Move GetMove(string id)
        {
            if (id == "")
            {
                return null;
            }
            Move move = null;
            try
            {
                move = MoveDictionary[id];
            }
            catch { }
            return move;
        }


        /// <summary>
        /// Creates both data windows once this window's content has first rendered and places them
        /// at their saved positions. Setting Owner to this window keeps them above it and closes
        /// them with it, as WPF does for owned windows. Until this runs, both fields are null.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            //EnemyDataWindowのインスタンス化
            EnemyDataWindow = new DataWindow(true);
            EnemyDataWindow.Title = Properties.Resources.StringEnemyDataWindow;
            EnemyDataWindow.Visibility = Visibility.Visible;
            EnemyDataWindow.DataContext = Properties.Settings.Default.EnemyDataWindowRectX;
            EnemyDataWindow.Owner = this;
            EnemyDataWindow.Left = Properties.Settings.Default.EnemyDataWindowRectX;
            EnemyDataWindow.Top = Properties.Settings.Default.EnemyDataWindowRectY;

            //MyDataWindowのインスタンス化
            MyDataWindow = new DataWindow(false);
            MyDataWindow.Title = Properties.Resources.StringMyDataWindow;
            MyDataWindow.Visibility = Visibility.Visible;
            MyDataWindow.DataContext = Properties.Settings.Default.MyDataWindowRectX;
            MyDataWindow.Owner = this;
            MyDataWindow.Left = Properties.Settings.Default.MyDataWindowRectX;
            MyDataWindow.Top = Properties.Settings.Default.MyDataWindowRectY;
        }

        public Rect CaptureRect = new Rect();

        /// <summary>
        /// Returns [max damage, min damage, max % of the defender's H value, min %], or null when
        /// nothing can be computed: no Pokémon or no stats in either window, a non-numeric power,
        /// attacker level 0, or a status move. It works on new Pokemon objects built from both
        /// windows, picks attack and defense stats, applies the power, attack and defense
        /// modifiers, the base formula, weather, the random ends, the same-type bonus, the type
        /// factor, burn and the final modifier, rounding after most steps.
        /// </summary>
        public double[] GetDamage(bool isEnemy, Move move)
        {

            // A copy: the type and category changes below must not reach the shared move.
            move = new Move(move);
            double[] damages = new double[4];
            List<double> attackerStats = new List<double>();
            List<double> defenderStats = new List<double>();
            // Only the two ends of the random range are produced: 100% in damages[0] and 85% in
            // damages[1]; no values between them are computed.
            double minRandomRatio = 0.85;
            Pokemon attacker;
            Pokemon defender;

            List<int> attackerRankList = new List<int>();
            List<int> defenderRankList = new List<int>();
            double attackRankRatio;
            double defenseRankRatio;
            bool auraBreakApplied = false;

            if (EnemyDataWindow.Pokemon == null || MyDataWindow.Pokemon == null)
            {
                return null;
            }

            // isEnemy true means the enemy window's Pokémon attacks the one in the own window;
            // false swaps the two roles and their stat lists.
            if (isEnemy)
            {
                attackerStats = EnemyDataWindow.GetStats();
                defenderStats = MyDataWindow.GetStats();
                attacker = new Pokemon(EnemyDataWindow.Pokemon);
                defender = new Pokemon(MyDataWindow.Pokemon);
            }
            else
            {
                attackerStats = MyDataWindow.GetStats();
                defenderStats = EnemyDataWindow.GetStats();
                attacker = new Pokemon(MyDataWindow.Pokemon);
                defender = new Pokemon(EnemyDataWindow.Pokemon);
            }
            if (attacker == null || defender == null)
            {
                return null;
            }

            //ランク補正を用意する HABCDSの順番
            if (attackerStats == null || defenderStats == null)
            {
                return null;
            }

            // A 0 placeholder takes the H slot so each rank list lines up with the HABCDS stats
            // lists and can be read with the same Constants index.
            attackerRankList.Add(0);
            attackerRankList.Add(attacker.Condition.RankA);
            attackerRankList.Add(attacker.Condition.RankB);
            attackerRankList.Add(attacker.Condition.RankC);
            attackerRankList.Add(attacker.Condition.RankD);
            attackerRankList.Add(attacker.Condition.RankS);
            defenderRankList.Add(0);
            defenderRankList.Add(defender.Condition.RankA);
            defenderRankList.Add(defender.Condition.RankB);
            defenderRankList.Add(defender.Condition.RankC);
            defenderRankList.Add(defender.Condition.RankD);
            defenderRankList.Add(defender.Condition.RankS);

            // 技の威力が導出できない場合はnullを返す
            int power;
            // Power is stored as text; a value that is not a whole number makes the method return
            // null, so such moves show an empty damage cell.
            if (!int.TryParse(move.Power, out power))
            {
                return null;
            }

            // レベルが設定されていない場合はnullを返す
            if (attacker.Level == 0)
            {
                return null;
            }

            //sv用:Hack
            if (defender.Condition.TerastalType != "なし" && defender.Condition.TerastalType != "ステラ")
            {
                // A defender with an ordinary tera type is treated as a single-type Pokémon of
                // that type for the type chart and the sandstorm and snow defense checks; ステラ and
                // なし keep the original types.
                defender.Type1 = defender.Condition.TerastalType;
                defender.Type2 = "なし";
            }

            // Status moves return null before any stat is read, so they never show a damage value.
            if (move.Category == "変化")
            {
                return null;//変化技の場合は、一旦処理を抜ける事にする。
            }

            int attack;
            int defense;
            //物理のわざ
            if (move.Category == "物理")
            {
                // Physical moves pair A with B; every other category pairs C with D. Rank ratios
                // come from the same slots, e.g. A 120 at rank +1 becomes a working attack of 180
                // once multiplied further down.
                attack = (int)attackerStats[Constants.IndexA];
                defense = (int)defenderStats[Constants.IndexB];
                attackRankRatio = GetRankRatio(attackerRankList[Constants.IndexA]);
                defenseRankRatio = GetRankRatio(defenderRankList[Constants.IndexB]);
            }
            else
            {
                attack = (int)attackerStats[Constants.IndexC];
                defense = (int)defenderStats[Constants.IndexD];
                attackRankRatio = GetRankRatio(attackerRankList[Constants.IndexC]);
                defenseRankRatio = GetRankRatio(defenderRankList[Constants.IndexD]);
            }

            //テラバースト場合は特攻と攻撃比べて高い方採用
            if (move.Name == "テラバースト" && attacker.Condition.TerastalType != "なし")
            {
                // With a tera type set, テラバースト takes that type and turns physical only when A
                // times its rank ratio is strictly greater than C times its ratio; a tie keeps the
                // category from the move table. A ステラ tera type also sets base power to 100.
                move.Type = attacker.Condition.TerastalType;//テラバーストだけ特殊な処理になるので変更したものをここで渡す
                double a = (int)attackerStats[Constants.IndexA] * GetRankRatio(attackerRankList[Constants.IndexA]);
                double b = (int)attackerStats[Constants.IndexC] * GetRankRatio(attackerRankList[Constants.IndexC]);
                if (a > b)
                {
                    attack = (int)attackerStats[Constants.IndexA];
                    attackRankRatio = GetRankRatio(attackerRankList[Constants.IndexA]);
                    move.Category = "物理";
                }

                if (attacker.Condition.TerastalType == "ステラ")
                {
                    power = 100;
                }
            }
            if (move.Name == "テラクラスター" && attacker.Condition.TerastalType != "なし")
            {
                // テラクラスター follows the same type and A-versus-C rule as テラバースト, without the power
                // change.
                move.Type = attacker.Condition.TerastalType;
                double a = (int)attackerStats[Constants.IndexA] * GetRankRatio(attackerRankList[Constants.IndexA]);
                double b = (int)attackerStats[Constants.IndexC] * GetRankRatio(attackerRankList[Constants.IndexC]);
                if (a > b)
                {
                    attack = (int)attackerStats[Constants.IndexA];
                    attackRankRatio = GetRankRatio(attackerRankList[Constants.IndexA]);
                    move.Category = "物理";
                }
            }
            // ツタこんぼう takes its type from the held mask; any other item keeps the type from the
            // move table.
            if (move.Name == "ツタこんぼう")
            {
                if (attacker.Item == "いしずえのめん")
                {
                    move.Type = "いわ";
                }
                else if (attacker.Item == "いどのめん")
                {
                    move.Type = "みず";
                }
                else if (attacker.Item == "かまどのめん")
                {
                    move.Type = "ほのお";
                }
            }
            //イカサマは相手の攻撃で計算する
            if (move.Name == "イカサマ")
            {
                // イカサマ uses the defender's A and the defender's A rank in place of the attacker's;
                // the defense side stays as chosen above.
                attack = (int)defenderStats[Constants.IndexA];
                attackRankRatio = GetRankRatio(defenderRankList[Constants.IndexA]);
            }
            //ボディプレスは自分の防御で計算する。
            if (move.Name == "ボディプレス")
            {
                // ボディプレス attacks with the attacker's own B and B rank while the category and
                // defense side stay unchanged.
                attack = (int)attackerStats[Constants.IndexB];
                attackRankRatio = GetRankRatio(attackerRankList[Constants.IndexB]);
            }
            //サイコショック、サイコブレイク、しんぴのつるぎ
            if (move.Name == "サイコショック" || move.Name == "サイコブレイク" || move.Name == "しんぴのつるぎ")
            {
                // These moves hit the defender's B and B rank instead of D, whatever their
                // category.
                defense = (int)defenderStats[Constants.IndexB];
                defenseRankRatio = GetRankRatio(defenderRankList[Constants.IndexB]);
            }
            //フォトンゲイザーは攻撃と特攻の高い方で計算する
            if (move.Name == "フォトンゲイザー")
            {
                // Same comparison as テラバースト: ranked A against ranked C, turning physical only when
                // A is strictly higher.
                double a = (int)attackerStats[Constants.IndexA] * GetRankRatio(attackerRankList[Constants.IndexA]);
                double b = (int)attackerStats[Constants.IndexC] * GetRankRatio(attackerRankList[Constants.IndexC]);
                if (a > b)
                {
                    attack = (int)attackerStats[Constants.IndexA];
                    attackRankRatio = GetRankRatio(attackerRankList[Constants.IndexA]);
                    move.Category = "物理";
                }
            }
            //シェルアームズは物理と特殊でダメージが大きくなる方で計算する
            if (move.Name == "シェルアームズ")
            {
                // シェルアームズ estimates base damage both ways with power 90 and ranked stats in
                // integer steps. Example at level 50: 50*2/5+2 = 22, and with ranked A 150 against
                // ranked B 100, 22 × 90 × 150 / 100 / 50 = 59; the physical side is taken only if
                // it beats the special estimate.
                int a = (((attacker.Level) * 2 / 5 + 2) * 90 * (int)(attackerStats[Constants.IndexA] * GetRankRatio(attackerRankList[Constants.IndexA]))) / (int)(defenderStats[Constants.IndexB] * GetRankRatio(defenderRankList[Constants.IndexB])) / 50;
                int b = (((attacker.Level) * 2 / 5 + 2) * 90 * (int)(attackerStats[Constants.IndexC] * GetRankRatio(attackerRankList[Constants.IndexC]))) / (int)(defenderStats[Constants.IndexD] * GetRankRatio(defenderRankList[Constants.IndexD])) / 50;
                if (a > b)
                {
                    attack = (int)attackerStats[Constants.IndexA];
                    attackRankRatio = GetRankRatio(attackerRankList[Constants.IndexA]);
                    move.Category = "物理";
                }
            }

            //アクロバット
            if (move.Name == "アクロバット" && attacker.Item == "アイテムなし")
            {
                // アクロバット doubles base power when the attacker's item is the text アイテムなし.
                power *= 2;
            }

            //ポルターガイスト
            if (move.Name == "ポルターガイスト" && defender.Item == "アイテムなし")
            {
                // ポルターガイスト against a defender whose item is アイテムなし returns four zeros rather than
                // null, so the list shows 0～0(0%～0%).
                return new double[4];
            }

            // The type factor is computed once, after all move type changes above, and reused by
            // the final-modifier checks and the type step.
            var typeCompatibilityRate = GetTypeCompatibilityRate(move.Type, defender.Type1, defender.Type2, attacker.Condition.TerastalType, defender.Condition.TerastalType);

            // The flag depends only on the tera type equalling the move type, whether or not the
            // attacker's own types match; it is read only by the minimum-60 power rule.
            bool terastalBoostFlag = false;
            if (move.Type == attacker.Type1 || move.Type == attacker.Type2)
            {
                if (attacker.Condition.TerastalType == move.Type)
                {
                    terastalBoostFlag = true;
                }
            }
            else
            {
                if (attacker.Condition.TerastalType == move.Type)
                {
                    terastalBoostFlag = true;
                }
            }

            //威力補正
            int powerModifier = 4096;//基本威力変化フェーズ(0x1000)

            //オーラブレイク
            if (defender.Ability.Name == "オーラブレイク")
            {
                // auraBreakApplied records that the reversed ×3072 aura factor was applied,
                // which stops the ×5448 aura boost further down.
                if (attacker.Ability.Name == "ダークオーラ" && move.Type == "あく")
                {
                    auraBreakApplied = true;
                    // Every power step multiplies the int and divides by 4096 at once, dropping
                    // the fraction each time, so the order of the steps can change the result.
                    // Example: 4096 × 3072 / 4096 = 3072, and a later ×4915 step gives 3072 × 4915
                    // / 4096 = 3686.
                    powerModifier = powerModifier * 3072 / 4096;
                }
                if (attacker.Ability.Name == "フェアリーオーラ" && move.Type == "フェアリー")
                {
                    auraBreakApplied = true;
                    powerModifier = powerModifier * 3072 / 4096;
                }
            }

            //とうそうしん(異性)
            if (attacker.Ability.Name == "とうそうしん")
            {
                // とうそうしん lowers power here for opposite genders and raises it ×5120/4096 further
                // down for the same gender; a gender text other than ♂ or ♀ matches neither case.
                if ((attacker.Gender == "♂" && defender.Gender == "♀") || (attacker.Gender == "♀" && defender.Gender == "♂"))
                {
                    powerModifier = powerModifier * 3072 / 4096;
                }
            }

            // そうだいしょう scales with FaintingCount: 1 gives 4506, 2 gives 4915, 3 gives 5325, 4 gives
            // 5734 and 5 gives 6144, each over 4096; the cases sit at different places in the
            // chain and any other count gives no boost.
            if (attacker.Ability.Name == "そうだいしょう" && attacker.Condition.FaintingCount == 1)
            {
                powerModifier = powerModifier * 4506 / 4096;
            }

            //スキン系の特性
            if (attacker.Ability.Name == "エレキスキン")
            {
                // Each スキン ability boosts only moves already of its type; the move type itself is
                // never changed here.
                if (move.Type == "でんき")
                {
                    powerModifier = powerModifier * 4915 / 4096;
                }
            }
            else if (attacker.Ability.Name == "スカイスキン")
            {
                if (move.Type == "ひこう")
                {
                    powerModifier = powerModifier * 4915 / 4096;
                }
            }
            else if (attacker.Ability.Name == "ノーマルスキン")
            {
                if (move.Type == "ノーマル")
                {
                    powerModifier = powerModifier * 4915 / 4096;
                }
            }
            else if (attacker.Ability.Name == "フェアリースキン")
            {
                if (move.Type == "フェアリー")
                {
                    powerModifier = powerModifier * 4915 / 4096;
                }
            }
            else if (attacker.Ability.Name == "フリーズスキン")
            {
                if (move.Type == "こおり")
                {
                    powerModifier = powerModifier * 4915 / 4096;
                }
            }

            //てつのこぶし、すてみ
            if (attacker.Ability.Name == "てつのこぶし")
            {
                // The punch and recoil move names are fixed in code here, separate from the
                // _punchingMoveList that パンチグローブ reads.
                string[] ironFistMoves = { "メガトンパンチ", "ほのおのパンチ", "れいとうパンチ", "かみなりパンチ", "ピヨピヨパンチ", "マッハパンチ", "ばくれつパンチ", "きあいパンチ", "コメットパンチ", "シャドーパンチ", "アームハンマー", "アイスハンマー", "バレットパンチ", "ドレインパンチ", "プラズマフィスト", "あんこくきょうだ", "すいりゅうれんだ" };
                if (ironFistMoves.Contains(move.Name))
                {
                    powerModifier = powerModifier * 4915 / 4096;
                }
            }
            else if (attacker.Ability.Name == "すてみ")
            {
                string[] recklessMoves = { "すてみタックル", "ウッドハンマー", "ブレイブバード", "とっしん", "じごくぐるま", "ボルテッカー", "フレアドライブ", "もろはのずつき", "とびひざげり", "アフロブレイク", "ワイルドボルト" };
                if (recklessMoves.Contains(move.Name))
                {
                    powerModifier = powerModifier * 4915 / 4096;
                }
            }

            if (attacker.Ability.Name == "そうだいしょう" && attacker.Condition.FaintingCount == 2)
            {
                powerModifier = powerModifier * 4915 / 4096;
            }

            //とうそうしん(同性)
            if (attacker.Ability.Name == "とうそうしん")
            {
                if ((attacker.Gender == "♂" && defender.Gender == "♂") || (attacker.Gender == "♀" && defender.Gender == "♀"))
                {
                    powerModifier = powerModifier * 5120 / 4096;
                }
            }

            // ちからずく, パンクロック and きれあじ rely on lists loaded from CSV; if a list failed to load, the
            // move simply gets no boost.
            if (attacker.Ability.Name == "ちからずく" && _bruteForceApplicableMoveList.Contains(move.Name))
            {
                powerModifier = powerModifier * 5325 / 4096;
            }

            if (attacker.Ability.Name == "すなのちから")
            {
                if (move.Type == "いわ" || move.Type == "じめん" || move.Type == "はがね")
                {
                    powerModifier = powerModifier * 5325 / 4096;
                }
            }

            // アナライズ compares the unranked S values from the two windows; equal speeds give no
            // boost.
            if (attacker.Ability.Name == "アナライズ" && attackerStats[Constants.IndexS] < defenderStats[Constants.IndexS])
            {
                powerModifier = powerModifier * 5325 / 4096;
            }

            // かたいツメ checks the move's Makes column for the exact value 直○; any other value gets no
            // boost.
            if (attacker.Ability.Name == "かたいツメ" && move.Makes == "直○")
            {
                powerModifier = powerModifier * 5325 / 4096;
            }

            if (attacker.Ability.Name == "そうだいしょう" && attacker.Condition.FaintingCount == 3)
            {
                powerModifier = powerModifier * 5325 / 4096;
            }

            if (attacker.Ability.Name == "パンクロック" && _soundMoveList.Contains(move.Name))
            {
                powerModifier = powerModifier * 5325 / 4096;
            }

            // The aura boost is skipped when auraBreakApplied is set, so an aura move meets either
            // the 3072 or the 5448 factor, never both.
            if (attacker.Ability.Name == "フェアリーオーラ" && !auraBreakApplied && move.Type == "フェアリー")
            {
                powerModifier = powerModifier * 5448 / 4096;
            }
            if (attacker.Ability.Name == "ダークオーラ" && !auraBreakApplied && move.Type == "あく")
            {
                powerModifier = powerModifier * 5448 / 4096;
            }

            if (attacker.Ability.Name == "そうだいしょう" && attacker.Condition.FaintingCount == 4)
            {
                powerModifier = powerModifier * 5734 / 4096;
            }

            if (attacker.Ability.Name == "きれあじ" && _cuttingAbilityMoveList.Contains(move.Name))
            {
                powerModifier = powerModifier * 6144 / 4096;
            }

            // テクニシャン compares the current base power, after アクロバット doubling and the ステラ change, so
            // a base power of 55 doubled to 110 no longer qualifies.
            if (attacker.Ability.Name == "テクニシャン" && power <= 60)
            {
                powerModifier = powerModifier * 5448 / 4096;
            }

            if (attacker.Ability.Name == "ねつぼうそう" && attacker.Condition.StatusAilment == "やけど")
            {
                powerModifier = powerModifier * 6144 / 4096;
            }

            if (attacker.Ability.Name == "どくぼうそう")
            {
                if (attacker.Condition.StatusAilment == "どく" || attacker.Condition.StatusAilment == "もうどく")
                {
                    powerModifier = powerModifier * 6144 / 4096;
                }
            }

            if (attacker.Ability.Name == "がんじょうあご")
            {
                string[] biteMoves = { "かみつく", "かみくだく", "くらいつく", "どくどくのキバ", "ほのおのキバ", "かみなりのキバ", "こおりのキバ", "サイコファング", "エラがみ" };
                if (biteMoves.Contains(move.Name))
                {
                    powerModifier = powerModifier * 6144 / 4096;
                }
            }

            if (attacker.Ability.Name == "メガランチャー")
            {
                string[] pulseMoves = { "あくのはどう", "こんげんのはどう", "だいちのはどう", "はどうだん", "みずのはどう", "りゅうのはどう" };
                if (pulseMoves.Contains(move.Name))
                {
                    powerModifier = powerModifier * 6144 / 4096;
                }
            }

            if (attacker.Ability.Name == "はがねのせいしん" && move.Type == "はがね")
            {
                powerModifier = powerModifier * 6144 / 4096;
            }

            if (attacker.Ability.Name == "そうだいしょう" && attacker.Condition.FaintingCount == 5)
            {
                powerModifier = powerModifier * 6144 / 4096;
            }

            if (move.Name == "サイコブレイド" && attacker.Condition.Field == "エレキフィールド")
            {
                powerModifier = powerModifier * 6144 / 4096;
            }

            if (defender.Ability.Name == "かんそうはだ" && move.Type == "ほのお")
            {
                powerModifier = powerModifier * 5120 / 4096;
            }

            //持ち物
            if (attacker.Item == "ちからのハチマキ" && move.Category == "物理")
            {
                // Item boosts read the category after any switch above, so a テラバースト turned
                // physical is boosted by ちからのハチマキ.
                powerModifier = powerModifier * 4505 / 4096;
            }
            if (attacker.Item == "ものしりメガネ" && move.Category == "特殊")
            {
                powerModifier = powerModifier * 4505 / 4096;
            }

            if (attacker.Ability.Name == "パンチグローブ" && _punchingMoveList.Contains(move.Name))
            {
                powerModifier = powerModifier * 4505 / 4096;
            }

            // Stops at the first pair where both the held item and the move type match, so one
            // item gives at most one ×4915/4096 step.
            foreach (string[] plateAndType in _plateEtcList)
            {
                if (attacker.Item == plateAndType[0] && move.Type == plateAndType[1])
                {
                    powerModifier = powerModifier * 4915 / 4096;
                    break;
                }
            }

            if (attacker.Item == "ノーマルジュエル" && move.Type == "ノーマル")
            {
                powerModifier = powerModifier * 5325 / 4096;
            }

            //ソーラービーム、ソーラーブレード
            if (move.Name == "ソーラービーム" || move.Name == "ソーラーブレード")
            {
                // Weather is read from the attacker's condition here, while the weather damage
                // step further down reads the defender's condition.
                if (attacker.Condition.Weather == "あめ" || attacker.Condition.Weather == "すなあらし" || attacker.Condition.Weather == "あられ" || attacker.Condition.Weather == "ゆき")
                {
                    powerModifier = powerModifier * 2048 / 4096;
                }
            }

            // はたきおとす gains ×6144/4096 only when the defender's item is not アイテムなし and the
            // name/item pair is absent from _canNotLostItemList.
            if (move.Name == "はたきおとす" && defender.Item != "アイテムなし")
            {
                bool isUnremovableItem = false;
                foreach (string[] pokemonAndItem in _canNotLostItemList)
                {
                    if (defender.Name == pokemonAndItem[0] && defender.Item == pokemonAndItem[1])
                    {
                        isUnremovableItem = true;
                        break;
                    }
                }

                if (!isUnremovableItem)
                {
                    powerModifier = powerModifier * 6144 / 4096;
                }
            }

            //Ｇのちから
            if (move.Name == "Ｇのちから" && attacker.Condition.IsGravity)
            {
                powerModifier = powerModifier * 6144 / 4096;
            }

            //ワイドフォース
            if (move.Name == "ワイドフォース" && attacker.Condition.Field == "サイコフィールド")
            {
                powerModifier = powerModifier * 6144 / 4096;
            }

            //でんきだめ
            if (move.Type == "でんき" && attacker.Condition.IsElectrification)
            {
                powerModifier = powerModifier * 8192 / 4096;
            }

            //からげんき
            if (move.Name == "からげんき" && attacker.Condition.StatusAilment != "")
            {
                // からげんき doubles whenever StatusAilment is not empty, so any ailment text counts.
                powerModifier = powerModifier * 8192 / 4096;
            }

            //しおみず
            if (move.Name == "しおみず" && defender.Condition.Hp <= 50)
            {
                // しおみず doubles when the defender's Hp value is 50 or lower.
                powerModifier = powerModifier * 8192 / 4096;
            }
            //ベノムショック
            if (move.Name == "ベノムショック")
            {
                if (defender.Condition.StatusAilment == "どく" || defender.Condition.StatusAilment == "もうどく")
                {
                    powerModifier = powerModifier * 8192 / 4096;
                }
            }

            //かたきうち
            if (move.Name == "かたきうち" && attacker.Condition.IsDownNow)
            {
                powerModifier = powerModifier * 8192 / 4096;
            }

            //ライジングボルト
            if (move.Name == "ライジングボルト" && attacker.Condition.Field == "エレキフィールド")
            {
                powerModifier = powerModifier * 8192 / 4096;
            }

            //フィールド効果
            if (attacker.Condition.Field == "グラスフィールド")
            {
                // The field checks read attacker.Condition.Field only; under グラスフィールド, じしん and
                // じならし are halved here while くさ moves gain ×5325/4096 in a separate check below.
                if (move.Name == "じしん" || move.Name == "じならし")
                {
                    powerModifier = powerModifier * 2048 / 4096;
                }
            }
            if (attacker.Condition.Field == "ミストフィールド")
            {
                if (move.Type == "ドラゴン")
                {
                    powerModifier = powerModifier * 2048 / 4096;
                }
            }
            if (attacker.Condition.Field == "エレキフィールド")
            {
                if (move.Type == "でんき")
                {
                    powerModifier = powerModifier * 5325 / 4096;
                }
            }
            if (attacker.Condition.Field == "グラスフィールド")
            {
                if (move.Type == "くさ")
                {
                    powerModifier = powerModifier * 5325 / 4096;
                }
            }

            if (attacker.Condition.Field == "サイコフィールド")
            {
                if (move.Type == "エスパー")
                {
                    powerModifier = powerModifier * 5325 / 4096;
                }
            }

            if (attacker.Condition.IsPlayingInWater)//ほのお技の威力を1/3に
            {
                if (move.Type == "ほのお")
                {
                    // A factor of 1352/4096, roughly one third, applied through the same
                    // truncating step.
                    powerModifier = powerModifier * 1352 / 4096;
                }
            }
            if (attacker.Condition.IsPlayingInMud)//でんき技の威力を1/3に
            {
                if (move.Type == "でんき")
                {
                    powerModifier = powerModifier * 1352 / 4096;
                }
            }
            // power and powerModifier are both int, so this is integer division and the fraction is
            // dropped before RoundingToNearest sees the value. Example: 60 * 6389 / 4096 = 93,
            // since 93.58 is truncated.
            double finalPower = power * powerModifier / 4096;//威力 端数を捨てる

            // RoundingToNearest leaves an already whole value unchanged; the floor at 1 catches
            // modifiers that drive a small power down to 0.
            finalPower = RoundingToNearest(finalPower);
            if (finalPower < 1)
            {
                finalPower = 1;
            }

            // Tera minimum rule: when the tera type matches the move, a move whose base power is
            // at least 60 but whose final power fell below 60 is raised to 60. Moves whose text
            // contains 先制攻撃 or 連続, and しおふき, ふんか and ドラゴンエナジー, are left out.
            if (terastalBoostFlag && finalPower < 60 &&
                !move.Text.Contains("先制攻撃") &&
                !move.Text.Contains("連続") &&
                move.Name != "しおふき" && move.Name != "ふんか" && move.Name != "ドラゴンエナジー" && power >= 60)
            {
                finalPower = 60;
            }

            //攻撃補正
            int attackModifier = 4096;
            // Attack modifiers use Round, half away from zero, after each step instead of the
            // truncation of the power chain. Example: two ×6144 steps give 6144, then 6144 × 6144
            // / 4096 = 9216.
            if (attacker.Ability.Name == "スロースタート")
            {
                attackModifier = Round(attackModifier * 2048d / 4096d);
            }
            if (attacker.Ability.Name == "よわき" && attacker.Condition.Hp <= 50)
            {
                attackModifier = Round(attackModifier * 2048d / 4096d);
            }

            // The わざわい abilities on the defender lower the attacker's modifier only when the
            // attacker does not have the same ability.
            if (defender.Ability.Name == "わざわいのうつわ" && attacker.Ability.Name != "わざわいのうつわ" && move.Category == "特殊")
            {
                attackModifier = Round(attackModifier * 3072d / 4096d);
            }
            if (defender.Ability.Name == "わざわいのおふだ" && attacker.Ability.Name != "わざわいのおふだ" && move.Category == "物理")
            {
                attackModifier = Round(attackModifier * 3072d / 4096d);
            }

            // クォークチャージ and こだいかっせい apply whenever the ability is set, to both categories.
            if (attacker.Ability.Name == "クォークチャージ")
            {
                attackModifier = Round(attackModifier * 5325d / 4096d);
            }
            if (attacker.Ability.Name == "こだいかっせい")
            {
                attackModifier = Round(attackModifier * 5325d / 4096d);
            }
            if (attacker.Ability.Name == "トランジスタ" && move.Type == "でんき")
            {
                attackModifier = Round(attackModifier * 5325d / 4096d);
            }
            if (attacker.Ability.Name == "ハドロンエンジン" && attacker.Condition.Field == "エレキフィールド" && move.Category == "特殊")
            {
                attackModifier = Round(attackModifier * 5461d / 4096d);
            }
            if (attacker.Ability.Name == "ひひいろのこどう" && attacker.Condition.Weather == "にほんばれ" && move.Category == "物理")
            {
                attackModifier = Round(attackModifier * 5461d / 4096d);
            }
            if (attacker.Ability.Name == "フラワーギフト" && attacker.Condition.Weather == "にほんばれ" && move.Category == "物理")
            {
                attackModifier = Round(attackModifier * 6144d / 4096d);
            }
            if (attacker.Ability.Name == "こんじょう" && attacker.Condition.StatusAilment != "" && move.Category == "物理")
            {
                attackModifier = Round(attackModifier * 6144d / 4096d);
            }

            // The pinch abilities compare Hp with 33, so Hp 33 qualifies and 34 does not.
            if (attacker.Ability.Name == "しんりょく" && attacker.Condition.Hp <= 33 && move.Type == "くさ")
            {
                attackModifier = Round(attackModifier * 6144d / 4096d);
            }
            if (attacker.Ability.Name == "もうか" && attacker.Condition.Hp <= 33 && move.Type == "ほのお")
            {
                attackModifier = Round(attackModifier * 6144d / 4096d);
            }
            if (attacker.Ability.Name == "げきりゅう" && attacker.Condition.Hp <= 33 && move.Type == "みず")
            {
                attackModifier = Round(attackModifier * 6144d / 4096d);
            }
            if (attacker.Ability.Name == "むしのしらせ" && attacker.Condition.Hp <= 33 && move.Type == "むし")
            {
                attackModifier = Round(attackModifier * 6144d / 4096d);
            }

            if (attacker.Condition.IsFlashFire && move.Type == "ほのお")
            {
                attackModifier = Round(attackModifier * 6144d / 4096d);
            }

            if (attacker.Ability.Name == "サンパワー" && attacker.Condition.Weather == "にほんばれ" && move.Category == "特殊")
            {
                attackModifier = Round(attackModifier * 6144d / 4096d);
            }

            if (attacker.Ability.Name == "いわはこび" && move.Type == "いわ")
            {
                attackModifier = Round(attackModifier * 6144d / 4096d);
            }

            if (attacker.Ability.Name == "はがねつかい" && move.Type == "はがね")
            {
                attackModifier = Round(attackModifier * 6144d / 4096d);
            }
            if (attacker.Ability.Name == "ごりむちゅう" && move.Category == "物理")
            {
                attackModifier = Round(attackModifier * 6144d / 4096d);
            }

            if (attacker.Ability.Name == "りゅうのあぎと" && move.Type == "ドラゴン")
            {
                attackModifier = Round(attackModifier * 6144d / 4096d);
            }

            if (attacker.Ability.Name == "ちからもち" && move.Category == "物理")
            {
                attackModifier = Round(attackModifier * 8192d / 4096d);
            }

            if (attacker.Ability.Name == "ヨガパワー" && move.Category == "物理")
            {
                attackModifier = Round(attackModifier * 8192d / 4096d);
            }

            if (attacker.Ability.Name == "すいほう" && move.Type == "みず")
            {
                attackModifier = Round(attackModifier * 8192d / 4096d);
            }

            if (attacker.Ability.Name == "はりこみ" && defender.Condition.IsChangeNow)
            {
                attackModifier = Round(attackModifier * 8192d / 4096d);
            }

            // Defender abilities that halve fire, ice or ghost moves are folded into the attack
            // modifier rather than the final modifier.
            if (defender.Ability.Name == "あついしぼう")
            {
                if (move.Type == "ほのお" || move.Type == "こおり")
                {
                    attackModifier = Round(attackModifier * 2048d / 4096d);
                }
            }
            if (move.Type == "ほのお")
            {
                if (defender.Ability.Name == "すいほう")
                {
                    attackModifier = Round(attackModifier * 2048d / 4096d);
                }
            }

            if (move.Type == "ゴースト")
            {
                if (defender.Ability.Name == "きよめのしお")
                {
                    attackModifier = Round(attackModifier * 2048d / 4096d);
                }
            }


            if (attacker.Item == "こだわりハチマキ" && move.Category == "物理")
            {
                attackModifier = Round(attackModifier * 6144d / 4096d);
            }

            if (attacker.Item == "こだわりメガネ" && move.Category == "特殊")
            {
                attackModifier = Round(attackModifier * 6144d / 4096d);
            }

            // Species-specific items check the attacker's Name, so only those exact names get the
            // doubling; でんきだま doubles both categories.
            if (attacker.Name == "カラカラ" || attacker.Name == "ガラガラ")
            {
                if (attacker.Item == "ふといホネ" && move.Category == "物理")
                {
                    attackModifier = Round(attackModifier * 8192d / 4096d);
                }
            }
            if (attacker.Name == "パールル")
            {
                if (attacker.Item == "しんかいのキバ" && move.Category == "特殊")
                {
                    attackModifier = Round(attackModifier * 8192d / 4096d);
                }
            }
            if (attacker.Name == "ピカチュウ")
            {
                if (attacker.Item == "でんきだま")
                {
                    attackModifier = Round(attackModifier * 8192d / 4096d);
                }
            }

            // Rank applies before modifiers: stat times ratio is truncated, はりきり multiplies by 1.5
            // with truncation, then the modifier is applied and rounded half down. Example: A 100
            // at rank +1 gives 150, and こだわりハチマキ (6144) gives 150 × 6144 / 4096 = 225.
            double finalAttack = (int)(attack * attackRankRatio);

            if (attacker.Ability.Name == "はりきり" && move.Category == "物理")
            {
                finalAttack = (int)(finalAttack * 3072d / 2048d);
            }

            finalAttack = RoundingToNearest(finalAttack * attackModifier / 4096d);
            if (finalAttack < 1)
            {
                finalAttack = 1;
            }

            //防御補正
            int deffModifier = 4096;//0x1000

            // Defense modifiers follow the attack stage: Round after each step, with わざわいのたま and
            // わざわいのつるぎ lowering the defender's side unless the defender has the same ability.
            if (attacker.Ability.Name == "わざわいのたま" && defender.Ability.Name != "わざわいのたま" && move.Category == "特殊")
            {
                deffModifier = Round(deffModifier * 3072d / 4096d);
            }

            if (attacker.Ability.Name == "わざわいのつるぎ" && defender.Ability.Name != "わざわいのつるぎ" && move.Category == "物理")
            {
                deffModifier = Round(deffModifier * 3072d / 4096d);
            }

            if (defender.Ability.Name == "フラワーギフト" && defender.Condition.Weather == "にほんばれ" && move.Category == "特殊")
            {
                deffModifier = Round(deffModifier * 6144d / 4096d);
            }
            if (defender.Ability.Name == "ふしぎなうろこ" && defender.Condition.StatusAilment != "" && move.Category == "物理")
            {
                deffModifier = Round(deffModifier * 6144d / 4096d);
            }
            if (defender.Ability.Name == "くさのけがわ" && defender.Condition.Field == "グラスフィールド" && move.Category == "物理")
            {
                deffModifier = Round(deffModifier * 6144d / 4096d);
            }

            if (defender.Ability.Name == "ファーコート" && move.Category == "物理")
            {
                deffModifier = Round(deffModifier * 8192d / 4096d);
            }

            // しんかのきせき applies to both categories and does not check which Pokémon holds it.
            if (defender.Item == "しんかのきせき")
            {
                deffModifier = Round(deffModifier * 6144d / 4096d);
            }
            if (defender.Item == "とつげきチョッキ" && move.Category == "特殊")
            {
                deffModifier = Round(deffModifier * 6144d / 4096d);
            }

            if (defender.Name == "パールル")
            {
                if (defender.Item == "しんかいのウロコ" && move.Category == "特殊")
                {
                    deffModifier = Round(deffModifier * 8192d / 4096d);
                }
            }
            if (defender.Name == "メタモン")
            {
                if (defender.Item == "メタルパウダー" && move.Category == "物理")
                {
                    deffModifier = Round(deffModifier * 8192d / 4096d);
                }
            }

            // Sandstorm and snow read defender.Condition.Weather and the defender's types, which
            // already reflect an ordinary tera type; each multiplies the ranked defense by 1.5
            // with truncation before deffModifier is used.
            double finalDefense = (int)(defense * defenseRankRatio);
            if (defender.Condition.Weather == "すなあらし")
            {
                if (defender.Type1 == "いわ" || defender.Type2 == "いわ")
                {
                    if (move.Category == "特殊")
                    {
                        finalDefense = (int)(finalDefense * 6144 / 4096d);
                    }
                }

            }
            if (defender.Condition.Weather == "ゆき")
            {
                if (defender.Type1 == "こおり" || defender.Type2 == "こおり")
                {
                    if (move.Category == "物理")
                    {
                        finalDefense = (int)(finalDefense * 6144 / 4096d);
                    }
                }
            }

            // Example: D 120 with とつげきチョッキ against a special move gives 120 × 6144 / 4096 = 180;
            // the result never drops below 1, which keeps the division in the base formula
            // defined.
            finalDefense = RoundingToNearest(finalDefense * deffModifier / 4096d);
            if (finalDefense < 1)
            {
                finalDefense = 1;
            }

            //ダメージ補正
            int finalModifier = 4096;//0x1000

            // At most one wall applies: IsReflect is checked first for physical moves, then
            // IsLightScreen for special ones, and IsAuroraVeil only when neither of those matched.
            if (defender.Condition.IsReflect && move.Category == "物理")
            {
                finalModifier = Round(finalModifier * 2048d / 4096d);
            }
            else if (defender.Condition.IsLightScreen && move.Category == "特殊")
            {
                finalModifier = Round(finalModifier * 2048d / 4096d);
            }
            else if (defender.Condition.IsAuroraVeil)
            {
                finalModifier = Round(finalModifier * 2048d / 4096d);
            }

            // ブレインフォース 適用時(威力x5120/4096)
            if (attacker.Ability.Name == "ブレインフォース" && typeCompatibilityRate > 1.0)
            {
                // The checks against typeCompatibilityRate > 1.0 count any super-effective result,
                // so both 2 and 4 qualify.
                finalModifier = Round(finalModifier * 5120d / 4096d);
            }

            if (move.Name == "アクセルブレイク" && typeCompatibilityRate > 1.0)
            {
                finalModifier = Round(finalModifier * 5461d / 4096d);
            }
            if (move.Name == "イナズマドライブ" && typeCompatibilityRate > 1.0)
            {
                finalModifier = Round(finalModifier * 5461d / 4096d);
            }
            // いろめがね doubles only resisted hits; immune hits with rate 0 are excluded.
            if (attacker.Ability.Name == "いろめがね" && typeCompatibilityRate < 1.0 && typeCompatibilityRate != 0)
            {
                finalModifier = Round(finalModifier * 8192d / 4096d);
            }
            // もふもふ doubles fire damage here and halves moves whose Makes is 直○ further down, so a
            // fire move with that value gets both steps and ends at ×1.
            if (defender.Ability.Name == "もふもふ" && move.Type == "ほのお")
            {
                finalModifier = Round(finalModifier * 8192d / 4096d);
            }

            if (defender.Ability.Name == "ファントムガード")
            {
                finalModifier = Round(finalModifier * 2048d / 4096d);
            }
            if (defender.Ability.Name == "もふもふ" && move.Makes == "直○")
            {
                finalModifier = Round(finalModifier * 2048d / 4096d);
            }

            // パンクロック on the defender halves moves found in _soundMoveList; on the attacker the
            // same list raised power earlier.
            if (defender.Ability.Name == "パンクロック")
            {
                foreach (string soundMove in _soundMoveList)
                {
                    if (move.Name == soundMove)
                    {
                        finalModifier = Round(finalModifier * 2048d / 4096d);
                        break;
                    }
                }
            }
            if (defender.Ability.Name == "こおりのりんぷん" && move.Category == "特殊")
            {
                finalModifier = Round(finalModifier * 2048d / 4096d);
            }

            if (defender.Ability.Name == "ハードロック" && typeCompatibilityRate > 1.0)
            {
                finalModifier = Round(finalModifier * 3072d / 4096d);
            }
            if (defender.Ability.Name == "フィルター" && typeCompatibilityRate > 1.0)
            {
                finalModifier = Round(finalModifier * 3072d / 4096d);
            }
            if (defender.Ability.Name == "プリズムアーマー" && typeCompatibilityRate > 1.0)
            {
                finalModifier = Round(finalModifier * 3072d / 4096d);
            }

            if (attacker.Item == "たつじんのおび" && typeCompatibilityRate > 1.0)
            {
                finalModifier = Round(finalModifier * 4915d / 4096d);
            }

            if (attacker.Item == "いのちのたま")
            {
                finalModifier = Round(finalModifier * 5324d / 4096d);
            }

            // Halving berries act only on super-effective hits of the listed type; the first
            // matching pair ends the search.
            foreach (String[] berryAndType in _halveBerryList)
            {
                if (defender.Item == berryAndType[0] && move.Type == berryAndType[1] && typeCompatibilityRate > 1.0)
                {
                    finalModifier = Round(finalModifier * 2048d / 4096d);
                    break;
                }
            }

            // The moves punishing IsMinimize double finalModifier with a cast instead of Round;
            // since 8192/4096 is exactly 2, the value matches what Round would give.
            if (move.Name == "ふみつけ" && defender.Condition.IsMinimize)
            {
                finalModifier = (int)(finalModifier * 8192 / 4096.0d);
            }
            if (move.Name == "ハードローラー" && defender.Condition.IsMinimize)
            {
                finalModifier = (int)(finalModifier * 8192 / 4096.0d);
            }
            if (move.Name == "ドラゴンダイブ" && defender.Condition.IsMinimize)
            {
                finalModifier = (int)(finalModifier * 8192 / 4096.0d);
            }
            if (move.Name == "ヒートスタンプ" && defender.Condition.IsMinimize)
            {
                finalModifier = (int)(finalModifier * 8192 / 4096.0d);
            }
            if (move.Name == "フライングプレス" && defender.Condition.IsMinimize)
            {
                finalModifier = (int)(finalModifier * 8192 / 4096.0d);
            }
            if (move.Name == "のしかかり" && defender.Condition.IsMinimize)
            {
                finalModifier = (int)(finalModifier * 8192 / 4096.0d);
            }

            if (move.Name == "ヘビーボンバー" && defender.Condition.IsMinimize)
            {
                finalModifier = (int)(finalModifier * 8192 / 4096.0d);
            }
            //ダメージ量を求める
            double dmg = ((attacker.Level * 2 / 5) + 2);
            // Base damage: the level term uses integer division, then level term × power × attack
            // / defense is truncated, divided by 50 with 2 added, and truncated again. Example:
            // level 50 gives 22; with power 80, attack 100 and defense 100, 22 × 80 × 100 / 100 =
            // 1760, and 1760 / 50 + 2 = 37.2 becomes 37.
            dmg = (int)(dmg * finalPower * finalAttack / finalDefense);
            dmg = (int)(dmg / 50d + 2);

            //天気
            if (move.Type == "ほのお" && defender.Condition.Weather == "あめ")
            {
                // Weather factors read the defender's condition and round half down: 37 × 1.5 =
                // 55.5 becomes 55.
                dmg = RoundingToNearest(dmg * 2048 / 4096d);
            }
            if (move.Type == "みず" && defender.Condition.Weather == "にほんばれ")
            {
                dmg = RoundingToNearest(dmg * 2048 / 4096d);
            }
            if (move.Type == "ほのお" && defender.Condition.Weather == "にほんばれ")
            {
                dmg = RoundingToNearest(dmg * 6144 / 4096d);
            }
            if (move.Type == "みず" && defender.Condition.Weather == "あめ")
            {
                dmg = RoundingToNearest(dmg * 6144 / 4096d);
            }

            if (defender.Condition.PreviewTurnsMove != null
                && defender.Condition.PreviewTurnsMove.Name == "きょけんとつげき")
            {
                // Doubles damage when the defender's previewed move is きょけんとつげき; a null
                // PreviewTurnsMove is skipped before Name is read.
                dmg = RoundingToNearest(dmg * 8192 / 4096d);
            }

            //乱数補正
            damages[0] = dmg;
            // The 85% end is truncated: 37 × 0.85 = 31.45 gives 31.
            damages[1] = (int)(dmg * minRandomRatio);

            //タイプ一致補正
            if (attacker.Condition.TerastalType != "なし" && attacker.Condition.TerastalType != "ステラ")
            {
                // Same-type bonus with an ordinary tera type: tera and original type both match
                // the move gives ×2 (×2.25 with てきおうりょく); only the tera type matches gives ×1.5
                // (×2 with てきおうりょく); only an original type matches gives ×1.5. Each end is rounded
                // half down, e.g. 37 × 1.5 = 55.5 gives 55.
                if (attacker.Condition.TerastalType == move.Type && (attacker.Type1 == move.Type || attacker.Type2 == move.Type))
                {
                    if (attacker.Ability.Name == "てきおうりょく")
                    {
                        damages[0] = damages[0] * 9216 / 4096;
                        damages[0] = RoundingToNearest(damages[0]);
                        damages[1] = damages[1] * 9216 / 4096;
                        damages[1] = RoundingToNearest(damages[1]);
                    }
                    else
                    {
                        damages[0] = damages[0] * 2;
                        damages[0] = RoundingToNearest(damages[0]);
                        damages[1] = damages[1] * 2;
                        damages[1] = RoundingToNearest(damages[1]);

                    }
                }
                else if (attacker.Condition.TerastalType == move.Type)
                {
                    if (attacker.Ability.Name == "てきおうりょく")
                    {
                        damages[0] = damages[0] * 2;
                        damages[0] = RoundingToNearest(damages[0]);
                        damages[1] = damages[1] * 2;
                        damages[1] = RoundingToNearest(damages[1]);
                    }
                    else
                    {
                        damages[0] = damages[0] * 6144 / 4096;
                        damages[0] = RoundingToNearest(damages[0]);
                        damages[1] = damages[1] * 6144 / 4096;
                        damages[1] = RoundingToNearest(damages[1]);
                    }
                }
                else if (attacker.Type1 == move.Type || attacker.Type2 == move.Type)
                {
                    damages[0] = damages[0] * 6144 / 4096;
                    damages[0] = RoundingToNearest(damages[0]);
                    damages[1] = damages[1] * 6144 / 4096;
                    damages[1] = RoundingToNearest(damages[1]);
                }
            }
            else if (attacker.Condition.TerastalType == "ステラ")
            {
                // A ステラ attacker gets a bonus only for move types not yet in UseTypeForTerastal:
                // ×2 when an original type matches, otherwise ×4915/4096; a type already used gets
                // nothing.
                if (!attacker.Condition.UseTypeForTerastal.Contains(move.Type))
                {
                    if (attacker.Type1 == move.Type || attacker.Type2 == move.Type)
                    {
                        damages[0] = damages[0] * 8192 / 4096;
                        damages[0] = RoundingToNearest(damages[0]);
                        damages[1] = damages[1] * 8192 / 4096;
                        damages[1] = RoundingToNearest(damages[1]);
                    }
                    else
                    {
                        damages[0] = damages[0] * 4915 / 4096;
                        damages[0] = RoundingToNearest(damages[0]);
                        damages[1] = damages[1] * 4915 / 4096;
                        damages[1] = RoundingToNearest(damages[1]);
                    }
                }
            }
            else if (attacker.Type1 == move.Type || attacker.Type2 == move.Type)
            {
                // Without a tera type, a match with an original type gives ×1.5, or ×2 with
                // てきおうりょく.
                if (attacker.Ability.Name == "てきおうりょく")
                {
                    damages[0] = damages[0] * 2;
                    damages[0] = RoundingToNearest(damages[0]);
                    damages[1] = damages[1] * 2;
                    damages[1] = RoundingToNearest(damages[1]);
                }
                else
                {
                    damages[0] = damages[0] * 6144 / 4096;
                    damages[0] = RoundingToNearest(damages[0]);
                    damages[1] = damages[1] * 6144 / 4096;
                    damages[1] = RoundingToNearest(damages[1]);
                }
            }

            //タイプ相性
            damages[0] = (int)(damages[0] * typeCompatibilityRate);
            // The type factor truncates: 55 × 2 = 110 and 46 × 2 = 92.
            damages[1] = (int)(damages[1] * typeCompatibilityRate);

            //やけど
            if (attacker.Condition.StatusAilment == "やけど" && move.Category == "物理")
            {
                // The burn halving applies only to physical moves, after the type factor and
                // before finalModifier, with halves rounded down.
                damages[0] = damages[0] * 2048 / 4096d;
                damages[0] = RoundingToNearest(damages[0]);
                damages[1] = damages[1] * 2048 / 4096d;
                damages[1] = RoundingToNearest(damages[1]);
            }

            //Final補正
            damages[0] = damages[0] * finalModifier / 4096d;
            damages[1] = damages[1] * finalModifier / 4096d;

            // finalModifier is applied as a fraction of 4096 and rounded half down; with 2048, a
            // damage of 110 becomes 55.
            damages[0] = RoundingToNearest(damages[0]);
            damages[1] = RoundingToNearest(damages[1]);

            // An immune hit may stay at 0; any other hit is raised to at least 1 on both ends.
            if (typeCompatibilityRate != 0)
            {
                if (damages[0] < 1)
                {
                    damages[0] = 1;
                }
                if (damages[1] < 1)
                {
                    damages[1] = 1;
                }
            }

            //防御側の現在のHPに対する%
            damages[2] = damages[0] / defenderStats[Constants.IndexH] * 100;
            damages[3] = damages[1] / defenderStats[Constants.IndexH] * 100;

            // Percent figures are rounded up at two decimals, then rounded to one. Example: 110
            // against H 150 is 73.333…, the ceiling gives 73.34, and Math.Round gives 73.3.
            damages[2] = Math.Ceiling(damages[2] * 100) / 100;
            damages[3] = Math.Ceiling(damages[3] * 100) / 100;

            damages[2] = Math.Round(damages[2] * 10) / 10;
            damages[3] = Math.Round(damages[3] * 10) / 10;
            return damages;

        }

        // ランク補正倍率に変換する
        public static double GetRankRatio(int rank)
        {
            // ステータス補正値
            double numerator = 2;
            // Example: rank +2 gives (2+2)/2 = 2, rank -1 gives 2/(2+1), about 0.667, and rank 0
            // gives 2/2 = 1. No clamping is done, so whatever range the caller passes carries
            // through.
            double denominator = 2;
            if (rank > 0)
            {
                numerator = numerator + rank;
            }
            else
            {
                denominator = denominator + rank * -1;
            }
            return numerator / denominator;
        }

        /// <summary>
        /// Enemy window moves are computed with the enemy attacking the own Pokémon, own window
        /// moves with the own Pokémon attacking the enemy.
        /// </summary>
        public void SetEnemyAndMyPokemonMovesDamage()
        {
            SetPokemonMovesDamage(EnemyDataWindow, true);
            SetPokemonMovesDamage(MyDataWindow, false);
        }

        /// <summary>
        /// Builds one display string per move, in the order of pokemon.Moves, and passes the whole
        /// list to the window even when some entries are empty. Nothing is set when the Pokémon is
        /// missing or has no moves.
        /// </summary>
        public void SetPokemonMovesDamage(DataWindow dataWindow, bool isEnemy)
        {
            if (dataWindow.Pokemon == null)
            {
                return;
            }
            Pokemon pokemon = dataWindow.Pokemon;
            if (pokemon.Moves.Count > 0)
            {
                ObservableCollection<string> damageList = new ObservableCollection<string>();
                for (int i = 0; i < pokemon.Moves.Count; i++)
                {
                    var damage = GetDamage(isEnemy, pokemon.Moves[i]);
                    if (damage == null)
                    {
                        damageList.Add("");
                    }
                    else if (damage.Count() == 4)
                    {
                        // Format is min～max(min%～max%), e.g. 92～110(61.3%～73.3%); damages[1] and
                        // damages[3] hold the 85% end.
                        damageList.Add(String.Format("{0}～{1}({2}%～{3}%)", damage[1], damage[0], damage[3], damage[2]));
                    }
                    else
                    {
                        damageList.Add("");
                    }
                }
                dataWindow.SetMoveDamage(damageList);
            }
        }

        /// <summary>
        /// Instance fields with initializers, so they exist before the constructor body adds their
        /// texts; each window instance has its own pair of lists.
        /// </summary>
        private readonly List<string> _canDoList = new List<string>();
        private readonly List<string> _canNotDoList = new List<string>();

        // 攻撃タイプごとの相性表(防御タイプ, 倍率)
        private static readonly Dictionary<string, Dictionary<string, double>> _typeChart = new Dictionary<string, Dictionary<string, double>>()
        {
            { "ノーマル", new Dictionary<string, double>() { { "ゴースト", 0 }, { "いわ", 0.5 }, { "はがね", 0.5 } } },
            { "ほのお", new Dictionary<string, double>() { { "ほのお", 0.5 }, { "みず", 0.5 }, { "くさ", 2 }, { "こおり", 2 }, { "むし", 2 }, { "いわ", 0.5 }, { "ドラゴン", 0.5 }, { "はがね", 2 } } },
            { "みず", new Dictionary<string, double>() { { "ほのお", 2 }, { "みず", 0.5 }, { "くさ", 0.5 }, { "じめん", 2 }, { "いわ", 2 }, { "ドラゴン", 0.5 } } },
            { "でんき", new Dictionary<string, double>() { { "みず", 2 }, { "でんき", 0.5 }, { "くさ", 0.5 }, { "じめん", 0 }, { "ひこう", 2 }, { "ドラゴン", 0.5 } } },
            { "くさ", new Dictionary<string, double>() { { "ほのお", 0.5 }, { "みず", 2 }, { "くさ", 0.5 }, { "どく", 0.5 }, { "じめん", 2 }, { "ひこう", 0.5 }, { "むし", 0.5 }, { "いわ", 2 }, { "ドラゴン", 0.5 }, { "はがね", 0.5 } } },
            { "こおり", new Dictionary<string, double>() { { "ほのお", 0.5 }, { "みず", 0.5 }, { "くさ", 2 }, { "こおり", 0.5 }, { "じめん", 2 }, { "ひこう", 2 }, { "ドラゴン", 2 }, { "はがね", 0.5 } } },
            { "かくとう", new Dictionary<string, double>() { { "ノーマル", 2 }, { "こおり", 2 }, { "どく", 0.5 }, { "ひこう", 0.5 }, { "エスパー", 0.5 }, { "むし", 0.5 }, { "いわ", 2 }, { "ゴースト", 0 }, { "あく", 2 }, { "はがね", 2 }, { "フェアリー", 0.5 } } },
            { "どく", new Dictionary<string, double>() { { "くさ", 2 }, { "どく", 0.5 }, { "じめん", 0.5 }, { "いわ", 0.5 }, { "ゴースト", 0.5 }, { "はがね", 0 }, { "フェアリー", 2 } } },
            { "じめん", new Dictionary<string, double>() { { "ほのお", 2 }, { "でんき", 2 }, { "くさ", 0.5 }, { "どく", 2 }, { "ひこう", 0 }, { "むし", 0.5 }, { "いわ", 2 }, { "はがね", 2 } } },
            { "ひこう", new Dictionary<string, double>() { { "でんき", 0.5 }, { "くさ", 2 }, { "かくとう", 2 }, { "むし", 2 }, { "いわ", 0.5 }, { "はがね", 0.5 } } },
            { "エスパー", new Dictionary<string, double>() { { "かくとう", 2 }, { "どく", 2 }, { "エスパー", 0.5 }, { "あく", 0 }, { "はがね", 0.5 } } },
            { "むし", new Dictionary<string, double>() { { "ほのお", 0.5 }, { "くさ", 2 }, { "かくとう", 0.5 }, { "どく", 0.5 }, { "ひこう", 0.5 }, { "エスパー", 2 }, { "ゴースト", 0.5 }, { "あく", 2 }, { "はがね", 0.5 }, { "フェアリー", 0.5 } } },
            { "いわ", new Dictionary<string, double>() { { "ほのお", 2 }, { "こおり", 2 }, { "かくとう", 0.5 }, { "じめん", 0.5 }, { "ひこう", 2 }, { "むし", 2 }, { "はがね", 0.5 } } },
            { "ゴースト", new Dictionary<string, double>() { { "ノーマル", 0 }, { "エスパー", 2 }, { "ゴースト", 2 }, { "あく", 0.5 } } },
            { "ドラゴン", new Dictionary<string, double>() { { "ドラゴン", 2 }, { "はがね", 0.5 }, { "フェアリー", 0 } } },
            { "あく", new Dictionary<string, double>() { { "かくとう", 0.5 }, { "エスパー", 2 }, { "ゴースト", 2 }, { "あく", 0.5 }, { "フェアリー", 0.5 } } },
            { "はがね", new Dictionary<string, double>() { { "ほのお", 0.5 }, { "みず", 0.5 }, { "でんき", 0.5 }, { "こおり", 2 }, { "いわ", 2 }, { "はがね", 0.5 }, { "フェアリー", 2 } } },
            { "フェアリー", new Dictionary<string, double>() { { "ほのお", 0.5 }, { "かくとう", 2 }, { "どく", 0.5 }, { "ドラゴン", 2 }, { "あく", 2 }, { "はがね", 0.5 } } },
        };

        // タイプ相性の倍率を求める
        private double GetTypeCompatibilityRate(string attackType, string defenseType1, string defenseType2, string attackTerastalType, string defenseTerastalType)
        {
            // A "ステラ" move of a "ステラ" attacker against any terastallized defender returns 2.
            // Otherwise a null move type, or one with no row in the chart (such as "なし" or
            // "ステラ"), gives 1. Pairs missing from a row count as 1.
            if (attackTerastalType == "ステラ" && attackType == "ステラ" && defenseTerastalType != "なし")
            {
                return 2;
            }

            // Example: ほのお against くさ/はがね multiplies 2 × 2 = 4; でんき against みず/じめん stops at the 0
            // entry and returns 0. When both defense types are equal, the row entry is counted
            // once.
            double rate = 1;
            Dictionary<string, double> chart;
            if (attackType == null || !_typeChart.TryGetValue(attackType, out chart))
            {
                return rate;
            }

            foreach (var pair in chart)
            {
                if (defenseType1 == pair.Key || defenseType2 == pair.Key)
                {
                    if (pair.Value == 0)
                    {
                        return 0;
                    }
                    rate *= pair.Value;
                }
            }
            return rate;
        }

        /// <summary>
        /// Opens a modeless window over _canDoList; every click opens another window.
        /// </summary>
        private void ButtonCanDoList_Click(object sender, RoutedEventArgs e)
        {
            ListViewWindow listViewWindow = new ListViewWindow(_canDoList);
            listViewWindow.Show();
        }
        private void ButtonCanNotDoList_Click(object sender, RoutedEventArgs e)
        {
            ListViewWindow listViewWindow = new ListViewWindow(_canNotDoList);
            listViewWindow.Show();
        }

        /// <summary>
        /// Rounds half away from zero: 2.5 becomes 3 and -2.5 becomes -3; used by the attack,
        /// defense and final modifier chains.
        /// </summary>
        private int Round(double value)
        {
            return (int)(Math.Round(value, MidpointRounding.AwayFromZero));
        }

        /// <summary>
        /// Rounds half down as ceiling of value minus 0.5, so 55.5 becomes 55 and 55.6 becomes 56;
        /// used for power, attack, defense and the damage steps.
        /// </summary>
        private int RoundingToNearest(double value)
        {
            return (int)(Math.Ceiling(value - 0.5));
        }
    }
}
