/*
 * Gives mouse input data a fixed byte layout for interop, so changing any offset changes how the
 * same bytes are read.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace PokemonPartyCaptureSv;

[StructLayout(LayoutKind.Explicit)]
internal struct MouseState
{
    [FieldOffset(0)]
    public Point Point;
    /// <summary>
    /// WheelData and XButtonData share offset 8, so writing one overwrites the other.
    /// </summary>
    [FieldOffset(8)]
    public WheelData WheelData;
    [FieldOffset(8)]
    public XButtonData XButtonData;
    [FieldOffset(12)]
    public MouseStateFlag Flag;
    [FieldOffset(16)]
    public int Time;
    [FieldOffset(20)]
    public nint ExtraInfo;
}
