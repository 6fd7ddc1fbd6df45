using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using HeartFrame;
using Microsoft.Phone.Shell;
using StbImageWriteSharp;
using Xunit;

// The app's jobs, each through App, RootFrame and MainPage as the stand-in phone joins them.
// One class: the phone's input, clock and isolated store are shared.
public class MainPageTests
{
    App app;

    public MainPageTests()
    {
        // Clear writes the emptied settings back to the store, and deleting the photo file keeps
        // an earlier test's photo from being restored.
        IsolatedStorageSettings.ApplicationSettings.Clear();
        IsolatedStorageFile.GetUserStoreForApplication().DeleteFile("myImage.jpg");
    }

    MainPage Open()
    {
        app = new App();
        app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        return (MainPage)app.RootFrame.Content;
    }

    // The phone's next input lines, as the stand-in phone reads them; returns what it printed.
    static string Answer(string lines, Action action)
    {
        var printed = new StringWriter();
        // Once these lines run out, ReadLine gives null, which the message box takes as Cancel and
        // the chooser as a cancelled pick.
        Console.SetIn(new StringReader(lines));
        Console.SetOut(printed);
        action();
        return printed.ToString();
    }

    static string Jpeg(int width, int height)
    {
        var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"heartframe-{width}x{height}.jpg");
        using (var file = File.Create(path))
            new ImageWriter().WriteJpg(new byte[width * height * 3], width, height, ColorComponents.RedGreenBlue, file, 90);
        return path;
    }

    static void Choose(MainPage page, string path) => Answer(path + "\n", page.getImageButton.Tap);

    /// <summary>
    /// Distinct leaves one value when all six buttons agree, for example { Collapsed } when every
    /// one is hidden.
    /// </summary>
    static Visibility[] AdjustButtons(MainPage page) =>
        new[] { page.leftButton, page.rightButton, page.upButton, page.downButton, page.enlargeButton, page.shrinkButton }
            .Select(b => b.Visibility).Distinct().ToArray();

    [Fact]
    public void StartShowsTrialAndKeepsScreenOn()
    {
        var page = Open();
        Assert.Equal(Visibility.Visible, page.trialImage.Visibility);
        Assert.Equal(IdleDetectionMode.Disabled, PhoneApplicationService.Current.UserIdleDetectionMode);
    }

    [Fact]
    public void HeartsTurnOneHeartEveryQuarterSecond()
    {
        var page = Open();
        var hearts = Enumerable.Range(1, 34).Select(n => (Rectangle)page.FindName($"Heart{n:00}")).ToArray();
        Color[] Colors() => hearts.Select(h => ((SolidColorBrush)h.Fill).Color).ToArray();

        DispatcherTimer.Pass(TimeSpan.FromMilliseconds(250));
        var before = Colors();
        DispatcherTimer.Pass(TimeSpan.FromMilliseconds(250));
        // One more tick shifts the colours one heart along: Heart01 takes Heart02's earlier colour
        // and Heart34 takes Heart01's.
        Assert.Equal(before.Skip(1).Append(before[0]), Colors());
    }

    [Fact]
    public void ChosenPhotoShowsAtItsPixelSize()
    {
        var page = Open();
        Choose(page, Jpeg(30, 50));
        Assert.Equal(new Thickness(68, 66, 0, 0), page.image1.Margin);
        Assert.Equal((30.0, 50.0), (page.image1.Width, page.image1.Height));
        Assert.Equal(30, ((BitmapSource)page.image1.Source).PixelWidth);
    }

    [Fact]
    public void CancelledChooserShowsNoPhoto()
    {
        var page = Open();
        Choose(page, "");
        Assert.Null(page.image1.Source);
    }

    [Fact]
    public void ArrowsMoveAndPlusMinusScale()
    {
        var page = Open();
        page.rightButton.Tap();
        page.downButton.Tap();
        // From 68,66, one tap right and one down give 78,76, so each arrow step is 10.
        Assert.Equal(new Thickness(78, 76, 0, 0), page.image1.Margin);
        page.leftButton.Tap();
        page.upButton.Tap();
        Assert.Equal(new Thickness(68, 66, 0, 0), page.image1.Margin);
        page.enlargeButton.Tap();
        // Enlarge scales by 1.05 from 344 x 672, giving 361.2 wide; the height after shrinking is
        // 672 x 1.05 x 0.95 = 670.32.
        Assert.Equal(344 * 1.05, page.image1.Width, 6);
        page.shrinkButton.Tap();
        Assert.Equal(672 * 1.05 * 0.95, page.image1.Height, 6);
    }

    [Fact]
    public void LockHidesAndUnlockShowsAdjustButtons()
    {
        var page = Open();
        page.lockCheckBox.Tap();
        Assert.Equal(new[] { Visibility.Collapsed }, AdjustButtons(page));
        page.lockCheckBox.Tap();
        Assert.Equal(new[] { Visibility.Visible }, AdjustButtons(page));
    }

    [Fact]
    public void ReopeningRestoresPhotoPositionSizeAndLock()
    {
        var page = Open();
        Choose(page, Jpeg(40, 60));
        page.leftButton.Tap();
        page.enlargeButton.Tap();
        page.lockCheckBox.Tap();
        // The answer cancel declines the trial offer shown on the back key, so no browser address
        // is printed.
        Answer("cancel\n", () => app.RootFrame.PressBackKey());

        page = Open();
        // Left from 68 gives 58; enlarging the 40 x 60 photo gives 42 x 63.
        Assert.Equal(new Thickness(58, 66, 0, 0), page.image1.Margin);
        Assert.Equal((40 * 1.05, 60 * 1.05), (page.image1.Width, page.image1.Height));
        Assert.Equal((40, 60), (((BitmapSource)page.image1.Source).PixelWidth, ((BitmapSource)page.image1.Source).PixelHeight));
        Assert.True(page.lockCheckBox.IsChecked);
        Assert.Equal(new[] { Visibility.Collapsed }, AdjustButtons(page));
    }

    [Fact]
    public void ReturnFromChooserKeepsNewPhoto()
    {
        Choose(Open(), Jpeg(40, 60));
        Answer("cancel\n", () => app.RootFrame.PressBackKey());

        var page = Open();
        // The chooser leaves and re-enters the page; the new photo must survive that instead of
        // the stored 40 x 60 one coming back.
        Choose(page, Jpeg(30, 50));
        Assert.Equal((30.0, 50.0), (page.image1.Width, page.image1.Height));
        // A BitmapImage, not the WriteableBitmap that PictureDecoder.DecodeJpeg returns, shows the
        // source is the newly chosen photo.
        Assert.IsType<BitmapImage>(page.image1.Source);
    }

    [Fact]
    public void TrialBackKeyOffersFullVersion()
    {
        const string market = "browser: zune://navigate/?appID=YOUR_APP_ID";
        Open();
        Assert.Contains(market, Answer("ok\n", () => app.RootFrame.PressBackKey()));
        Open();
        Assert.DoesNotContain(market, Answer("cancel\n", () => app.RootFrame.PressBackKey()));
    }
}
