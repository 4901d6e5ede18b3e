using System;
using System.Runtime.InteropServices;

namespace PokemonPartyCaptureSv;

/// <summary>
/// MSLLHOOKSTRUCT の mouseData をホイールの回転量として読む (上位ワード)
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 4)]
public struct WheelData
{
    [FieldOffset(2)]
    public short Delta;

    public WheelDirection Direction => (WheelDirection)Math.Sign(Delta);
}
