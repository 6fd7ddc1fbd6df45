/*
 * Loads the app's markup, then creates the frame that pages are shown in and makes it the visual
 * the phone displays.
 */
using System.Windows;
using Microsoft.Phone.Controls;

namespace HeartFrame
{
    public partial class App : Application
    {
        public PhoneApplicationFrame RootFrame { get; private set; }

        // Constructor
        public App()
        {
            InitializeComponent();

            RootFrame = new PhoneApplicationFrame();
            RootVisual = RootFrame;
        }
    }
}
