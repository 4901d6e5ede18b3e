using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml;

namespace PokemonPartyCaptureSv
{
    /// <summary>
    /// A party canvas: the captured image with ink, item icons and marks over it (gridMain), and
    /// the control strip shown on mouse-over. Every position is in captured-image pixels.
    /// </summary>
    public partial class PPCCanvas : UserControl
    {
        /// <summary>
        /// Default side of the crosses and circles, and the side of the checks.
        /// </summary>
        private const double MarkSize = 40;
        /// <summary>
        /// The last number DrawNumber drew; ClearInkCanvasAndOption restarts it.
        /// </summary>
        private int _number;
        /// <summary>
        /// The screen area captured. A field, as callers set its members one by one.
        /// </summary>
        public Rect CaptureRect;
        /// <summary>
        /// Height of the host window without the control strip.
        /// </summary>
        public double CanvasHeight { get; set; }
        /// <summary>
        /// Path of the back image.
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// The host window's title.
        /// </summary>
        public string WindowTitle
        {
            get { return Window.GetWindow(this).Title; }
            set { Window.GetWindow(this).Title = value; }
        }

        public PPCCanvas()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Shows the back image when FileName names an existing file that can be read as a picture.
        /// </summary>
        public void ChangeBackImage()
        {
            if (System.IO.File.Exists(FileName))
            {
                try
                {
                    imageCapture.Source = new BitmapImage(new Uri(System.IO.Path.GetFullPath(FileName)));
                }
                catch (Exception e) when (e is NotSupportedException || e is System.IO.FileFormatException)
                {
                }
            }
        }
        public void WindowSizeChange()
        {
            WindowSizeChange(CaptureRect);
        }
        /// <summary>
        /// Sizes the host window so that the canvas is rect's size, keeping the room of the
        /// control strip while it is shown. The frame is taken from the canvas's layout slot, as
        /// a canvas taller than its room is arranged at its full size and clipped.
        /// </summary>
        public void WindowSizeChange(Rect rect)
        {
            var window = Window.GetWindow(this);
            var slot = LayoutInformation.GetLayoutSlot(this);
            window.Width = rect.Width + window.ActualWidth - slot.Width;
            CanvasHeight = rect.Height + window.ActualHeight - slot.Height;
            window.Height = CanvasHeight + (hiddenControlGrid.Visibility == Visibility.Visible ? Constants.HiddenControlGrid : 0);
        }
        public void Capture()
        {
            Capture(CaptureRect);
        }
        /// <summary>
        /// Copies the screen area into imageCapture.
        /// </summary>
        public void Capture(Rect rect)
        {
            using (var bitmap = new System.Drawing.Bitmap((int)rect.Width, (int)rect.Height))
            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                graphics.CopyFromScreen((int)rect.X, (int)rect.Y, 0, 0, bitmap.Size);
                var hBitmap = bitmap.GetHbitmap();
                imageCapture.Source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                MainWindow.DeleteObject(hBitmap);
            }
        }
        public void ClearInkCanvasAndOption()
        {
            inkCanvas.Strokes.Clear();
            canvasOption.Children.Clear();
            _number = 0;
        }
        /// <summary>
        /// Adds a draggable text at (x, y), or with its right edge at x.
        /// </summary>
        public Thumb DrawText(double x, double y, string text, double fontSize, Color color, bool isRightAligned = false)
        {
            var thumb = new Thumb
            {
                Template = (ControlTemplate)Resources["TextThumbTemplate"],
                Tag = text,
                FontSize = fontSize,
                Foreground = new SolidColorBrush(color)
            };
            thumb.DragDelta += Thumb_DragDelta;
            if (isRightAligned)
            {
                thumb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                x -= thumb.DesiredSize.Width;
            }
            AddChild(canvasOption, thumb, x, y);
            return thumb;
        }
        public void DrawCross(double x, double y, Color color, double size = MarkSize)
        {
            var geometry = new GeometryGroup();
            geometry.Children.Add(new LineGeometry(new Point(0, 0), new Point(size, size)));
            geometry.Children.Add(new LineGeometry(new Point(size, 0), new Point(0, size)));
            AddShape(new Path { Data = geometry }, x, y, color);
        }
        public void DrawCircle(double x, double y, Color color, double size = MarkSize)
        {
            AddShape(new Ellipse { Width = size, Height = size }, x, y, color);
        }
        public void DrawCheck(double x, double y, Color color)
        {
            var points = new PointCollection { new Point(0, MarkSize / 2), new Point(MarkSize * 0.4, MarkSize), new Point(MarkSize, 0) };
            AddShape(new Polyline { Points = points }, x, y, color);
        }
        /// <summary>
        /// Draws the next number, counting from 1.
        /// </summary>
        public void DrawNumber(double x, double y, Color color)
        {
            _number++;
            var textBlock = new TextBlock
            {
                Text = _number.ToString(),
                FontSize = MarkSize * 0.8,
                FontWeight = FontWeights.Bold,
                Foreground = new SolidColorBrush(color)
            };
            AddChild(canvasOption, textBlock, x, y);
        }
        /// <summary>
        /// Puts the image of menuItem's Icon on canvasItems at (x, y), ItemSize wide and draggable.
        /// </summary>
        public void AddItems(MenuItem menuItem, double x, double y)
        {
            var thumb = new Thumb
            {
                Template = (ControlTemplate)Resources["ImageThumbTemplate"],
                Tag = ((Image)menuItem.Icon).Source,
                Width = Properties.Settings.Default.ItemSize
            };
            thumb.DragDelta += Thumb_DragDelta;
            AddChild(canvasItems, thumb, x, y);
        }
        private void AddShape(Shape shape, double x, double y, Color color)
        {
            shape.Stroke = new SolidColorBrush(color);
            shape.StrokeThickness = Properties.Settings.Default.PenThickness;
            AddChild(canvasOption, shape, x, y);
        }
        private static void AddChild(Canvas canvas, UIElement element, double x, double y)
        {
            canvas.Children.Add(element);
            Canvas.SetLeft(element, x);
            Canvas.SetTop(element, y);
        }
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var thumb = (Thumb)sender;
            Canvas.SetLeft(thumb, Canvas.GetLeft(thumb) + e.HorizontalChange);
            Canvas.SetTop(thumb, Canvas.GetTop(thumb) + e.VerticalChange);
        }
        /// <summary>
        /// Takes the pen from the settings, which the options may have changed.
        /// </summary>
        private void InkCanvas_MouseEnter(object sender, MouseEventArgs e)
        {
            inkCanvas.DefaultDrawingAttributes.Color = Properties.Settings.Default.PenColor;
            inkCanvas.DefaultDrawingAttributes.Width = Properties.Settings.Default.PenThickness;
            inkCanvas.DefaultDrawingAttributes.Height = Properties.Settings.Default.PenThickness;
        }
        /// <summary>
        /// Shows an Item.xml entry by its name and icon.
        /// </summary>
        private void MenuPokeItem_Loaded(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)sender;
            var element = (XmlElement)menuItem.DataContext;
            menuItem.Header = element.GetAttribute("name");
            menuItem.Icon = new Image { Source = new BitmapImage(new Uri(element.GetAttribute("uri"))), Width = 24 };
        }
        /// <summary>
        /// Puts the chosen item at the top-left; it can then be dragged into place.
        /// </summary>
        private void MenuPokeItem_Click(object sender, RoutedEventArgs e)
        {
            AddItems((MenuItem)sender, 0, 0);
        }
    }
}
