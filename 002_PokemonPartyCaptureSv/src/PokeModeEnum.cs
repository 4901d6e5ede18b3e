/*
 * Lists marking modes; Free is zero, so it is the default value.
 */
namespace PokemonPartyCaptureSv;

public enum PokeModeEnum
{
    Free,
    OX,
    CheckCircle,
    CheckCross,
    NumberCross,
    NumberCircle,
    None
}
