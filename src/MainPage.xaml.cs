using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace Kaleidoscope
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Private fields
        CaptureSource captureSource;

        // Constructor
        public MainPage()
        {
            // If any step throws, captureSource stays null. For example, when no default camera is
            // returned, setting DesiredFormat throws before captureSource is assigned. Every later
            // handler checks for null and then does nothing.
            try
            {
                InitializeComponent();

                // Ensure use of microphone
                Microphone microphone = Microphone.Default;

                // Get instance of default video capture device
                VideoCaptureDevice videoCaptureDevice = CaptureDeviceConfiguration.GetDefaultVideoCaptureDevice();

                // Choose video capture format
                videoCaptureDevice.DesiredFormat = new VideoFormat(PixelFormatType.Format32bppArgb, 640, 480, 30);

                // Create CaptureSource
                captureSource = new CaptureSource { VideoCaptureDevice = videoCaptureDevice };

                // Create bitmap that intermediates between video sink and rectangle element
                WriteableBitmap bitmap = new WriteableBitmap(105, 480);
                // One brush is shared by all six rectangles, so each frame written into the bitmap
                // shows in all of them at once. The 105x480 size must match the fixed 104-column,
                // 480-row layout KaleidoscopeVideoSink builds its index map for.
                ImageBrush brush = new ImageBrush { ImageSource = bitmap };

                // Put the bitmap on all six rectangles
                rect1.Fill = brush;
                rect2.Fill = brush;
                rect3.Fill = brush;
                rect4.Fill = brush;
                rect5.Fill = brush;
                rect6.Fill = brush;

                // Create VideoSink with bitmap and associate with CaptureSource
                KaleidoscopeVideoSink videoSink = new KaleidoscopeVideoSink(bitmap);
                // Each sample arrives in a newly allocated array rather than a recycled one.
                videoSink.AllocationMode = SampleAllocationMode.AllocateNewBuffers;
                videoSink.CaptureSource = captureSource;
            }
            catch (Exception ex)
            {
                DisplayError(ex);
            }
        }
        // When page is navigated to, start the CaptureSource
        protected override void OnNavigatedTo(NavigationEventArgs args)
        {
            try
            {
                // Start CaptureSource videorecording
                if (captureSource != null && CaptureDeviceConfiguration.AllowedDeviceAccess)
                {
                    captureSource.Start();
                    startButton.Visibility = Visibility.Collapsed;
                }
                base.OnNavigatedTo(args);
            }
            catch (Exception ex)
            {
                DisplayError(ex);
            }
        }
        // When page is navigated from, stop the CaptureSource
        protected override void OnNavigatedFrom(NavigationEventArgs args)
        {
            try
            {
                // Stop CaptureSource videorecording
                if (captureSource != null && captureSource.State == CaptureState.Started)
                {
                    captureSource.Stop();
                    // The button reappears so capture can be restarted; OnNavigatedTo also
                    // restarts it on return while access is still allowed.
                    startButton.Visibility = Visibility.Visible;
                }
                base.OnNavigatedFrom(args);
            }
            catch (Exception ex)
            {
                DisplayError(ex);
            }
        }
        // For starting CaptureSource from button
        private void startButton_Click(object sender, RoutedEventArgs args)
        {
            try
            {
                if (captureSource != null)
                {
                    // RequestDeviceAccess shows the consent prompt and must be called from a
                    // user-initiated handler such as this click. That is why OnNavigatedTo only
                    // starts capture when access was already granted.
                    if (CaptureDeviceConfiguration.AllowedDeviceAccess || CaptureDeviceConfiguration.RequestDeviceAccess())
                    {
                        // Start CaptureSource videorecording
                        captureSource.Start();
                        startButton.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                DisplayError(ex);
            }
        }
        // For Save Picture button
        private void OnApplicationBarCaptureButton_Click(object sender, EventArgs args)
        {
            try
            {
                // Begin the flash animation
                saveStoryboard.Begin();

                // Copy the displayed image to a WriteableBitmap
                WriteableBitmap bitmap = new WriteableBitmap(imgPanel, null);

                // Generate the filename
                DateTime dt = DateTime.Now;
                // Names look like "Kaleidoscope-YY-MM-DD at hh-mm-ss", and D2 pads single digits,
                // so a month of 3 gives 03. Two saves within the same second get the same name.
                string filename = String.Format("Kaleidoscope-{0:D2}-{1:D2}-{2:D2} at {3:D2}-{4:D2}-{5:D2}", dt.Year % 100, 
                                                dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second); 

                // Write to a JPEG stream
                MemoryStream stream = new MemoryStream();
                // Orientation 0 and JPEG quality 80 on a 0-100 scale, at the panel's full rendered
                // size.
                bitmap.SaveJpeg(stream, bitmap.PixelWidth, bitmap.PixelHeight, 0, 80);
                // SaveJpeg leaves the stream positioned at its end; rewinding lets SavePicture
                // read the image from the start.
                stream.Position = 0;

                // Save the JPEG stream to the media library
                MediaLibrary library = new MediaLibrary();
                library.SavePicture(filename, stream);
            }
            catch (Exception ex)
            {
                DisplayError(ex);
            }
        }
        // For About menu item
        private void OnApplicationBarAboutMenuItem_Click(object sender, EventArgs args)
        {
            try
            {
                NavigationService.Navigate(new Uri("/About.xaml", UriKind.Relative));
            }
            catch (Exception ex)
            {
                DisplayError(ex);
            }
        }
        // For displaying error messages
        private void DisplayError(Exception ex)
        {
            MessageBox.Show(ex.GetType() + "\n\n" + ex.Message + "\n\n" + ex.StackTrace,
                            "Error", MessageBoxButton.OK);
        }
    }
}
