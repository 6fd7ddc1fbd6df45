// Stand-in of the phone's own parts (Microsoft.Phone.*, navigation, application settings): the frame
// and page, the app service, the photo chooser and browser tasks on the stand-in phone's standard
// input and output, a marketplace that never sells, and the JPEG decoder.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs { }
}

namespace System.IO.IsolatedStorage
{
    // A dictionary kept in the app's isolated store: read on first use, written when it changes.
    public sealed class IsolatedStorageSettings
    {
        const string FileName = "__ApplicationSettings";
        static readonly DataContractSerializer serializer = new(typeof(Dictionary<string, object>));
        static IsolatedStorageSettings applicationSettings;
        readonly Dictionary<string, object> values = new();

        public static IsolatedStorageSettings ApplicationSettings => applicationSettings ??= new IsolatedStorageSettings();

        IsolatedStorageSettings()
        {
            using var store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(FileName))
                using (var file = store.OpenFile(FileName, FileMode.Open))
                    values = (Dictionary<string, object>)serializer.ReadObject(file);
        }

        public object this[string key] => values[key];

        public void Add(string key, object value)
        {
            // Add and Clear write the file at once here; the platform's settings are written on
            // Save() or when the app closes.
            values.Add(key, value);
            Save();
        }

        public void Clear()
        {
            values.Clear();
            Save();
        }

        void Save()
        {
            using var store = IsolatedStorageFile.GetUserStoreForApplication();
            using var file = store.CreateFile(FileName);
            serializer.WriteObject(file, values);
        }
    }
}

namespace Microsoft.Phone
{
    public static class PictureDecoder
    {
        public static WriteableBitmap DecodeJpeg(Stream source)
        {
            var bitmap = new WriteableBitmap();
            bitmap.SetSource(source);
            return bitmap;
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : ContentControl
    {
        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e) { }

        internal bool PressBackKey()
        {
            var e = new CancelEventArgs();
            BackKeyPress?.Invoke(this, e);
            if (!e.Cancel)
                OnNavigatedFrom(new NavigationEventArgs());
            return !e.Cancel;
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        // Shows the page whose XAML's x:Class the app holds.
        public bool Navigate(Uri source)
        {
            // Navigation is synchronous here: the page is made and shown before Navigate returns,
            // whereas Silverlight navigates asynchronously.
            var assembly = Application.Current.GetType().Assembly;
            Application.Xaml(assembly, source, out var type);
            var page = (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType(type));
            Content = page;
            page.OnNavigatedTo(new NavigationEventArgs());
            return true;
        }

        // The hardware back key: BackKeyPress, then, unless a handler cancels it, the app closes
        // (OnNavigatedFrom). True when it closed.
        public bool PressBackKey() => ((PhoneApplicationPage)Content).PressBackKey();

        internal static PhoneApplicationPage Page => (PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content;
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
    }
}

namespace Microsoft.Phone.Marketplace
{
    public class LicenseInformation
    {
        // The stand-in marketplace never sells: the app is always a trial.
        public bool IsTrial() => true;
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult { None, OK, Cancel }

    public class PhotoResult : EventArgs
    {
        public TaskResult TaskResult { get; set; }
        public Exception Error { get; set; }
        public Stream ChosenPhoto { get; set; }
        public string OriginalFileName { get; set; }
    }

    public class PhotoChooserTask
    {
        public event EventHandler<PhotoResult> Completed;

        // The page is left, the photo is chosen by the phone's next input line (a file path; empty cancels),
        // the page is back, then Completed.
        public void Show()
        {
            // Show blocks on standard input here; the platform's returns at once and raises
            // Completed only after the app is back.
            var page = PhoneApplicationFrame.Page;
            page.OnNavigatedFrom(new NavigationEventArgs());
            var path = Console.ReadLine();
            var result = new PhotoResult { TaskResult = TaskResult.Cancel };
            if (!string.IsNullOrEmpty(path))
                try
                {
                    (result.ChosenPhoto, result.OriginalFileName, result.TaskResult) = (new MemoryStream(File.ReadAllBytes(path)), path, TaskResult.OK);
                }
                catch (Exception e)
                {
                    (result.Error, result.TaskResult) = (e, TaskResult.None);
                }
            page.OnNavigatedTo(new NavigationEventArgs());
            Completed?.Invoke(this, result);
        }
    }

    public class WebBrowserTask
    {
        public string URL { get; set; }

        // The stand-in phone has no browser: prints the address that it would open.
        public void Show() => Console.WriteLine("browser: " + URL);
    }
}
