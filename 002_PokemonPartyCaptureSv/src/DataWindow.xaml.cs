/*
 * Backs a WPF window that edits one side's party of up to 12 Pokémon. The user adds members by id,
 * then picks a form, ability, item, Tera type, a nature and effort preset, and stat ranks, and the
 * window keeps the current Pokemon object in step with those controls. Selecting a party slot
 * rebuilds the form list, and selecting a form runs SetPokemon, which restores that slot's saved
 * indexes and fills every other control. Four per-slot index lists of fixed length 12 remember
 * choices per slot and are shifted whenever members are inserted or removed. Stat text in the form
 * H-A-B-C-D-S is computed from base stats, a preset string and nature multipliers loaded from two
 * embedded CSV files. Most changes end by asking the owning FullAutoModeWindow to recompute move
 * damage, so Owner must be set to one before those handlers run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Csv;

namespace PokemonPartyCaptureSv
{
    /// <summary>
    /// DataWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class DataWindow : Window
    {
        /// <summary>
        /// Party members in slot order; slot i matches entry i of the ComboBoxPokemons Uri list and
        /// of the four per-slot index lists, so every add or remove must touch them together.
        /// </summary>
        public List<Pokemon> Pokemons { get; set; } = new List<Pokemon>();
        /// <summary>
        /// Forms of the selected member as returned by FullAutoModeWindow.GetPokemonSpecies;
        /// ComboBoxVarieties shows their Uris in the same order, so a ComboBoxVarieties index is an
        /// index into this list.
        /// </summary>
        private List<Pokemon> _pokemonVarieties = new List<Pokemon>();
        /// <summary>
        /// The Pokemon whose details the controls show and edit; ClearDataWindow sets it to null,
        /// and several handlers check for null so they do nothing while no member is loaded.
        /// </summary>
        public Pokemon Pokemon { get; set; } = new Pokemon();

        /// <summary>
        /// Item sources for the two image combo boxes; because they are observable, adding,
        /// inserting or clearing here updates the boxes directly.
        /// </summary>
        private ObservableCollection<Uri> _pokemonUriForComboBoxPokemons = new ObservableCollection<Uri>();
        private ObservableCollection<Uri> _pokemonUriForComboBoxVarieties = new ObservableCollection<Uri>();
        /// <summary>
        /// Rows from nature.csv: a name plus six multipliers in H, A, B, C, D, S order.
        /// </summary>
        private List<Nature> _natures = new List<Nature>();
        /// <summary>
        /// Six effort values rebuilt by SetStats from the selected preset text, one per stat letter
        /// in H, A, B, C, D, S order.
        /// </summary>
        private List<Stat> _effortValues = new List<Stat>();
        /// <summary>
        /// Preset strings from nature_and_effort_values.csv, used as the ComboBoxStats items;
        /// ComboBoxStats_DropDownClosed treats index 0 as a request to estimate again from base
        /// stats.
        /// </summary>
        private List<string> _sourceNatureAndEffortValuesList = new List<string>();
        /// <summary>
        /// Per-slot remembered selections for form, ability, Tera type and item, indexed by party
        /// slot; ClearDataWindow fills each list with 12 zeros, and insert and remove keep the
        /// length at 12.
        /// </summary>
        private List<int> _varietesIndexes = new List<int>();
        private List<int> _abilitiesIndexs = new List<int>();
        private List<int> _terastalTypeIndex = new List<int>();
        private List<int> _itemsIndexs = new List<int>();

        /// <summary>
        /// True for the opposing side; SetPokemon then forces the item to the "アイテムなし" entry.
        /// </summary>
        private bool _isEnemy;

        public DataWindow(bool isEnemy)
        {
            this.InitializeComponent();

            // ItemsSource is bound once here; later code only changes the contents of these
            // collections.
            ComboBoxPokemons.ItemsSource = _pokemonUriForComboBoxPokemons;
            ComboBoxVarieties.ItemsSource = _pokemonUriForComboBoxVarieties;
            ComboBoxTerastalType.ItemsSource = FullAutoModeWindow.Type;
            ComboBoxTerastalType.SelectedIndex = 0;
            // ClearDataWindow at the end of the constructor replaces this with "補正後".
            TextBlockCalculatedS.DataContext = "実数値";

            _isEnemy = isEnemy;

            // The CSVs load once per window; ClearDataWindow does not clear them, so they outlive
            // resets.
            LoadNatureCsv();
            LoadNatureAndEffortValuesCsv();

            // Fills the per-slot index lists; without this call they would be empty, and any slot
            // lookup would throw.
            ClearDataWindow();
        }

        /// <summary>
        /// Selects the party slot holding id, and ComboBoxPokemons_SelectionChanged then reloads
        /// that slot's forms and details. Returns true only when the slot is found and differs from
        /// the current selection; an unknown id, an id not in the party, or the already selected id
        /// all give false.
        /// </summary>
        public bool SetDataWindow(string id)
        {
            if (FullAutoModeWindow.GetPokemon(id) == null)
            {
                return false;
            }

            bool isContained = false;
            int index = 0;
            // The first matching member wins if the same id appears more than once.
            for (int i = 0; i < Pokemons.Count; i++)
            {
                if (Pokemons[i].Id == id)
                {
                    isContained = true;
                    index = i;
                    break;
                }
            }

            if (isContained)
            {
                if (index != ComboBoxPokemons.SelectedIndex)
                {
                    ComboBoxPokemons.SelectedIndex = index;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// pokemonのUriを追加する
        /// </summary>
        /// <param name="id">追加するPokemonのID</param>
        /// <param name="insertIndex">挿入するIndex</param>
        public bool AddComboBoxPokemons(string id, int insertIndex = -1)
        {
            // Refuses once Pokemons already holds more than 12 entries; TextBoxAddPokemon_KeyUp
            // adds to Pokemons before calling, so the count here already includes the new member.
            if (Pokemons.Count > 12)
            {
                return false;
            }

            // Only the Uri list and the per-slot indexes change here; keeping Pokemons aligned is
            // left to the caller.
            Pokemon pokemon = FullAutoModeWindow.GetPokemon(id);
            if (pokemon == null)
            {
                return false;
            }

            // A negative insertIndex appends; no shift is needed because the new slot's entries
            // already exist in the 12-long lists.
            if (insertIndex < 0)
            {
                _pokemonUriForComboBoxPokemons.Add(pokemon.Uri);
            }
            else
            {
                _pokemonUriForComboBoxPokemons.Insert(insertIndex, pokemon.Uri);
                // The inserted member starts with default stored indexes; those behind it move down.
                foreach (List<int> indexes in new[] { _varietesIndexes, _abilitiesIndexs, _terastalTypeIndex, _itemsIndexs })
                {
                    // Insert followed by RemoveAt keeps each list at 12 entries: inserting at 1
                    // into [3,1,0,...] gives [3,0,1,0,...], and the final entry is dropped.
                    indexes.Insert(insertIndex, 0);
                    indexes.RemoveAt(indexes.Count - 1);
                }
            }

            return true;
        }

        /// <summary>
        /// ポケモンを削除する
        /// </summary>
        /// <param name="removeIndex">削除するポケモンのインデックス</param>
        /// <param name="id">削除するポケモンのID</param>
        public void RemovePokemon(int removeIndex, string id)
        {
            // A negative index or an empty id returns without changes; an index at or beyond the
            // member count makes List.RemoveAt throw ArgumentOutOfRangeException.
            if (removeIndex < 0)
            {
                return;
            }

            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            FullAutoModeWindow.GetPokemon(id);

            // Both lists lose the same slot so that they stay aligned.
            Pokemons.RemoveAt(removeIndex);
            _pokemonUriForComboBoxPokemons.RemoveAt(removeIndex);
            // The stored per-slot indexes move up with the members behind the removed one.
            foreach (List<int> indexes in new[] { _varietesIndexes, _abilitiesIndexs, _terastalTypeIndex, _itemsIndexs })
            {
                indexes.RemoveAt(removeIndex);
                // Appending 0 keeps each list at 12 entries: removing slot 0 from [2,5,0,...]
                // gives [5,0,...,0].
                indexes.Add(0);
            }
        }

        /// <summary>
        /// ポケモンのリストのImageを更新
        /// </summary>
        private void SetComboBoxVarietiesImages()
        {
            // With no slot selected there is nothing to load, as is the case after
            // ClearDataWindow.
            if (ComboBoxPokemons.SelectedIndex < 0)
            {
                return;
            }

            Pokemon pokemon = Pokemons[ComboBoxPokemons.SelectedIndex];
            // Its order defines the ComboBoxVarieties indexes that are stored in _varietesIndexes.
            List<Pokemon> varietyList = FullAutoModeWindow.GetPokemonSpecies(pokemon.Id);

            _pokemonVarieties.Clear();
            // Emptying the Uri list first keeps old forms from staying in ComboBoxVarieties.
            _pokemonUriForComboBoxVarieties.Clear();
            _pokemonVarieties = varietyList;

            foreach (var pokemonVariety in varietyList)
            {
                _pokemonUriForComboBoxVarieties.Add(pokemonVariety.Uri);
            }

            // A nonzero stored index means a form was picked for this slot earlier, so it is
            // restored; zero falls back to matching by Form.
            if (_varietesIndexes[ComboBoxPokemons.SelectedIndex] != 0)
            {
                // A stored index of 3 with only 2 forms listed resets to 0, and form 0 is
                // selected.
                if (_varietesIndexes[ComboBoxPokemons.SelectedIndex] >= ComboBoxVarieties.Items.Count)
                {
                    // ポケモンの数が配列外の数の場合、index=0に
                    _varietesIndexes[ComboBoxPokemons.SelectedIndex] = 0;
                }

                // When the selection changes, ComboBoxVarieties_SelectionChanged runs and loads
                // the chosen form through SetPokemon.
                ComboBoxVarieties.SelectedIndex = _varietesIndexes[ComboBoxPokemons.SelectedIndex];
            }
            else
            {
                // Zero can also mean nothing was ever chosen, so the form equal to the member's
                // own Form is looked up; if none matches, the selection stays unchanged.
                for (int i = 0; i < _pokemonVarieties.Count; i++)
                {
                    // ほかの見た目を検索
                    if (_pokemonVarieties[i].Form == pokemon.Form)
                    {
                        ComboBoxVarieties.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Poekmonに情報を入力する
        /// </summary>
        /// <param name="p"></param>
        public void SetPokemon(Pokemon p)
        {
            // Both a slot and a form must be selected, because the slot index keys every per-slot
            // list read below.
            if (ComboBoxPokemons.SelectedIndex < 0)
            {
                return;
            }
            if (ComboBoxVarieties.SelectedIndex < 0)
            {
                return;
            }

            // Remembers the form for this slot so SetComboBoxVarietiesImages can restore it later.
            _varietesIndexes[ComboBoxPokemons.SelectedIndex] = ComboBoxVarieties.SelectedIndex;
            this.Pokemon = p;

            TextBlockType1.Text = this.Pokemon.Type1;
            TextBlockType2.Text = this.Pokemon.Type2;

            // The abilities are copied into a new list, so the blank Ability appended as the last
            // choice never enters the Pokemon's own Abilities.
            List<Ability> abilities = new List<Ability>();
            foreach (Ability ability in this.Pokemon.Abilities)
            {
                abilities.Add(ability);
            }

            abilities.Add(new Ability());

            ComboBoxAbilities.ItemsSource = abilities;
            // Restores the slot's saved ability; ComboBoxAbilities_SelectionChanged reacts to a
            // change by showing the flavor text and recalculating damage, and the next line also
            // writes the selection into the Pokemon directly.
            ComboBoxAbilities.SelectedIndex = _abilitiesIndexs[ComboBoxPokemons.SelectedIndex];
            this.Pokemon.Ability = (Ability)ComboBoxAbilities.SelectedItem;

            ComboBoxStats.ItemsSource = _sourceNatureAndEffortValuesList;
            // The estimate is matched against the CSV strings; SetStats reads by
            // ComboBoxStats.SelectedIndex, so the estimate only takes effect when it equals one of
            // those strings exactly.
            ComboBoxStats.SelectedValue = GetNatureAndEffortValues(p.BaseStats);
            // Writes the computed H-A-B-C-D-S text that GetStats and GetStatsCalcRankS parse
            // later.
            SetStats();

            // Restores the Tera type; the combo's change handler also writes the type and stores
            // the index.
            SetTerastalType(_terastalTypeIndex[ComboBoxPokemons.SelectedIndex]);

            // Passing false leaves damage calculation to the single owner call at the end of this
            // method.
            SetItems(false);
            if (_isEnemy)
            {
                // An opposing member gets the "アイテムなし" entry that SetItems appended; if Items was
                // empty, nothing was appended and no item is selected.
                ComboBoxItem.SelectedValue = "アイテムなし";
            }

            // Pokemon.Item ends up holding either the slot's saved item or, for an enemy, the
            // no-item entry.
            this.Pokemon.Item = (string)ComboBoxItem.SelectedItem;

            SetMoves(false);

            // Each bar change writes all five bars into Pokemon (SetRanks): read the ranks first.
            Condition ranks = new Condition(this.Pokemon.Condition);
            // Each assignment that moves a bar raises ScrollBar_ValueChanged, which calls
            // SetRanks(true), so damage is recalculated before all five bars are set.
            ScrollBarA.Value = ranks.RankA;
            ScrollBarB.Value = ranks.RankB;
            ScrollBarC.Value = ranks.RankC;
            ScrollBarD.Value = ranks.RankD;
            ScrollBarS.Value = ranks.RankS;
            // Refreshes the shown speed even when none of the bars moved.
            TextBlockCalculatedS.DataContext = GetStatsCalcRankS(ComboBoxStats.Text, this.Pokemon.Condition.RankS);

            ((FullAutoModeWindow)Owner).SetEnemyAndMyPokemonMovesDamage();
        }

        /// <summary>
        /// 実数値から性格補正と努力値の一致から性格と努力値を推定し、返す
        /// </summary>
        /// <param name="stats"></param>
        /// <returns></returns>
        private string GetNatureAndEffortValues(List<Stat> stats)
        {
            // Fallback returned only when a stat name falls outside H, A, B, C, D, S, because
            // every inner switch lists all five other names. Callers here pass BaseStats, so the
            // estimate is made from base stats.
            string str = "ようき AS252";

            // CopyTo into a 6-slot array leaves the caller's list unsorted; a list with more than
            // six entries makes CopyTo throw ArgumentException.
            Stat[] statArray = new Stat[6];
            stats.CopyTo(statArray);
            List<Stat> targetStats = statArray.ToList();
            // Sorts in descending order by Value; List.Sort is unstable, so the order between two
            // equal stats is not fixed.
            targetStats.Sort((a, b) => b.Value - a.Value);

            // The preset is chosen from the names of the highest, the second and sometimes the
            // third stat. For example, H95 A125 B79 C60 D100 S81 sorts to A, D, H, and case A then
            // D with H third gives いじっぱり HA252.
            switch (targetStats[0].Name)
            {
                case "H":
                    // With H highest, the second stat picks the paired stat; for B, D and S, a
                    // third stat of A decides between two presets.
                    switch (targetStats[1].Name)
                    {
                        case "A":
                            //いじっぱり
                            str = "いじっぱり HA252";
                            break;
                        case "B":
                            if (targetStats[2].Name == "A")
                            {
                                //わんぱく
                                str = "わんぱく HB252";
                            }
                            else
                            {
                                //ずぶとい
                                str = "ずぶとい HB252";
                            }
                            break;
                        case "C":
                            //ひかえめ
                            str = "ひかえめ HC252";
                            break;
                        case "D":
                            if (targetStats[2].Name == "A")
                            {
                                //しんちょう
                                str = "しんちょう HD252";
                            }
                            else
                            {
                                //おだやか
                                str = "おだやか HD252";
                            }
                            break;
                        case "S":
                            if (targetStats[2].Name == "A")
                            {
                                //ようき
                                str = "ようき AS252";
                            }
                            else
                            {
                                //おくびょう
                                str = "おくびょう CS252";
                            }
                            break;
                    }
                    break;
                case "A":
                    // With A highest, H second, or H third after C or D, gives the H-A preset;
                    // every other order gives the A-S preset.
                    switch (targetStats[1].Name)
                    {
                        case "H":
                            //いじっぱり
                            str = "いじっぱり HA252";
                            break;
                        case "B":
                            //ようき
                            str = "ようき AS252";
                            break;
                        case "C":
                            if (targetStats[2].Name == "H")
                            {
                                //いじっぱり
                                str = "いじっぱり HA252";
                            }
                            else
                            {
                                //ようき
                                str = "ようき AS252";
                            }
                            break;
                        case "D":
                            if (targetStats[2].Name == "H")
                            {
                                //いじっぱり
                                str = "いじっぱり HA252";
                            }
                            else
                            {
                                //ようき
                                str = "ようき AS252";
                            }
                            break;
                        case "S":
                            //ようき
                            str = "ようき AS252";
                            break;
                    }
                    break;
                case "B":
                    // With B highest, a third stat of A after H, D or S picks the A-side preset,
                    // while C second uses H third to choose between H-A and A-S.
                    switch (targetStats[1].Name)
                    {
                        case "H":
                            if (targetStats[2].Name == "A")
                            {
                                //わんぱく
                                str = "わんぱく HB252";
                            }
                            else
                            {
                                //ずぶとい
                                str = "ずぶとい HB252";
                            }
                            break;
                        case "A":
                            //いじっぱり
                            str = "いじっぱり HA252";
                            break;
                        case "C":
                            if (targetStats[2].Name == "H")
                            {
                                //いじっぱり
                                str = "いじっぱり HA252";
                            }
                            else
                            {
                                //ようき
                                str = "ようき AS252";
                            }
                            break;
                        case "D":
                            if (targetStats[2].Name == "A")
                            {
                                //わんぱく
                                str = "わんぱく HB252";
                            }
                            else
                            {
                                //ずぶとい
                                str = "ずぶとい HB252";
                            }
                            break;
                        case "S":
                            if (targetStats[2].Name == "A")
                            {
                                //ようき
                                str = "ようき AS252";
                            }
                            else
                            {
                                //おくびょう
                                str = "おくびょう CS252";
                            }
                            break;
                    }
                    break;
                case "C":
                    // With C highest, H second, or H third after A, B or D, gives the H-C preset;
                    // every other order, including S second, gives C-S.
                    switch (targetStats[1].Name)
                    {
                        case "H":
                            //ひかえめ
                            str = "ひかえめ HC252";
                            break;
                        case "A":
                            if (targetStats[2].Name == "H")
                            {
                                //ひかえめ
                                str = "ひかえめ HC252";
                            }
                            else
                            {
                                //おくびょう
                                str = "おくびょう CS252";
                            }
                            break;
                        case "B":
                            if (targetStats[2].Name == "H")
                            {
                                //ひかえめ
                                str = "ひかえめ HC252";
                            }
                            else
                            {
                                //おくびょう
                                str = "おくびょう CS252";
                            }
                            break;
                        case "D":
                            if (targetStats[2].Name == "H")
                            {
                                //ひかえめ
                                str = "ひかえめ HC252";
                            }
                            else
                            {
                                //おくびょう
                                str = "おくびょう CS252";
                            }
                            break;
                        case "S":
                            //おくびょう
                            str = "おくびょう CS252";
                            break;
                    }
                    break;
                case "D":
                    // With D highest, the second stat picks the preset family and the third stat,
                    // A or H, chooses within it.
                    switch (targetStats[1].Name)
                    {
                        case "H":
                            if (targetStats[2].Name == "A")
                            {
                                //しんちょう
                                str = "しんちょう HD252";
                            }
                            else
                            {
                                //おだやか
                                str = "おだやか HD252";
                            }
                            break;
                        case "A":
                            if (targetStats[2].Name == "H")
                            {
                                //いじっぱり
                                str = "いじっぱり HA252";
                            }
                            else
                            {
                                //ようき
                                str = "ようき AS252";
                            }
                            break;
                        case "B":
                            if (targetStats[2].Name == "A")
                            {
                                //わんぱく
                                str = "わんぱく HB252";
                            }
                            else
                            {
                                //ずぶとい
                                str = "ずぶとい HB252";
                            }
                            break;
                        case "C":
                            if (targetStats[2].Name == "H")
                            {
                                //ひかえめ
                                str = "ひかえめ HC252";
                            }
                            else
                            {
                                //おくびょう
                                str = "おくびょう CS252";
                            }
                            break;
                        case "S":
                            if (targetStats[2].Name == "A")
                            {
                                //ようき
                                str = "ようき AS252";
                            }
                            else
                            {
                                //おくびょう
                                str = "おくびょう CS252";
                            }
                            break;
                    }
                    break;
                case "S":
                    // With S highest, A second always gives A-S and C second always gives C-S;
                    // otherwise a third stat of A picks A-S.
                    switch (targetStats[1].Name)
                    {
                        case "H":
                            if (targetStats[2].Name == "A")
                            {
                                //ようき
                                str = "ようき AS252";
                            }
                            else
                            {
                                //おくびょう
                                str = "おくびょう CS252";
                            }
                            break;
                        case "A":
                            //ようき
                            str = "ようき AS252";
                            break;
                        case "B":
                            if (targetStats[2].Name == "A")
                            {
                                //ようき
                                str = "ようき AS252";
                            }
                            else
                            {
                                //おくびょう
                                str = "おくびょう CS252";
                            }
                            break;
                        case "C":
                            //おくびょう
                            str = "おくびょう CS252";
                            break;
                        case "D":
                            if (targetStats[2].Name == "A")
                            {
                                //ようき
                                str = "ようき AS252";
                            }
                            else
                            {
                                //おくびょう
                                str = "おくびょう CS252";
                            }
                            break;
                    }
                    break;
            }

            return str;
        }

        /// <summary>
        /// ステータスをセットする
        /// </summary>
        private void SetStats()
        {
            // A selected preset is required, because the text is read from the source list by
            // index rather than from ComboBoxStats.Text, which this method overwrites at the end.
            if (ComboBoxStats.SelectedIndex < 0)
            {
                return;
            }

            // Effort values start at 0, so stats not named in the preset get none.
            _effortValues.Clear();
            _effortValues.Add(new Stat("H", 0));
            _effortValues.Add(new Stat("A", 0));
            _effortValues.Add(new Stat("B", 0));
            _effortValues.Add(new Stat("C", 0));
            _effortValues.Add(new Stat("D", 0));
            _effortValues.Add(new Stat("S", 0));

            string[] statNames = new string[] { "H", "A", "B", "C", "D", "S" };
            string text = _sourceNatureAndEffortValuesList[ComboBoxStats.SelectedIndex];

            for (int i = 0; i < 6; i++)
            {
                // For "いじっぱり HA252", H finds "A252" after it and A finds "252"; both reduce to 252
                // once non-digits are stripped, while B, C, D and S are absent and stay 0.
                if (text.Contains(statNames[i]))
                {
                    //該当箇所から求める
                    int index = text.IndexOf(statNames[i]);
                    string afterText = text.Substring(index + 1);
                    _effortValues[i].Name = statNames[i];

                    // All digits after the letter's first occurrence are joined together; if none
                    // remain, int.Parse throws FormatException.
                    _effortValues[i].Value = int.Parse(System.Text.RegularExpressions.Regex.Replace(afterText, @"[^0-9]", ""));
                }
            }

            // 実数値を計算する
            List<int> actualValues = new List<int>();
            // BaseStats is read by position, so it must be in H, A, B, C, D, S order to line up
            // with statNames and _effortValues.
            actualValues.Add(CalcActualValueH(_effortValues[Constants.IndexH].Value));
            // HP uses its own formula, while slots 1 to 5 use the shared formula with the base
            // stat at the same position.
            for (int i = 1; i < 6; i++)
            {
                actualValues.Add(CalcActualValueABCDS(this.Pokemon.BaseStats[i].Value, _effortValues[i].Value));
            }

            // The values become doubles so the nature multipliers can produce fractions before
            // flooring.
            double H = actualValues[Constants.IndexH];
            double A = actualValues[Constants.IndexA];
            double B = actualValues[Constants.IndexB];
            double C = actualValues[Constants.IndexC];
            double D = actualValues[Constants.IndexD];
            double S = actualValues[Constants.IndexS];

            // 性格補正の計算
            for (int i = 0; i < _natures.Count; i++)
            {
                // The first nature whose name appears anywhere in the preset text is applied; if
                // none is found, every stat keeps its uncorrected value.
                if (text.Contains(_natures[i].Text))
                {
                    H *= _natures[i].Stats[Constants.IndexH];
                    A *= _natures[i].Stats[Constants.IndexA];
                    B *= _natures[i].Stats[Constants.IndexB];
                    C *= _natures[i].Stats[Constants.IndexC];
                    D *= _natures[i].Stats[Constants.IndexD];
                    S *= _natures[i].Stats[Constants.IndexS];
                    break;
                }
            }

            // Flooring comes after the multiplier: 167 with a multiplier of 1.1 gives 183.7, which
            // is shown as 183.
            H = Math.Floor(H);
            A = Math.Floor(A);
            B = Math.Floor(B);
            C = Math.Floor(C);
            D = Math.Floor(D);
            S = Math.Floor(S);

            // This dash-joined string is what GetStats and GetStatsCalcRankS later split on '-'.
            ComboBoxStats.Text = $"{H}-{A}-{B}-{C}-{D}-{S}";
        }

        /// <summary>
        /// Hの実数値を算出
        /// </summary>
        /// <param name="effortValue"></param>
        /// <returns></returns>
        private int CalcActualValueH(int effortValue)
        {
            //⌊((種族値 × 2 ＋ 個体値 ＋ ⌊努力値 ÷ 4⌋) × レベル) ÷ 100⌋ ＋ レベル ＋ 10
            return (int)(Math.Floor(Math.Floor((double)(Pokemon.BaseStats[Constants.IndexH].Value * 2 + 31) + effortValue / 4) * Constants.Level / 100) + Constants.Level + 10);
        }

        /// <summary>
        /// ABCDSの実数値を算出
        /// </summary>
        /// <param name="baseStat"></param>
        /// <param name="effortValue"></param>
        /// <returns></returns>
        private int CalcActualValueABCDS(int baseStat, int effortValue)
        {
            // effortValue / 4 is integer division done before the sum: base 100 with effort 252
            // gives 200 + 31 + 63 = 294, which is multiplied by Constants.Level, divided by 100,
            // floored and increased by 5. The HP formula above has the same core but adds Level +
            // 10 and reads its base stat from Pokemon itself.
            return (int)(Math.Floor(Math.Floor((double)(baseStat * 2 + 31) + effortValue / 4) * Constants.Level / 100) + 5);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling every close request keeps this window and its party state alive, so it
            // cannot be closed through the normal close path.
            e.Cancel = true;
        }


        /// <summary>
        /// ポケモンの種族が変更されると
        /// ポケモンの型の情報を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxPokemons_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Selecting a slot reloads its forms, which in turn selects a form and loads the
            // member.
            SetComboBoxVarietiesImages();
        }

        /// <summary>
        /// 状態をクリアする
        /// </summary>
        public void ClearDataWindow()
        {
            // Pokemon and Pokemons are emptied before the controls are reset, so handlers raised
            // by those resets, such as SetRanks and ComboBoxVarieties_SelectionChanged, return at
            // their null or empty checks.
            this.Pokemon = null;
            Pokemons.Clear();
            _pokemonVarieties.Clear();
            _pokemonUriForComboBoxPokemons.Clear();
            _pokemonUriForComboBoxVarieties.Clear();


            ComboBoxPokemons.SelectedIndex = -1;
            ComboBoxVarieties.SelectedIndex = -1;
            ComboBoxItem.SelectedIndex = -1;
            ComboBoxStats.SelectedIndex = -1;
            ComboBoxStats.Text = "";
            ComboBoxAbilities.SelectedIndex = -1;
            TextBlockAbilityFlavorText.Text = "";
            TextBlockType1.Text = "";
            TextBlockType2.Text = "";

            ListViewWazas.ItemsSource = null;
            ListViewDamages.ItemsSource = null;
            ComboBoxAbilities.ItemsSource = null;
            ComboBoxItem.ItemsSource = null;
            ScrollBarA.Value = 0;
            ScrollBarB.Value = 0;
            ScrollBarC.Value = 0;
            ScrollBarD.Value = 0;
            ScrollBarS.Value = 0;
            // Placeholder for the speed display until a member is loaded.
            TextBlockCalculatedS.DataContext = "補正後";

            _varietesIndexes.Clear();
            _abilitiesIndexs.Clear();
            _terastalTypeIndex.Clear();
            _itemsIndexs.Clear();

            // The lists are rebuilt with exactly 12 zeros; the insert and remove code depends on
            // this fixed length, which also matches the party limit checked when adding.
            for (int i = 0; i < 12; i++)
            {
                _varietesIndexes.Add(0);
                _abilitiesIndexs.Add(0);
                _terastalTypeIndex.Add(0);
                _itemsIndexs.Add(0);
            }
        }

        /// <summary>
        /// ポケモンの見た目が変更されると見た目の情報を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxVarieties_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Pokemons.Count == 0)
            {
                // 切り替え時にエラーが発生していたためこちらで対策
                return;
            }

            // With no form selected there is nothing to load.
            if (ComboBoxVarieties.SelectedIndex < 0)
            {
                return;
            }

            // The form list holds fresh species data; if the chosen form is itself a party member,
            // that member object is used instead, so edits to its Condition, Ability and Item land
            // on the party entry.
            Pokemon p = _pokemonVarieties[ComboBoxVarieties.SelectedIndex];
            for (int i = 0; i < Pokemons.Count; i++)
            {
                if (p.Id == Pokemons[i].Id)
                {
                    p = Pokemons[i];
                    break;
                }
            }

            this.Pokemon = p;
            SetPokemon(this.Pokemon);
        }

        /// <summary>
        /// 性格
        /// natures.csvを読み込み
        /// </summary>
        public void LoadNatureCsv()
        {
            // Any failure, such as a missing resource or an unparsable number, is swallowed. Rows
            // read before the failure stay and later ones are skipped; with no rows, SetStats
            // applies no nature correction.
            try
            {
                // The embedded resource is read by pack URI; its header must name the columns
                // text, H, A, B, C, D and S.
                var resourceInfo = Application.GetResourceStream(new Uri("pack://application:,,,/Resources/nature.csv"));
                foreach (ICsvLine line in CsvReader.ReadFromStream(resourceInfo.Stream))
                {
                    Nature nature = new Nature();
                    List<double> stats = new List<double>();

                    nature.Text = line["text"];
                    // double.Parse uses the current culture; the multipliers are stored in H, A,
                    // B, C, D, S order to line up with the Constants indexes used in SetStats.
                    stats.Add(double.Parse(line["H"]));
                    stats.Add(double.Parse(line["A"]));
                    stats.Add(double.Parse(line["B"]));
                    stats.Add(double.Parse(line["C"]));
                    stats.Add(double.Parse(line["D"]));
                    stats.Add(double.Parse(line["S"]));
                    nature.Stats = stats;
                    // A row is added only after all six of its values have parsed.
                    _natures.Add(nature);
                }
            }
            catch { }
        }

        /// <summary>
        /// 性格と努力値を推定する文字列を読み込み
        /// nature_and_effort_values.csvを読み込む
        /// </summary>
        public void LoadNatureAndEffortValuesCsv()
        {
            // Uses the same swallow-all handling; the text column becomes the ComboBoxStats list
            // in file order, so the first row is the entry ComboBoxStats_DropDownClosed treats as
            // a request to re-estimate.
            try
            {
                var resourceInfo = Application.GetResourceStream(new Uri("pack://application:,,,/Resources/nature_and_effort_values.csv"));
                foreach (ICsvLine line in CsvReader.ReadFromStream(resourceInfo.Stream))
                {
                    _sourceNatureAndEffortValuesList.Add(line["text"]);
                }
            }
            catch { }
        }

        private void ComboBoxStats_DropDownClosed(object sender, EventArgs e)
        {
            if (Pokemon == null)
            {
                return;
            }

            // Index 0 is replaced by the preset estimated from base stats, the same estimate
            // SetPokemon starts with.
            if (ComboBoxStats.SelectedIndex == 0)
            {
                // 現在選択されているポケモンの実数値を読み取る
                ComboBoxStats.SelectedValue = GetNatureAndEffortValues(this.Pokemon.BaseStats);
            }

            // Recomputes the stat text even when the selection did not change, then refreshes the
            // shown speed.
            SetStats();
            TextBlockCalculatedS.DataContext = GetStatsCalcRankS(ComboBoxStats.Text, this.Pokemon.Condition.RankS);
            ((FullAutoModeWindow)Owner).SetEnemyAndMyPokemonMovesDamage();
        }

        private void ComboBoxAbilities_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SetPokemon and SetAbility also change this selection in code, so this handler runs
            // for them as well.
            if (ComboBoxAbilities.SelectedIndex >= 0)
            {
                // Needs a selected party slot, because the slot index keys the saved ability list.
                _abilitiesIndexs[ComboBoxPokemons.SelectedIndex] = ComboBoxAbilities.SelectedIndex;

                this.Pokemon.Ability = (Ability)ComboBoxAbilities.SelectedItem;
                TextBlockAbilityFlavorText.Text = this.Pokemon.Ability.Text;
                ((FullAutoModeWindow)Owner).SetEnemyAndMyPokemonMovesDamage();
            }
        }

        /// <summary>
        /// 特性を設定する
        /// </summary>
        /// <param name="index"></param>
        public void SetAbility(int index)
        {
            // Negative indexes are ignored; setting the selection raises
            // ComboBoxAbilities_SelectionChanged, which applies the ability and recalculates
            // damage.
            if (index < 0)
            {
                return;
            }

            ComboBoxAbilities.SelectedIndex = index;
        }

        /// <summary>
        /// 技を読み込む
        /// </summary>
        /// <param name="isCalcDamage"></param>
        private void SetMoves(bool isCalcDamage)
        {
            // Binds the Pokemon's own Moves collection directly, so the list view shows that
            // object's moves.
            ListViewWazas.ItemsSource = this.Pokemon.Moves;

            if (isCalcDamage)
            {
                ((FullAutoModeWindow)Owner).SetEnemyAndMyPokemonMovesDamage();
            }
        }

        /// <summary>
        /// アイテムを読み込む
        /// </summary>
        /// <param name="isCalcDamage"></param>
        private void SetItems(bool isCalcDamage)
        {
            // Makes sure the list ends with the no-item entry; the Last check stops repeat calls
            // from appending it again, an empty list gets nothing, and the Pokemon's own Items
            // list is the one changed.
            if (this.Pokemon.Items.Count > 0 && this.Pokemon.Items.Last() != "アイテムなし")
            {
                this.Pokemon.Items.Add("アイテムなし");
            }

            ComboBoxItem.ItemsSource = this.Pokemon.Items;
            // Restores the slot's saved item index.
            ComboBoxItem.SelectedIndex = _itemsIndexs[ComboBoxPokemons.SelectedIndex];

            if (isCalcDamage)
            {
                ((FullAutoModeWindow)Owner).SetEnemyAndMyPokemonMovesDamage();
            }
        }

        /// <summary>
        /// ステータスを返却する
        /// </summary>
        /// <returns></returns>
        public List<double> GetStats()
        {
            var returnList = new List<double>();

            // Returns null for empty text or for any part that is not a number, such as a preset
            // name like "いじっぱり HA252"; "175-200-100-90-110-150" yields six values, and the number
            // of parts is not checked.
            if (ComboBoxStats.Text == string.Empty)
            {
                return null;
            }

            string[] splitText = ComboBoxStats.Text.Split('-');
            foreach (var text in splitText)
            {

                if (double.TryParse(text, out double value))
                {
                    returnList.Add(value);
                }
                else
                {
                    return null;
                }
            }

            return returnList;
        }

        public void SetMoveDamage(ObservableCollection<string> damageRates)
        {
            // The collection is bound directly, so later changes to it show without another call.
            ListViewDamages.ItemsSource = damageRates;
        }

        /// <summary>
        /// テラスタイルを設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxTerastalType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With a null Pokemon or no selected slot there is nothing to write into, as during
            // construction and ClearDataWindow.
            if (Pokemon == null)
            {
                return;
            }

            if (ComboBoxPokemons.SelectedIndex < 0)
            {
                return;
            }

            // Writes the type into the Pokemon's Condition, then stores the index so SetPokemon
            // can restore it for this slot.
            SetTerastalType((string)ComboBoxTerastalType.SelectedValue);
            _terastalTypeIndex[ComboBoxPokemons.SelectedIndex] = ComboBoxTerastalType.SelectedIndex;

            FullAutoModeWindow window = (FullAutoModeWindow)Owner;
            // Damage is recalculated only when an owner window is set.
            if (window != null)
            {
                window.SetEnemyAndMyPokemonMovesDamage();
            }
        }

        /// <summary>
        /// テラスタイルを設定する
        /// </summary>
        /// <param name="type"></param>
        private void SetTerastalType(string type)
        {
            // Writes into the Condition of the current Pokemon, so Pokemon must not be null.
            Pokemon.Condition.TerastalType = type;
        }

        /// <summary>
        /// テラスタイルのIndexを設定する
        /// </summary>
        /// <param name="index"></param>
        private void SetTerastalType(int index)
        {
            // Changing the index raises ComboBoxTerastalType_SelectionChanged; reading
            // SelectedValue back also covers an unchanged index. The items come from
            // FullAutoModeWindow.Type and are cast to string.
            ComboBoxTerastalType.SelectedIndex = index;
            Pokemon.Condition.TerastalType = (string)ComboBoxTerastalType.SelectedValue;
        }

        /// <summary>
        /// ポケモンを追加する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxAddPokemon_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (string.IsNullOrEmpty(TextBoxAddPokemon.Text))
            {
                return;
            }

            // Only the Return key acts; other keys do nothing.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                // The typed text is used as the id for GetPokemon.
                Pokemon p = FullAutoModeWindow.GetPokemon(TextBoxAddPokemon.Text);
                // The limit of 12 matches the per-slot lists; the member is added to Pokemons
                // before AddComboBoxPokemons, which keeps both lists aligned.
                if (p != null && Pokemons.Count < 12)
                {
                    Pokemons.Add(p);
                    AddComboBoxPokemons(p.Id);
                    // Selecting the new last slot loads its forms and details through the
                    // selection handlers.
                    ComboBoxPokemons.SelectedIndex = ComboBoxPokemons.Items.Count - 1;
                }

                // The box is cleared whether or not the id was found.
                TextBoxAddPokemon.Text = "";
            }
        }

        private void TextBoxAddPokemon_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxAddPokemon.Text = "";
        }

        private void ComboBoxItem_DropDownClosed(object sender, EventArgs e)
        {
            if (ComboBoxItem.SelectedIndex < 0)
            {
                return;
            }

            // Needs a selected party slot; it stores the slot's item index first, then the item
            // string, before recalculating.
            _itemsIndexs[ComboBoxPokemons.SelectedIndex] = ComboBoxItem.SelectedIndex;
            this.Pokemon.Item = (string)ComboBoxItem.SelectedItem;
            ((FullAutoModeWindow)Owner).SetEnemyAndMyPokemonMovesDamage();
        }

        /// <summary>
        /// 能力ランクをセットする
        /// </summary>
        /// <param name="isCalcDamage"></param>
        private void SetRanks(bool isCalcDamage)
        {
            // Pokemon is null after ClearDataWindow, when resetting the bars also runs this path.
            if (Pokemon == null)
            {
                return;
            }

            // Bar values are truncated to int ranks, and all five are written each time, whichever
            // bar moved.
            Pokemon.Condition.RankA = (int)ScrollBarA.Value;
            Pokemon.Condition.RankB = (int)ScrollBarB.Value;
            Pokemon.Condition.RankC = (int)ScrollBarC.Value;
            Pokemon.Condition.RankD = (int)ScrollBarD.Value;
            Pokemon.Condition.RankS = (int)ScrollBarS.Value;

            TextBlockCalculatedS.DataContext = GetStatsCalcRankS(ComboBoxStats.Text, this.Pokemon.Condition.RankS);

            if (isCalcDamage)
            {
                ((FullAutoModeWindow)Owner).SetEnemyAndMyPokemonMovesDamage();
            }
        }

        /// <summary>
        /// 能力ランクの値が変更されたら
        /// 与ダメの情報を更新する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollBar_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // Always recalculates damage, so during SetPokemon each bar that moves triggers one
            // recalculation.
            SetRanks(true);
        }

        /// <summary>
        /// 能力補正のステータスを計算する
        /// </summary>
        /// <param name="text"></param>
        /// <param name="rank"></param>
        /// <returns></returns>
        private string GetStatsCalcRankS(string text, int rank)
        {
            // Blank is returned for empty text, a part count other than six, or a non-numeric last
            // part, so a preset name left in the box shows as blank.
            if (text == "")
            {
                return "";
            }

            string[] splitStat = text.Split('-');

            if (splitStat.Count() != 6)
            {
                return "";
            }

            if (!double.TryParse(splitStat.Last(), out double speedValue))
            {
                return "";
            }

            // The sixth part is speed; the rank ratio is applied and the result truncated toward
            // zero, so 150 with a ratio of 1.5 gives 225 and with 0.67 gives 100.
            speedValue = speedValue * FullAutoModeWindow.GetRankRatio(rank);
            speedValue = (int)speedValue;

            return speedValue.ToString();
        }
    }
}
