/*
 * Gives the wheel rotation sign: Forward is +1, Backward -1, None 0.
 */
namespace PokemonPartyCaptureSv;

public enum WheelDirection : int
{
    None = 0,
    Forward = 1,
    Backward = -1
}
