using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PokemonPartyCaptureSv;

/// <summary>
/// Save folders and PNG files under Settings.SaveFolderName.
/// </summary>
internal static class FileOperation
{
    /// <summary>
    /// 保存フォルダとパーティ・戦績のサブフォルダを作成
    /// </summary>
    public static void CreateFolders()
    {
        var folder = Properties.Settings.Default.SaveFolderName;
        Directory.CreateDirectory(Path.Combine(folder, Properties.Resources.StringEnemyParty));
        Directory.CreateDirectory(Path.Combine(folder, Properties.Resources.StringMyParty));
        Directory.CreateDirectory(Path.Combine(folder, Properties.Resources.StringBattleResult));
    }

    /// <summary>
    /// 現在時刻 (ファイル名用: yyyyMMddHHmmss)
    /// </summary>
    public static string GetTime()
    {
        return DateTime.Now.ToString("yyyyMMddHHmmss");
    }

    /// <summary>
    /// SaveFolderName\folderName\時刻.png
    /// </summary>
    public static string GetFullPath(string folderName)
    {
        return Path.Combine(Properties.Settings.Default.SaveFolderName, folderName, GetTime() + ".png");
    }

    /// <summary>
    /// Renders the grid at its own size, whatever its place in the window; null when it has no size.
    /// </summary>
    public static BitmapSource GridToBitmap(Grid grid)
    {
        grid.UpdateLayout();
        var width = grid.ActualWidth;
        var height = grid.ActualHeight;
        if (width < 1 || height < 1)
        {
            return null;
        }
        var visual = new DrawingVisual();
        using (var context = visual.RenderOpen())
        {
            var brush = new VisualBrush(grid) { ViewboxUnits = BrushMappingMode.Absolute, Viewbox = new Rect(0, 0, width, height) };
            context.DrawRectangle(brush, null, new Rect(0, 0, width, height));
        }
        var bitmap = new RenderTargetBitmap((int)Math.Ceiling(width), (int)Math.Ceiling(height), 96, 96, PixelFormats.Pbgra32);
        bitmap.Render(visual);
        return bitmap;
    }

    /// <summary>
    /// PNG で保存。image が null なら何もしない。
    /// </summary>
    public static void SaveImage(BitmapSource image, string path)
    {
        if (image == null)
        {
            return;
        }
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(image));
        using (var stream = new FileStream(path, FileMode.Create))
        {
            encoder.Save(stream);
        }
    }

    /// <summary>
    /// left と right を横に並べて PNG で保存。right が null なら left のみ、left が null なら right のみ。
    /// </summary>
    public static void SaveImage(BitmapSource left, BitmapSource right, string path)
    {
        if (left == null || right == null)
        {
            SaveImage(left ?? right, path);
            return;
        }
        var visual = new DrawingVisual();
        using (var context = visual.RenderOpen())
        {
            context.DrawImage(left, new Rect(0, 0, left.PixelWidth, left.PixelHeight));
            context.DrawImage(right, new Rect(left.PixelWidth, 0, right.PixelWidth, right.PixelHeight));
        }
        var bitmap = new RenderTargetBitmap(left.PixelWidth + right.PixelWidth, Math.Max(left.PixelHeight, right.PixelHeight), 96, 96, PixelFormats.Pbgra32);
        bitmap.Render(visual);
        SaveImage(bitmap, path);
    }
}
