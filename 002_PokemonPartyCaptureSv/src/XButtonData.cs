using System.Runtime.InteropServices;

namespace PokemonPartyCaptureSv;

/// <summary>
/// MSLLHOOKSTRUCT の mouseData を X ボタンとして読む (上位ワード: 1 = X1, 2 = X2)
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 4)]
public struct XButtonData
{
    [FieldOffset(2)]
    public ushort Button;
}
