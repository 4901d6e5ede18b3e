/*
 * Lists drawing outcomes; CanNotDraw is zero, the default for unset values.
 */
namespace PokemonPartyCaptureSv;

public enum PokemonOptionDrawEnum
{
    CanNotDraw,
    DrawCircleOrNumber,
    DrawCross,
    DrawText
}
