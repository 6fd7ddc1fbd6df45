/*
 * Turns a page of 34 heart shapes into an animated frame around a photo the user picks and
 * positions, and keeps that arrangement between visits. A 250 ms timer rotates a fixed palette
 * across the hearts, moving each color one heart along per tick. Buttons move and scale the image,
 * and a lock check box hides those buttons. Leaving the page stores the layout values in
 * application settings and saves the framed image as a JPEG in isolated storage. Returning to the
 * page reads both back, unless the visit was only a trip to the photo chooser.
 */
using System;
using System.IO.IsolatedStorage;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using Microsoft.Phone;

namespace HeartFrame
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Set once in the constructor from the license check; it controls the trial badge and the
        /// purchase prompt on Back.
        /// </summary>
        bool trialMode;

        DispatcherTimer timer1;
        /// <summary>
        /// Layout values are stored here as strings under fixed keys; SaveData writes them and
        /// LoadData parses them back.
        /// </summary>
        IsolatedStorageSettings iSettings = IsolatedStorageSettings.ApplicationSettings;
        string fileName = "";
        /// <summary>
        /// Holds a photo chosen in this page instance; PixelHeight stays 0 until one is picked,
        /// which SaveData uses to choose between this and imageSource1.
        /// </summary>
        BitmapImage bmpImage = new BitmapImage();
        /// <summary>
        /// Set only by LoadData from the stored JPEG; it is the image SaveData falls back to when
        /// no new photo was picked.
        /// </summary>
        WriteableBitmap imageSource1;

        /// <summary>
        /// colRect00 is scratch space for the rotation in OnTick1, so only colRect01 to colRect34
        /// form the cycle that Heart01 to Heart34 display.
        /// </summary>
        Color colRect00 = Color.FromArgb(255, 255, 0, 255);
        Color colRect01 = Color.FromArgb(255, 255, 0, 255);
        Color colRect02 = Color.FromArgb(255, 0, 128, 0);
        Color colRect03 = Color.FromArgb(255, 0, 0, 255);
        Color colRect04 = Color.FromArgb(255, 255, 255, 0);
        Color colRect05 = Color.FromArgb(255, 1, 255, 255);
        Color colRect06 = Color.FromArgb(255, 255, 20, 147);
        Color colRect07 = Color.FromArgb(255, 255, 215, 0);
        Color colRect08 = Color.FromArgb(255, 128, 0, 128);
        Color colRect09 = Color.FromArgb(255, 255, 192, 203);
        Color colRect10 = Color.FromArgb(255, 50, 205, 50);
        Color colRect11 = Color.FromArgb(255, 70, 130, 180);
        Color colRect12 = Color.FromArgb(255, 153, 50, 204);
        Color colRect13 = Color.FromArgb(255, 250, 128, 114);
        Color colRect14 = Color.FromArgb(255, 255, 0, 0);
        Color colRect15 = Color.FromArgb(255, 210, 105, 30);
        Color colRect16 = Color.FromArgb(255, 255, 1, 255);
        Color colRect17 = Color.FromArgb(255, 218, 165, 32);
        Color colRect18 = Color.FromArgb(255, 46, 139, 87);
        Color colRect19 = Color.FromArgb(255, 244, 164, 96);
        Color colRect20 = Color.FromArgb(255, 124, 252, 0);
        Color colRect21 = Color.FromArgb(255, 188, 143, 143);
        Color colRect22 = Color.FromArgb(255, 135, 206, 250);
        Color colRect23 = Color.FromArgb(255, 75, 0, 130);
        Color colRect24 = Color.FromArgb(255, 128, 0, 0);
        Color colRect25 = Color.FromArgb(255, 255, 105, 180);
        Color colRect26 = Color.FromArgb(255, 128, 128, 0);
        Color colRect27 = Color.FromArgb(255, 255, 99, 71);
        Color colRect28 = Color.FromArgb(255, 102, 205, 170);
        Color colRect29 = Color.FromArgb(255, 0, 255, 0);
        Color colRect30 = Color.FromArgb(255, 178, 34, 34);
        Color colRect31 = Color.FromArgb(255, 0, 139, 139);
        Color colRect32 = Color.FromArgb(255, 210, 105, 30);
        Color colRect33 = Color.FromArgb(255, 219, 112, 147);
        Color colRect34 = Color.FromArgb(255, 0, 191, 255);
        /// <summary>
        /// True from the moment the chooser is opened until LoadData runs on return; it tells
        /// LoadData not to overwrite the newly chosen layout with the stored one.
        /// </summary>
        bool getImage = false;

        // Constructor
        public MainPage()
        {
            InitializeComponent();

            timer1 = new DispatcherTimer();
            timer1.Interval = TimeSpan.FromMilliseconds(250);
            timer1.Tick += new EventHandler(OnTick1);

            // The animation starts as soon as the page is built, before any image is loaded.
            timer1.Start();

            // Disabling idle detection keeps the phone from locking itself while the frame is on
            // display.
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;

            LicenseInformation licInfo = new LicenseInformation();
            trialMode = licInfo.IsTrial();

            if (trialMode)
                trialImage.Visibility = Visibility.Visible;
            else
                trialImage.Visibility = Visibility.Collapsed;

        }


        /// <summary>
        /// Moves every color one heart toward Heart01, and Heart34 takes the color that was on
        /// Heart01. For example, after the first tick Heart01 shows (0,128,0), which was colRect02,
        /// and Heart34 shows (255,0,255), which was colRect01. With 34 colors and 250 ms per tick,
        /// a full cycle takes 8.5 s.
        /// </summary>
        void OnTick1(object sender, EventArgs e)
        {
            // The old colRect01 is copied here before it is overwritten, so that it can wrap
            // around to colRect34 at the end.
            colRect00 = colRect01;

            colRect01 = colRect02;
            Heart01.Fill = new SolidColorBrush(colRect01);

            colRect02 = colRect03;
            Heart02.Fill = new SolidColorBrush(colRect02);

            colRect03 = colRect04;
            Heart03.Fill = new SolidColorBrush(colRect03);

            colRect04 = colRect05;
            Heart04.Fill = new SolidColorBrush(colRect04);


            colRect05 = colRect06;
            Heart05.Fill = new SolidColorBrush(colRect05);

            colRect06 = colRect07;
            Heart06.Fill = new SolidColorBrush(colRect06);

            colRect07 = colRect08;
            Heart07.Fill = new SolidColorBrush(colRect07);

            colRect08 = colRect09;
            Heart08.Fill = new SolidColorBrush(colRect08);


            colRect09 = colRect10;
            Heart09.Fill = new SolidColorBrush(colRect09);

            colRect10 = colRect11;
            Heart10.Fill = new SolidColorBrush(colRect10);

            colRect11 = colRect12;
            Heart11.Fill = new SolidColorBrush(colRect11);

            colRect12 = colRect13;
            Heart12.Fill = new SolidColorBrush(colRect12);


            colRect13 = colRect14;
            Heart13.Fill = new SolidColorBrush(colRect13);

            colRect14 = colRect15;
            Heart14.Fill = new SolidColorBrush(colRect14);

            colRect15 = colRect16;
            Heart15.Fill = new SolidColorBrush(colRect15);

            colRect16 = colRect17;
            Heart16.Fill = new SolidColorBrush(colRect16);


            colRect17 = colRect18;
            Heart17.Fill = new SolidColorBrush(colRect17);

            colRect18 = colRect19;
            Heart18.Fill = new SolidColorBrush(colRect18);

            colRect19 = colRect20;
            Heart19.Fill = new SolidColorBrush(colRect19);

            colRect20 = colRect21;
            Heart20.Fill = new SolidColorBrush(colRect20);


            colRect21 = colRect22;
            Heart21.Fill = new SolidColorBrush(colRect21);

            colRect22 = colRect23;
            Heart22.Fill = new SolidColorBrush(colRect22);

            colRect23 = colRect24;
            Heart23.Fill = new SolidColorBrush(colRect23);

            colRect24 = colRect25;
            Heart24.Fill = new SolidColorBrush(colRect24);


            colRect25 = colRect26;
            Heart25.Fill = new SolidColorBrush(colRect25);

            colRect26 = colRect27;
            Heart26.Fill = new SolidColorBrush(colRect26);

            colRect27 = colRect28;
            Heart27.Fill = new SolidColorBrush(colRect27);

            colRect28 = colRect29;
            Heart28.Fill = new SolidColorBrush(colRect28);


            colRect29 = colRect30;
            Heart29.Fill = new SolidColorBrush(colRect29);

            colRect30 = colRect31;
            Heart30.Fill = new SolidColorBrush(colRect30);

            colRect31 = colRect32;
            Heart31.Fill = new SolidColorBrush(colRect31);

            colRect32 = colRect33;
            Heart32.Fill = new SolidColorBrush(colRect32);

            colRect33 = colRect34;
            Heart33.Fill = new SolidColorBrush(colRect33);

            colRect34 = colRect00;
            Heart34.Fill = new SolidColorBrush(colRect34);
        }


        /// <summary>
        /// Resets the image to its default spot (68,66) and size 344×672, then opens the chooser.
        /// If the user cancels, or the chooser reports an error, the previous source stays but this
        /// reset still applies.
        /// </summary>
        private void getImageButton_Click(object sender, RoutedEventArgs e)
        {
            // Must be set before Show, because opening the chooser leaves the page and triggers
            // SaveData, which stores this flag for LoadData to read on return.
            getImage = true;
            image1.Margin = new Thickness(68, 66, 0, 0);
            image1.Height = 672;
            image1.Width = 344;

            PhotoChooserTask photoChooserTask = new PhotoChooserTask();

            photoChooserTask.Completed += delegate(object s, PhotoResult evt)
            {

                if ((evt.Error != null) || (evt.TaskResult != TaskResult.OK))
                {
                    // No photo picked
                }

                else
                {
                    // Photo has been picked
                    bmpImage.SetSource(evt.ChosenPhoto);
                    // A picked photo is shown at its native pixel size, replacing the 344×672
                    // default.
                    image1.Height = bmpImage.PixelHeight;
                    image1.Width = bmpImage.PixelWidth;

                    // Display the image
                    image1.Source = bmpImage;

                    fileName = evt.OriginalFileName;

                }
            };

            photoChooserTask.Show();
        }


        /// <summary>
        /// Each move button shifts the image 10 px by changing only the matching margin; starting
        /// from (68,66), margins stay whole numbers, which LoadData's int.Parse depends on.
        /// </summary>
        private void leftButton_Click(object sender, RoutedEventArgs e)
        {
            image1.Margin = new Thickness(image1.Margin.Left - 10, image1.Margin.Top, image1.Margin.Right, image1.Margin.Bottom);
        }


        private void rightButton_Click(object sender, RoutedEventArgs e)
        {
            image1.Margin = new Thickness(image1.Margin.Left + 10, image1.Margin.Top, image1.Margin.Right, image1.Margin.Bottom);
        }



        private void upButton_Click(object sender, RoutedEventArgs e)
        {
            image1.Margin = new Thickness(image1.Margin.Left, image1.Margin.Top - 10, image1.Margin.Right, image1.Margin.Bottom);
        }


        private void downButton_Click(object sender, RoutedEventArgs e)
        {
            image1.Margin = new Thickness(image1.Margin.Left, image1.Margin.Top + 10, image1.Margin.Right, image1.Margin.Bottom);
        }





        /// <summary>
        /// Any navigation away from the page, including opening the photo chooser, saves the
        /// current state.
        /// </summary>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            SaveData();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            LoadData();
        }



        /// <summary>
        /// Records the lock state, the chooser flag, the margins and the displayed size, then
        /// renders the image into myImage.jpg.
        /// </summary>
        private void SaveData()
        {
            // Settings.Add throws on a key that already exists, so the store is cleared before
            // each save.
            iSettings.Clear();

            iSettings.Add("LockCheckBox_IsChecked", lockCheckBox.IsChecked.ToString());
            iSettings.Add("GetImage", getImage.ToString());

            iSettings.Add("Image1_Margin_Top", image1.Margin.Top.ToString());
            iSettings.Add("Image1_Margin_Left", image1.Margin.Left.ToString());
            iSettings.Add("Image1_Margin_Bottom", image1.Margin.Bottom.ToString());
            iSettings.Add("Image1_Margin_Right", image1.Margin.Right.ToString());

            // The height and width are recorded before the image is reset to its pixel size below,
            // so the user's scaling is kept in settings even though the JPEG is rendered at native
            // size.
            iSettings.Add("Image1.Height", image1.Height.ToString());
            iSettings.Add("Image1.Width", image1.Width.ToString());


            try
            {

                using (IsolatedStorageFile isoFile =
                    IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Any earlier image is deleted so that CreateFile starts from an empty file.
                    if (isoFile.FileExists("myImage.jpg"))
                        isoFile.DeleteFile("myImage.jpg");

                    using (IsolatedStorageFileStream fileStream =
                        isoFile.CreateFile("myImage.jpg"))
                    {
                        // A photo picked in this instance has priority. Otherwise the image loaded
                        // earlier from storage is rendered again, so saving repeatedly keeps the
                        // same picture.
                        if (bmpImage.PixelHeight > 0)
                        {
                            image1.Height = bmpImage.PixelHeight;
                            image1.Width = bmpImage.PixelWidth;
                            image1.Source = bmpImage;
                        }
                        else
                        {
                            image1.Height = imageSource1.PixelHeight;
                            image1.Width = imageSource1.PixelWidth;
                            image1.Source = imageSource1;
                        }

                        WriteableBitmap bmp = new WriteableBitmap(image1, image1.RenderTransform);
                        // Quality 100 on a 0 to 100 scale; the output dimensions are those of the
                        // rendered element.
                        bmp.SaveJpeg(fileStream, bmp.PixelWidth, bmp.PixelHeight, 0, 100);
                    }

                }
            }
            catch
            {
            }

        }





        /// <summary>
        /// Restores the saved state unless the page is returning from the photo chooser. Reading
        /// the first key throws when nothing has been saved yet, and the outer catch then leaves
        /// the defaults in place.
        /// </summary>
        private void LoadData()
        {
            try
            {
                getImage = bool.Parse(iSettings["GetImage"] as string);
                lockCheckBox.IsChecked = bool.Parse(iSettings["LockCheckBox_IsChecked"] as string);

                // getImage is true only when the chooser was opened before leaving, so the stored
                // layout is skipped and the new photo's placement is kept.
                if (getImage == false)
                {
                    try
                    {
                        IsolatedStorageFile iStore = IsolatedStorageFile.GetUserStoreForApplication();
                        var path = "myImage.jpg";
                        using (var isoStream = iStore.OpenFile(path, FileMode.Open, FileAccess.Read))
                        {
                            WriteableBitmap bmp = PictureDecoder.DecodeJpeg(isoStream);

                            // The default margin and the pixel size set here are temporary; the
                            // saved values parsed below replace them whenever those settings
                            // exist.
                            image1.Margin = new Thickness(68, 66, 0, 0);
                            image1.Height = bmp.PixelHeight;
                            image1.Width = bmp.PixelWidth;

                            image1.Source = bmp;
                            // Kept so that a later SaveData with no newly picked photo can
                            // re-render this same bitmap.
                            imageSource1 = bmp;
                        }
                    }
                    catch { }

                    int marginTop = int.Parse(iSettings["Image1_Margin_Top"] as string);
                    int marginLeft = int.Parse(iSettings["Image1_Margin_Left"] as string);
                    int marginBottom = int.Parse(iSettings["Image1_Margin_Bottom"] as string);
                    int marginRight = int.Parse(iSettings["Image1_Margin_Right"] as string);
                    image1.Margin = new Thickness(marginLeft, marginTop, marginRight, marginBottom);

                    image1.Height = double.Parse(iSettings["Image1.Height"] as string);
                    image1.Width = double.Parse(iSettings["Image1.Width"] as string);
                }
                // Cleared on every successful load, so the skip applies to a single return only.
                getImage = false;
            }

            catch { }
        }





        /// <summary>
        /// Scales by 5% per press, so 344×672 becomes 361.2×705.6. Shrinking by 0.95 is not an
        /// exact inverse: one press of each leaves 99.75% of the starting size.
        /// </summary>
        private void enlargeButton_Click(object sender, RoutedEventArgs e)
        {
            image1.Height *= 1.05;
            image1.Width *= 1.05;
        }

        private void shrinkButton_Click(object sender, RoutedEventArgs e)
        {
            image1.Height *= 0.95;
            image1.Width *= 0.95;
        }


        /// <summary>
        /// Locking hides all six layout buttons so the frame can be shown without controls; the
        /// checked state is saved and restored through settings.
        /// </summary>
        private void lockCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            enlargeButton.Visibility = Visibility.Collapsed;
            shrinkButton.Visibility = Visibility.Collapsed;
            upButton.Visibility = Visibility.Collapsed;
            downButton.Visibility = Visibility.Collapsed;
            leftButton.Visibility = Visibility.Collapsed;
            rightButton.Visibility = Visibility.Collapsed;
        }


        private void lockCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            enlargeButton.Visibility = Visibility.Visible;
            shrinkButton.Visibility = Visibility.Visible;
            upButton.Visibility = Visibility.Visible;
            downButton.Visibility = Visibility.Visible;
            leftButton.Visibility = Visibility.Visible;
            rightButton.Visibility = Visibility.Visible;
        }


        /// <summary>
        /// In trial mode, Back shows an OK/Cancel purchase prompt, and OK opens the marketplace URI
        /// below. e.Cancel is never set, so the back navigation continues whatever the answer.
        /// </summary>
        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (trialMode)
            {
                MessageBoxResult result = MessageBox.Show("你想要购买完全版吗 ?                                ",
                                                          "试用版模式                  ",
                                                          MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                    try
                    {
                        // If the task fails to open, the exception is swallowed and the back
                        // navigation still goes ahead.
                        WebBrowserTask task = new WebBrowserTask();
                        task.URL = "zune://navigate/?appID=YOUR_APP_ID";
                        task.Show();
                    }
                    catch
                    { }
            }
        }

    }
}
