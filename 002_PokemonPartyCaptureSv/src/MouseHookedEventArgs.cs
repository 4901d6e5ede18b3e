/*
 * Copies one hook message and the fields of MouseState into read-only properties, so handlers get
 * a managed snapshot rather than the native struct.
 */
using System;
using System.Drawing;

namespace PokemonPartyCaptureSv;

/// <summary>
/// One message of the low-level mouse hook.
/// </summary>
public class MouseHookedEventArgs : EventArgs
{
    public MouseMessage Message { get; }
    /// <summary>
    /// A System.Drawing.Point, as the using brings in, not a WPF Point.
    /// </summary>
    public Point Point { get; }
    public WheelData WheelData { get; }
    public XButtonData XButtonData { get; }
    public MouseStateFlag Flag { get; }

    internal MouseHookedEventArgs(MouseMessage message, MouseState state)
    {
        Message = message;
        Point = state.Point;
        WheelData = state.WheelData;
        XButtonData = state.XButtonData;
        Flag = state.Flag;
    }
}
