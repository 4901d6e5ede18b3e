namespace PokemonPartyCaptureSv;

/// <summary>
/// Shared constants. Slider limits come in Minimum and Maximum pairs, and each Minimum stays below
/// its Maximum. The recommended capture rectangle is 16:9 and centred in the default 1920 width:
/// 288 + 1344 + 288 = 1920, and 1344 × 9 / 16 = 756. IndexH to IndexS run from 0 to 5 without gaps,
/// so they fit a six-element array in stat order.
/// </summary>
internal static class Constants
{
    /// <summary>
    /// アップデーター名
    /// </summary>
    public const string UpdaterName = "Updater";
    /// <summary>
    /// 非表示コントロールグリッド
    /// </summary>
    public const int HiddenControlGrid = 100;
    #region スライダー最大・最小値
    /// <summary>
    /// キャプチャー時間：最小値
    /// </summary>
    public const double CaptureTimeMinimum = 250.0;
    /// <summary>
    /// キャプチャー時間：最大値
    /// </summary>
    public const double CaptureTimeMaximum = 600.0;
    /// <summary>
    /// クールタイム：最小値
    /// </summary>
    public const double CoolTimeMinimum = 90.0;
    /// <summary>
    /// クールタイム：最大値
    /// </summary>
    public const double CoolTimeMaximum = 300.0;
    /// <summary>
    /// ペンの太さ：最小値
    /// </summary>
    public const double PenThicknessMinimum = 1.0;
    /// <summary>
    /// ペンの太さ：最大値
    /// </summary>
    public const double PenThicknessMaximum = 8.0;
    /// <summary>
    /// テキストのサイズ：最小値
    /// </summary>
    public const double TextSizeMinimum = 16.0;
    /// <summary>
    /// テキストのサイズ：最大値
    /// </summary>
    public const double TextSizeMaximum = 128.0;
    /// <summary>
    /// アイテムのサイズ：最小値
    /// </summary>
    public const double ItemSizeMinimum = 20.0;
    /// <summary>
    /// アイテムのサイズ：最大値
    /// </summary>
    public const double ItemSizeMaximum = 80.0;
    /// <summary>
    /// パーティーの間隔：最小値
    /// </summary>
    public const double PartyMarginMinimum = 0.0;
    /// <summary>
    /// パーティーの間隔：最大値
    /// </summary>
    public const double PartyMarginMaximum = 40.0;
    /// <summary>
    /// 保存ボタン押下遅延：最小値
    /// </summary>
    public const double CaptureDelayMinimum = 0.0;
    /// <summary>
    /// 保存ボタン押下遅延：最大値
    /// </summary>
    public const double CaptureDelayMaximum = 1000.0;
    /// <summary>
    /// 日本語のゲーム画面メッセージ部分のサイズ：最小値
    /// </summary>
    public const double MessageResizeMinimum = 0.5;
    /// <summary>
    /// 日本語のゲーム画面メッセージ部分のサイズ：最大値
    /// </summary>
    public const double MessageResizeMaximum = 1.0;
    /// <summary>
    /// ポケモン名の外枠マージン：最小値
    /// </summary>
    public const double PokemonNameMarginMinimum = 5.0;
    /// <summary>
    /// ポケモン名の外枠マージン：最大値
    /// </summary>
    public const double PokemonNameMarginMaximum = 100.0;
    /// <summary>
    /// 行動メッセージの外枠マージン：最小値
    /// </summary>
    public const double MessageMarginMinimum = 5.0;
    /// <summary>
    /// 行動メッセージの外枠マージン：最大値
    /// </summary>
    public const double MessageMarginMaximum = 50.0;
    /// <summary>
    /// ポケモン画像の類似度認識しきい値：最小値
    /// </summary>
    public const double PokemonPictureThresholdMinimum = 0.6;
    /// <summary>
    /// ポケモン画像の類似度認識しきい値：最大値
    /// </summary>
    public const double PokemonPictureThresholdMaximum = 1.0;
    #endregion
    #region デフォルト値
    /// <summary>
    /// ゲーム画面位置調整：X
    /// </summary>
    public const int DefaultWindowSizeRectX = 0;
    /// <summary>
    /// ゲーム画面位置調整：Y
    /// </summary>
    public const int DefaultWindowSizeRectY = 0;
    /// <summary>
    /// ゲーム画面位置調整：幅
    /// </summary>
    public const int DefaultWindowSizeRectWidth = 1920;
    /// <summary>
    /// ゲーム画面位置調整：高さ
    /// </summary>
    public const int DefaultWindowSizeRectHeight = 1080;
    /// <summary>
    /// ゲーム画面位置調整：推奨X
    /// </summary>
    public const int RecommendedWindowSizeRectX = 288;
    /// <summary>
    /// ゲーム画面位置調整：推奨Y
    /// </summary>
    public const int RecommendedWindowSizeRectY = 0;
    /// <summary>
    /// ゲーム画面位置調整：推奨幅
    /// </summary>
    public const int RecommendedWindowSizeRectWidth = 1344;
    /// <summary>
    /// ゲーム画面位置調整：推奨高さ
    /// </summary>
    public const int RecommendedWindowSizeRectHeight = 756;
    /// <summary>
    /// テキスト位置：名前
    /// </summary>
    public const double NameTextPositionTop = 20.0;
    #endregion
    #region ポケモン画像判定
    /// <summary>
    /// リサイズ横ピクセル
    /// </summary>
    public const int ReSizeWidth = 49;
    /// <summary>
    /// リサイズ縦ピクセル
    /// </summary>
    public const int ReSizeHeight = 48;
    /// <summary>
    /// 切り出し高さ位置（アイコン上部）
    /// </summary>
    public const double CutOutPokemonIconY = 102.0;
    /// <summary>
    /// 切り出し横ピクセル（アイコン部分）
    /// </summary>
    public const double CutOutPokemonIconWidth = 110.0;
    /// <summary>
    /// 切り出し縦ピクセル（アイコン部分）
    /// </summary>
    public const double CutOutPokemonIconHeight = 92.0;
    /// <summary>
    /// ハッシュ：許容度
    /// </summary>
    public const int HashThreshold = 35;
    /// <summary>
    /// Mat 二値化しきい値
    /// </summary>
    public const int MatBinaryThreshold = 220;
    /// <summary>
    /// Brightness
    /// </summary>
    public const double Brightness = 1.3;
    /// <summary>
    /// Blur
    /// </summary>
    public const int Blur = 1;
    #endregion
    #region 対戦終了関連
    /// <summary>
    /// Left edge of the enemy-side box. With WaitingTextWidth it spans X 1220 to 1658, which stays
    /// inside the default 1920 width.
    /// </summary>
    public const int EnemyWaitingTextX = 1220;
    /// <summary>
    /// Left edge of the own-side box. It spans X 260 to 698, so the two boxes never overlap.
    /// </summary>
    public const int MyWaitingTextX = 260;
    /// <summary>
    /// Top edge shared by both boxes. With WaitingTextHeight they span Y 884 to 934.
    /// </summary>
    public const int WaitingTextY = 884;
    /// <summary>
    /// Shared by both boxes, so changing it moves both right edges. The enemy box stays inside 1920
    /// only while 1220 plus this is at most 1920.
    /// </summary>
    public const int WaitingTextWidth = 438;
    /// <summary>
    /// Both boxes stay inside the default 1080 height only while 884 plus this is at most 1080.
    /// </summary>
    public const int WaitingTextHeight = 50;
    /// <summary>
    /// 対戦結果の判定時間 目安(ms)
    /// </summary>
    public const long BattleResultTickMaxCount = 20_000;
    #endregion
    #region インデックス
    /// <summary>
    /// HP 実数値
    /// </summary>
    public const int IndexH = 0;
    /// <summary>
    /// こうげき 実数値
    /// </summary>
    public const int IndexA = 1;
    /// <summary>
    /// ぼうぎょ 実数値
    /// </summary>
    public const int IndexB = 2;
    /// <summary>
    /// とくこう 実数値
    /// </summary>
    public const int IndexC = 3;
    /// <summary>
    /// とくぼう 実数値
    /// </summary>
    public const int IndexD = 4;
    /// <summary>
    /// すばやさ 実数値
    /// </summary>
    public const int IndexS = 5;
    /// <summary>
    /// ポケモンのレベル
    /// </summary>
    public const int Level = 50;
    #endregion
}
