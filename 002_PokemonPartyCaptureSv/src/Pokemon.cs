using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PokemonPartyCaptureSv;

/// <summary>
/// One species or form, and its state in a battle.
/// </summary>
public class Pokemon
{
    /// <summary>
    /// NNNN-FF, then -ma or -fe, then -al, -gl, -hi or -pa where the form needs it.
    /// </summary>
    public string Id { get; set; }
    public int Pokedex { get; set; }
    public string Name { get; set; }
    public string Form { get; set; }
    /// <summary>
    /// 0 is the id, then ja, en, de, fr, ko, zh-Hans and zh-Hant.
    /// </summary>
    public List<string> Names { get; set; } = new List<string>();
    public string Hash { get; set; }
    public Uri Uri { get; set; }
    /// <summary>
    /// Where the member stands in the cropped party image. A field, so that its X and Y can be set.
    /// </summary>
    public Rect Rect;
    /// <summary>
    /// H, A, B, C, D, S.
    /// </summary>
    public List<Stat> BaseStats { get; set; } = new List<Stat>();
    public string Type1 { get; set; }
    /// <summary>
    /// "なし" when there is none.
    /// </summary>
    public string Type2 { get; set; }
    public int Level { get; set; }
    /// <summary>
    /// "♂", "♀" or "".
    /// </summary>
    public string Gender { get; set; }
    public List<Move> Moves { get; set; } = new List<Move>();
    public List<string> Items { get; set; } = new List<string>();
    public List<Ability> Abilities { get; set; } = new List<Ability>();
    public Ability Ability { get; set; } = new Ability();
    /// <summary>
    /// "アイテムなし" when it holds none.
    /// </summary>
    public string Item { get; set; } = "";
    public Condition Condition { get; set; } = new Condition();
    public string Nickname { get; set; } = "";
    /// <summary>
    /// -1 until it is sent out.
    /// </summary>
    public int Order { get; set; } = -1;
    public bool IsDown { get; set; }
    public TextBox TextBoxName { get; set; }
    public Thumb ThumbAbility { get; set; }
    public Thumb ThumbHp { get; set; }

    public Pokemon()
    {
    }

    /// <summary>
    /// Copies the species data and the condition; the copy starts unsent, with no nickname and no
    /// controls. Creates no WPF object, so it runs on any thread.
    /// </summary>
    public Pokemon(Pokemon p)
    {
        Id = p.Id;
        Pokedex = p.Pokedex;
        Name = p.Name;
        Form = p.Form;
        Names = p.Names;
        Hash = p.Hash;
        Uri = p.Uri;
        Rect = p.Rect;
        Type1 = p.Type1;
        Type2 = p.Type2;
        Level = p.Level;
        Gender = p.Gender;
        Item = p.Item;
        Ability = p.Ability;
        BaseStats = p.BaseStats;
        Moves = new List<Move>(p.Moves);
        Items = new List<string>(p.Items);
        Abilities = new List<Ability>(p.Abilities);
        Condition = new Condition(p.Condition);
    }
}
