/*
 * Declares the callback signature for mouse hook events carrying MouseHookedEventArgs.
 */
using System.Diagnostics.CodeAnalysis;

namespace PokemonPartyCaptureSv;

[SuppressMessage("Style", "IDE1006", Justification = "変更している。")]
public delegate void MouseHookedEventHandler(object sender, MouseHookedEventArgs e);
