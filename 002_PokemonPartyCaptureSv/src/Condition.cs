/*
 * Holds a battler's changeable state as plain settable properties, defaulting to no rank change,
 * no terastal type, full HP and empty status, weather and field. The copy constructor makes a
 * snapshot: the copy gets its own UseTypeForTerastal list, while PreviewTurnsMove stays shared
 * with the source.
 */
using System.Collections.Generic;

namespace PokemonPartyCaptureSv;

/// <summary>
/// What changes in a battle: ranks, terastal type, HP in percent, status, weather, field and flags.
/// </summary>
public class Condition
{
    public int RankA { get; set; }
    public int RankB { get; set; }
    public int RankC { get; set; }
    public int RankD { get; set; }
    public int RankS { get; set; }
    /// <summary>
    /// "なし" is the value for no terastal type, the same word Pokemon.Type2 uses for no second type.
    /// </summary>
    public string TerastalType { get; set; } = "なし";
    public List<string> UseTypeForTerastal { get; set; } = new List<string>();
    /// <summary>
    /// A double, so a fractional percentage such as 37.5 is kept as it is rather than rounded.
    /// </summary>
    public double Hp { get; set; } = 100;
    public string StatusAilment { get; set; } = "";
    public string Weather { get; set; } = "";
    public string Field { get; set; } = "";
    public int FaintingCount { get; set; }
    public Move PreviewTurnsMove { get; set; }
    public bool IsItemLost { get; set; }
    public bool IsDownNow { get; set; }
    public bool IsChangeNow { get; set; }
    public bool IsGravity { get; set; }
    public bool IsElectrification { get; set; }
    public bool IsPlayingInWater { get; set; }
    public bool IsPlayingInMud { get; set; }
    public bool IsFlashFire { get; set; }
    public bool IsReflect { get; set; }
    public bool IsLightScreen { get; set; }
    public bool IsAuroraVeil { get; set; }
    public bool IsMinimize { get; set; }

    public Condition()
    {
    }

    public Condition(Condition c)
    {
        RankA = c.RankA;
        RankB = c.RankB;
        RankC = c.RankC;
        RankD = c.RankD;
        RankS = c.RankS;
        TerastalType = c.TerastalType;
        // A new list, so adding or removing a type on the copy leaves the source's list unchanged.
        UseTypeForTerastal = new List<string>(c.UseTypeForTerastal);
        Hp = c.Hp;
        StatusAilment = c.StatusAilment;
        Weather = c.Weather;
        Field = c.Field;
        FaintingCount = c.FaintingCount;
        // Only the reference is copied; a change to that Move's own properties shows through both
        // conditions.
        PreviewTurnsMove = c.PreviewTurnsMove;
        IsItemLost = c.IsItemLost;
        IsDownNow = c.IsDownNow;
        IsChangeNow = c.IsChangeNow;
        IsGravity = c.IsGravity;
        IsElectrification = c.IsElectrification;
        IsPlayingInWater = c.IsPlayingInWater;
        IsPlayingInMud = c.IsPlayingInMud;
        IsFlashFire = c.IsFlashFire;
        IsReflect = c.IsReflect;
        IsLightScreen = c.IsLightScreen;
        IsAuroraVeil = c.IsAuroraVeil;
        IsMinimize = c.IsMinimize;
    }
}
