using System;
using System.Runtime.InteropServices;

namespace PokemonPartyCaptureSv;

/// <summary>
/// Low-level mouse hook (WH_MOUSE_LL) that passes every message to the handler. It stays
/// installed until the object is collected: the finalizer unhooks it.
/// </summary>
internal class MouseHook
{
    private const int WH_MOUSE_LL = 14;

    private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

    [DllImport("user32.dll")]
    private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll")]
    private static extern bool UnhookWindowsHookEx(IntPtr hhk);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr GetModuleHandle(string lpModuleName);

    private readonly MouseHookedEventHandler _handler;
    /// <summary>
    /// Kept in a field so the delegate given to Windows is not collected while hooked.
    /// </summary>
    private readonly HookProc _hookProc;
    private readonly IntPtr _hookHandle;

    public MouseHook(MouseHookedEventHandler handler)
    {
        _handler = handler;
        _hookProc = HookProcedure;
        _hookHandle = SetWindowsHookEx(WH_MOUSE_LL, _hookProc, GetModuleHandle(null), 0);
    }

    ~MouseHook()
    {
        UnhookWindowsHookEx(_hookHandle);
    }

    private IntPtr HookProcedure(int nCode, IntPtr wParam, IntPtr lParam)
    {
        if (nCode >= 0)
        {
            var state = Marshal.PtrToStructure<MouseState>(lParam);
            _handler(this, new MouseHookedEventArgs((MouseMessage)(int)wParam, state));
        }
        return CallNextHookEx(_hookHandle, nCode, wParam, lParam);
    }
}
