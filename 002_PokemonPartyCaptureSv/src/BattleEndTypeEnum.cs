namespace PokemonPartyCaptureSv;

/// <summary>
/// None is zero, so an unset outcome reads as None rather than Win.
/// </summary>
public enum BattleEndTypeEnum
{
    /// <summary>
    /// None
    /// </summary>
    None,
    /// <summary>
    /// 勝利
    /// </summary>
    Win,
    /// <summary>
    /// 敗北
    /// </summary>
    Lose,
    /// <summary>
    /// 引き分け
    /// </summary>
    Draw,
    /// <summary>
    /// 降参
    /// </summary>
    Surrender,
    /// <summary>
    /// 回線切断
    /// </summary>
    Disconnect,
}
