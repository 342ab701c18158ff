// Stand-in for the Silverlight runtime of Windows Phone: the members of System.Windows and its
// namespaces that the app's code and XAML use. There is no screen: nothing is drawn.
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Phone.Controls;

namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; private set; }
        public Dictionary<object, object> Resources { get; } = new Dictionary<object, object>();
        public List<object> ApplicationLifetimeObjects { get; } = new List<object>();
        public UIElement RootVisual { get; set; }
        public SilverlightHost Host { get; } = new SilverlightHost();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public Application()
        {
            Current = this;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        // The phone hands an exception out of a tap here: true when a handler marked it handled
        internal bool Handle(Exception exception)
        {
            ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs();
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class DependencyObject
    {
        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public Transform RenderTransform { get; set; }
    }

    public class FrameworkElement : UIElement
    {
        // x:Name'd elements of the XAML this element was loaded from, in XAML order
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();
        public double Width { get; set; }
        public double Height { get; set; }
        public Dictionary<object, object> Resources { get; } = new Dictionary<object, object>();

        public object FindName(string name)
        {
            return Names.GetValueOrDefault(name);
        }
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public struct Point
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public enum MessageBoxButton
    {
        OK
    }

    public static class MessageBox
    {
        public static void Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("[" + caption + "] " + messageBoxText);
        }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        // There is one thread: the action runs at once
        public void BeginInvoke(Action a)
        {
            a();
        }
    }
}

namespace System.Windows.Controls
{
    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class ButtonBase : FrameworkElement
    {
        public object Content { get; set; }
        public event EventHandler<RoutedEventArgs> Click;

        // A finger on the button
        public void Tap()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class Button : ButtonBase
    {
    }

    public class HyperlinkButton : ButtonBase
    {
    }
}

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
    }

    public class Rectangle : Shape
    {
    }
}

namespace System.Windows.Navigation
{
    public class NavigationService
    {
        internal PhoneApplicationFrame Frame;

        public bool Navigate(Uri source)
        {
            return Frame.Navigate(source);
        }
    }

    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }
}
