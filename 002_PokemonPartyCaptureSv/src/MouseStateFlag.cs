using System;

namespace PokemonPartyCaptureSv;

/// <summary>
/// MSLLHOOKSTRUCT の flags (4 バイト)
/// </summary>
[Flags]
public enum MouseStateFlag : int
{
    None = 0,
    /// <summary>
    /// LLMHF_INJECTED
    /// </summary>
    Injected = 1,
    /// <summary>
    /// LLMHF_LOWER_IL_INJECTED
    /// </summary>
    LowerILInjected = 2
}
