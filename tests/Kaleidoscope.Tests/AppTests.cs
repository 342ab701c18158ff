using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using SkiaSharp;
using Xunit;

namespace Kaleidoscope.Tests
{
    // The app as the phone runs it: App, its frame and taps. The tests of this class run one at a time.
    public class AppTests
    {
        // A 640x480 picture whose every pixel holds its own index as its colour
        static readonly string Picture = WriteIndexPicture();
        readonly StringWriter output = new StringWriter();
        App app;

        static string WriteIndexPicture()
        {
            using SKBitmap bitmap = new SKBitmap(640, 480, SKColorType.Bgra8888, SKAlphaType.Opaque);
            int[] pixels = Enumerable.Range(0, 640 * 480).Select(i => i | unchecked((int)0xFF000000)).ToArray();
            Marshal.Copy(pixels, 0, bitmap.GetPixels(), pixels.Length);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            using FileStream file = File.Create(path);
            bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
            return path;
        }

        // Starts the app on its start page, the camera seeing that picture (none: no camera)
        MainPage Start(string picture)
        {
            Environment.SetEnvironmentVariable("CAMERA_PICTURE", picture);
            Console.SetOut(output);
            app = new App();
            app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            return (MainPage)app.RootFrame.Content;
        }

        static void Tap(FrameworkElement page, string name)
        {
            ((ButtonBase)page.FindName(name)).Tap();
        }

        void TapAppBar(string text)
        {
            Microsoft.Phone.Shell.ApplicationBar bar = app.RootFrame.Content.ApplicationBar;
            bar.Buttons.Concat(bar.MenuItems).Single(item => item.Text == text).Tap();
        }

        static CaptureState State(MainPage page)
        {
            FieldInfo field = typeof(MainPage).GetField("captureSource", BindingFlags.NonPublic | BindingFlags.Instance);
            return ((CaptureSource)field.GetValue(page)).State;
        }

        [Fact]
        public void LaunchShowsMainPageInTheRootVisual()
        {
            Start(null);

            Assert.Same(app.RootFrame, Application.Current.RootVisual);
            Assert.IsType<MainPage>(app.RootFrame.Content);
            Assert.Equal("feedback@example.com", Application.Current.Resources["FeedbackEmailAddress"]);
        }

        [Fact]
        public void StripCornersAreTheTriangleCornersOfTheFrame()
        {
            MainPage page = Start(Picture);
            Tap(page, "startButton");

            int[] strip = ((WriteableBitmap)((ImageBrush)((Rectangle)page.FindName("rect1")).Fill).ImageSource).Pixels;
            Assert.Equal(43, strip[0] & 0xFFFFFF);
            Assert.Equal(479 * 640 + 320, strip[60 * 105 + 104] & 0xFFFFFF);
            Assert.Equal(597, strip[120 * 105] & 0xFFFFFF);
        }

        [Fact]
        public void StartButtonStartsCaptureAndLeavingStopsItUntilBack()
        {
            MainPage page = Start(Picture);
            Button startButton = (Button)page.FindName("startButton");
            Assert.Equal(CaptureState.Stopped, State(page));
            Assert.Equal(Visibility.Visible, startButton.Visibility);

            Tap(page, "startButton");
            Assert.Equal(CaptureState.Started, State(page));
            Assert.Equal(Visibility.Collapsed, startButton.Visibility);
            ImageBrush brush = (ImageBrush)((Rectangle)page.FindName("rect1")).Fill;
            Assert.All(Enumerable.Range(1, 6), i => Assert.Same(brush, ((Rectangle)page.FindName("rect" + i)).Fill));
            WriteableBitmap strip = (WriteableBitmap)brush.ImageSource;
            Assert.Equal((105, 480), (strip.PixelWidth, strip.PixelHeight));

            TapAppBar("about");
            Assert.Equal(CaptureState.Stopped, State(page));
            Assert.Equal(Visibility.Visible, startButton.Visibility);

            Assert.True(app.RootFrame.GoBack());
            Assert.Same(page, app.RootFrame.Content);
            Assert.Equal(CaptureState.Started, State(page));
            Assert.Equal(Visibility.Collapsed, startButton.Visibility);
        }

        [Fact]
        public void WithoutCameraTheErrorIsShownAndStartDoesNothing()
        {
            MainPage page = Start(null);
            Assert.Contains("[Error] System.NullReferenceException", output.ToString());

            Tap(page, "startButton");
            Assert.Equal(Visibility.Visible, ((Button)page.FindName("startButton")).Visibility);
        }

        [Fact]
        public void SaveWritesTheSixStripsAsJpegToTheMediaLibrary()
        {
            string library = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable("MEDIA_LIBRARY", library);
            Tap(Start(Picture), "startButton");

            TapAppBar("save");

            string file = Assert.Single(Directory.GetFiles(library));
            Assert.Matches(@"Kaleidoscope-\d\d-\d\d-\d\d at \d\d-\d\d-\d\d\.jpg$", file);
            using SKCodec codec = SKCodec.Create(file);
            Assert.Equal(SKEncodedImageFormat.Jpeg, codec.EncodedFormat);
            Assert.Equal((630, 480), (codec.Info.Width, codec.Info.Height));
        }

        [Fact]
        public void AboutShowsVersionAndExplanationAndComposesFeedback()
        {
            Start(null);

            TapAppBar("about");

            About about = Assert.IsType<About>(app.RootFrame.Content);
            Assert.Equal("Version 1.0.0.0", ((TextBlock)about.FindName("lblVersion")).Text);
            Assert.StartsWith("A kaleidoscope", ((TextBlock)about.FindName("lblShortExplanation")).Text);
            Tap(about, "lnkSendEmail");
            Assert.Contains("To: feedback@example.com\nSubject: Feedback on Kaleidoscope Version 1.0.0.0\n", output.ToString());
        }
    }
}
