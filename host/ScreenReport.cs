// The host's `screen`: what the canvas holds, the music, the sound effects played since the last
// report (with how often each) and the page the browser was sent to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace StickRun.Host
{
    static class ScreenReport
    {
        /// <summary>
        /// Writes a line for each TextBlock and Rectangle in the order collect found them. It then
        /// writes one line each for the line count, the polygon count, the music, the sound effects
        /// and the browser page, always in that order.
        /// </summary>
        public static void Write(TextWriter output, UIElement root)
        {
            var elements = new List<UIElement>();
            // collect walks the tree parent first, so a container comes before its children; the z
            // index is printed but does not change this order.
            collect(root, elements);
            foreach (UIElement e in elements)
            {
                if (e is TextBlock text)
                {
                    // The \r\n pair is replaced before a lone \n, so a Windows line break becomes
                    // a single backslash-n and each text stays on one output line.
                    output.WriteLine("text " + place(e) + " \"" + text.Text.Replace("\r\n", "\\n").Replace("\n", "\\n") + "\"");
                }
                else if (e is Rectangle rect)
                {
                    string image = (rect.Fill as ImageBrush)?.ImageSource is BitmapImage bitmap ? " image=" + bitmap.SourceName : "";
                    // Opacity is printed only below 1, so a fully opaque rectangle prints just its
                    // place and size, as in rect 10,20 z=3 40x8.
                    string opacity = rect.Opacity < 1.0 ? " opacity=" + format(rect.Opacity) : "";
                    output.WriteLine("rect " + place(e) + " " + format(rect.Width) + "x" + format(rect.Height) + opacity + image);
                }
            }
            // Only visible lines are counted, while polygons are counted whatever their
            // visibility.
            output.WriteLine("lines " + elements.OfType<Line>().Count(l => l.Visibility == Visibility.Visible));
            output.WriteLine("polygons " + elements.OfType<Polygon>().Count());
            // The first MediaElement with a Source stands for the music, and its CurrentState is
            // printed after the source string.
            MediaElement music = elements.OfType<MediaElement>().FirstOrDefault(m => m.Source != null);
            output.WriteLine("music " + (music == null ? "none" : music.Source.OriginalString + " " + music.CurrentState));
            string[] played = MediaElement.TakePlayed();
            // Repeats are grouped in first-seen order: playing jump, hit, jump prints sfx jump x2
            // hit x1.
            output.WriteLine("sfx " + (played.Length == 0 ? "none" : string.Join(" ", played.GroupBy(p => p).Select(g => g.Key + " x" + g.Count()))));
            Uri page = HtmlPage.Window.NavigatedTo;
            output.WriteLine("browser " + (page == null ? "none" : page.OriginalString));
        }

        /// <summary>
        /// Depth-first, parent before children: a UserControl is followed into its Content and a
        /// Panel into its Children in order, and any other element is a leaf.
        /// </summary>
        static void collect(UIElement e, List<UIElement> elements)
        {
            // A UserControl with no Content ends the walk at that point.
            if (e == null)
            {
                return;
            }
            elements.Add(e);
            if (e is UserControl control)
            {
                collect(control.Content, elements);
            }
            else if (e is Panel panel)
            {
                foreach (UIElement child in panel.Children)
                {
                    collect(child, elements);
                }
            }
        }

        /// <summary>Position (the offset of the element's transform) and Z index, as "X,Y z=Z".</summary>
        static string place(UIElement e)
        {
            double x = 0, y = 0;
            // Only a TranslateTransform or a MatrixTransform gives an offset; no transform, or any
            // other kind, reports 0,0.
            if (e.RenderTransform is TranslateTransform t)
            {
                x = t.X;
                y = t.Y;
            }
            else if (e.RenderTransform is MatrixTransform m)
            {
                x = m.Matrix.OffsetX;
                y = m.Matrix.OffsetY;
            }
            return format(x) + "," + format(y) + " z=" + Canvas.GetZIndex(e);
        }

        static string format(double value)
        {
            // Prints at most two decimals, in invariant culture, with no trailing zeros: 3.0
            // prints 3, 0.5 prints 0.5 and 1.256 prints 1.26.
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
