// Stand-in of the phone: starts HeartFrame on /MainPage.xaml and takes one command a line from standard
// input: `tap NAME`, `wait MS`, `show`, `back`. End of input is the back key too.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

var app = new HeartFrame.App();
app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
var page = (FrameworkElement)app.RootFrame.Content;
for (string line; (line = Console.ReadLine()) != null;)
{
    var words = line.Split(' ', 2, StringSplitOptions.TrimEntries);
    switch (words[0])
    {
        case "tap":
            ((ButtonBase)page.FindName(words[1])).Tap();
            break;
        case "wait":
            DispatcherTimer.Pass(TimeSpan.FromMilliseconds(double.Parse(words[1])));
            break;
        case "show":
            foreach (var (name, found) in page.Names)
            {
                var element = (FrameworkElement)found;
                var shown = $"{name}: {element.Visibility}, margin {element.Margin}, {element.Width:0.##} x {element.Height:0.##}";
                if (element is Shape { Fill: SolidColorBrush brush })
                    shown += $", fill {brush.Color.R},{brush.Color.G},{brush.Color.B}";
                if (element is Image { Source: BitmapSource bitmap })
                    shown += $", image {bitmap.PixelWidth} x {bitmap.PixelHeight}";
                if (element is CheckBox box)
                    shown += $", checked {box.IsChecked}";
                Console.WriteLine(shown);
            }
            break;
        case "back":
            if (app.RootFrame.PressBackKey())
                return;
            break;
    }
}
app.RootFrame.PressBackKey();
