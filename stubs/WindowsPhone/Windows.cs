// Stand-in of Silverlight's System.Windows for the phone: the application, its markup loader,
// the element base classes and the message box.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows
{
    public class Application
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] Presentation = { "System.Windows.Controls", "System.Windows.Shapes" };

        public Application() { Current = this; }

        public static Application Current { get; private set; }
        public UIElement RootVisual { get; set; }
        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        // The XAML that a component URI such as /HeartFrame;component/MainPage.xaml names, embedded in the app.
        internal static XElement Xaml(Assembly assembly, Uri uri, out string type)
        {
            // Only the URI's last segment is used, as the embedded resource name; Silverlight
            // resolves the whole /Assembly;component/path.
            var name = uri.OriginalString.Substring(uri.OriginalString.LastIndexOf('/') + 1);
            using var stream = assembly.GetManifestResourceStream(name);
            var root = XElement.Load(stream);
            type = (string)root.Attribute(X + "Class");
            return root;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Fill(component, Xaml(component.GetType().Assembly, resourceLocator, out _), component);
        }

        static void Fill(object target, XElement element, object component)
        {
            var type = target.GetType();
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                string name = attribute.Name.LocalName, value = attribute.Value;
                if (attribute.Name == X + "Name")
                    ((FrameworkElement)component).Names[value] = target;
                // Markup extensions in braces, attached properties such as Grid.Row and namespaced
                // attributes are dropped here, while Silverlight's loader applies them.
                if (attribute.Name.Namespace != XNamespace.None || name.Contains('.') || value.StartsWith("{"))
                    continue;
                var handler = type.GetEvent(name);
                if (handler != null)
                    handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, component, value));
                else if (type.GetProperty(name) is { } property)
                    property.SetValue(target, Value(property.PropertyType, value));
            }
            foreach (var child in element.Elements())
            {
                var local = child.Name.LocalName;
                if (local.Contains('.'))
                    foreach (var item in child.Elements())
                        ((IList)type.GetProperty(local.Substring(local.IndexOf('.') + 1)).GetValue(target)).Add(Create(item, component));
                else if (target is Panel panel)
                    panel.Children.Add((UIElement)Create(child, component));
                else
                    type.GetProperty("Content").SetValue(target, Create(child, component));
            }
        }

        static object Create(XElement element, object component)
        {
            var ns = element.Name.NamespaceName;
            var spaces = ns.StartsWith("clr-namespace:") ? new[] { ns.Substring(14).Split(';')[0] } : Presentation;
            var type = spaces.Select(s => typeof(Application).Assembly.GetType(s + "." + element.Name.LocalName)).First(t => t != null);
            var created = Activator.CreateInstance(type);
            Fill(created, element, component);
            return created;
        }

        static object Value(Type type, string text)
        {
            if (type == typeof(object))
                return text;
            if (type == typeof(Thickness))
            {
                var n = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(Brush))
            {
                // Only colour names are read, and an unknown name or a #-hex value gives
                // transparent black; Silverlight parses hex colours and rejects unknown names.
                var c = Drawing.Color.FromName(text);
                return new SolidColorBrush(Color.FromArgb(c.A, c.R, c.G, c.B));
            }
            if (type == typeof(ImageSource))
            {
                var image = new BitmapImage();
                using (var file = File.OpenRead(Path.Combine(AppContext.BaseDirectory, text.TrimStart('/'))))
                    image.SetSource(file);
                return image;
            }
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }
    }

    public enum Visibility { Visible, Collapsed }

    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }

        public override string ToString() => $"{Left},{Top},{Right},{Bottom}";
    }

    public class UIElement
    {
        public Visibility Visibility { get; set; }
        public Transform RenderTransform { get; set; }
    }

    public class FrameworkElement : UIElement
    {
        public Thickness Margin { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;

        // The name scope that the markup loader fills: x:Name to element, in the markup's order.
        public Dictionary<string, object> Names { get; } = new();

        public object FindName(string name) => Names.GetValueOrDefault(name);
    }

    public class RoutedEventArgs : EventArgs { }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None, OK, Cancel }

    public static class MessageBox
    {
        // Prints the caption and text; the phone's next input line answers: `ok` is OK, anything else Cancel.
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine($"{caption.Trim()}: {messageBoxText.Trim()} [ok/cancel]");
            return Console.ReadLine()?.Trim() == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }
}
