// Stand-in for the Windows Phone SDK's Microsoft.Phone and Microsoft.Xna.Framework assemblies: pages
// and their frame, the application service and bar, the tasks, the microphone and the media library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : FrameworkElement
    {
        public NavigationService NavigationService { get; internal set; }
        public ApplicationBar ApplicationBar { get; set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }
    }

    public class PhoneApplicationFrame : FrameworkElement
    {
        readonly Stack<(Uri, PhoneApplicationPage)> backStack = new Stack<(Uri, PhoneApplicationPage)>();
        public Uri CurrentSource { get; private set; }
        public PhoneApplicationPage Content { get; private set; }
        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        // Creates the x:Class of the page XAML at that path in the app's assembly
        public bool Navigate(Uri source)
        {
            PhoneApplicationPage page;
            try
            {
                Assembly assembly = Application.Current.GetType().Assembly;
                string type = (string)XamlLoader.Read(assembly, source.OriginalString.TrimStart('/')).Attribute(XamlLoader.X + "Class");
                page = (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType(type));
                page.NavigationService = new NavigationService { Frame = this };
            }
            catch (Exception)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs());
                return false;
            }
            if (Content != null)
            {
                backStack.Push((CurrentSource, Content));
            }
            Show(source, page);
            return true;
        }

        // Returns to the page that was left, the same instance
        public bool GoBack()
        {
            if (backStack.Count == 0)
            {
                return false;
            }
            (Uri source, PhoneApplicationPage page) = backStack.Pop();
            Show(source, page);
            return true;
        }

        void Show(Uri source, PhoneApplicationPage page)
        {
            NavigationEventArgs args = new NavigationEventArgs();
            Content?.OnNavigatedFrom(args);
            CurrentSource = source;
            Content = page;
            page.OnNavigatedTo(args);
            Navigated?.Invoke(this, args);
        }
    }

    public class Panorama : FrameworkElement
    {
        public object Title { get; set; }
    }

    public class PanoramaItem : FrameworkElement
    {
    }
}

namespace Microsoft.Phone.Shell
{
    public class PhoneApplicationService
    {
        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;

        public PhoneApplicationService()
        {
            Current = this;
        }

        // The phone starts and closes the app through these
        internal void Launch()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void Close()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }
    }

    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class ApplicationBar
    {
        public List<ApplicationBarMenuItem> Buttons { get; } = new List<ApplicationBarMenuItem>();
        public List<ApplicationBarMenuItem> MenuItems { get; } = new List<ApplicationBarMenuItem>();
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }
        public event EventHandler Click;

        // A finger on the item
        public void Tap()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public Uri IconUri { get; set; }
    }
}

namespace Microsoft.Phone.Tasks
{
    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        // Stands in for the email app: the mail is shown, not sent
        public void Show()
        {
            Console.WriteLine("To: " + To + "\nSubject: " + Subject + "\nBody: " + Body);
        }
    }

    // Stands in for the store app, which would open this app's own entry: nothing is bought or fetched
    public class MarketplaceDetailTask
    {
        public void Show()
        {
            Console.WriteLine("Store: the detail page of this app");
        }
    }

    public class MarketplaceReviewTask
    {
        public void Show()
        {
            Console.WriteLine("Store: the review page of this app");
        }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    public class Microphone
    {
        public static Microphone Default { get; } = new Microphone();
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public class MediaLibrary
    {
        // The library is the folder named by MEDIA_LIBRARY, by default ./Pictures
        public void SavePicture(string name, Stream source)
        {
            string folder = Environment.GetEnvironmentVariable("MEDIA_LIBRARY") ?? "Pictures";
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name + ".jpg");
            using (FileStream file = File.Create(path))
            {
                source.CopyTo(file);
            }
            Console.WriteLine("Saved " + Path.GetFullPath(path));
        }
    }
}
