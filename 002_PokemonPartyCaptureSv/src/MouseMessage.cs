namespace PokemonPartyCaptureSv;

/// <summary>
/// Values equal the Win32 WM_ mouse message codes, so a hook message casts directly to this type.
/// The double-click codes 0x0203, 0x0206 and 0x0209 have no member and cast to unnamed values.
/// </summary>
public enum MouseMessage : int
{
    /// <summary>
    /// マウスが移動
    /// <br/>WM_MOUSEMOVE: 0x0200
    /// </summary>
    Move = 0x0200,
    /// <summary>
    /// 左ボタン押下
    /// <br/>WM_LBUTTONDOWN: 0x0201
    /// </summary>
    LDown = 0x0201,
    /// <summary>
    /// 左ボタン解放
    /// <br/>WM_LBUTTONUP: 0x0202
    /// </summary>
    LUp = 0x0202,
    /// <summary>
    /// 右ボタン押下
    /// <br/>WM_RBUTTONDOWN: 0x0204
    /// </summary>
    RDown = 0x0204,
    /// <summary>
    /// 右ボタン解放
    /// <br/>WM_RBUTTONUP: 0x0205
    /// </summary>
    RUp = 0x0205,
    /// <summary>
    /// 中ボタン押下
    /// <br/>WM_MBUTTONDOWN: 0x0207
    /// </summary>
    MDown = 0x0207,
    /// <summary>
    /// 中ボタン解放
    /// <br/>WM_MBUTTONUP: 0x0208
    /// </summary>
    MUp = 0x0208,
    /// <summary>
    /// ホイールが回転
    /// <br/>WM_MOUSEWHEEL: 0x020A
    /// </summary>
    Wheel = 0x020a,
    /// <summary>
    /// X ボタン押下
    /// <br/>WM_XBUTTONDOWN: 0x020B
    /// </summary>
    XDown = 0x020b,
    /// <summary>
    /// X ボタン解放
    /// <br/>WM_XBUTTONUP: 0x020C
    /// </summary>
    XUp = 0x020c
}
