/*
 * Lists kinds of battle action; None is zero, the default value.
 */
namespace PokemonPartyCaptureSv;

public enum ActionEnum
{
    None,
    SentOut,
    Down,
    Attack,
    StatusMove,
    Change,
    Ability,
    Hp,
    Item,
    ItemLost,
    ItemGetAndLost,
    RankChange
}
