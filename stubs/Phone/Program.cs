// Stand-in for the phone: starts the app on its start page, prints the screen after every step and
// turns each line read into a tap on the element or app bar item of that name; `back` is the Back key.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Kaleidoscope;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Phone
{
    public static class Program
    {
        public static int Main()
        {
            App app = new App();
            PhoneApplicationFrame frame = app.RootFrame;
            PhoneApplicationService.Current.Launch();
            frame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            Print(frame);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    if (line == "back")
                    {
                        // With nothing to go back to, Back closes the app
                        if (!frame.GoBack())
                        {
                            break;
                        }
                    }
                    else
                    {
                        object element = frame.Content.FindName(line) ?? AppBar(frame.Content).FirstOrDefault(item => item.Text == line);
                        if (element == null)
                        {
                            Console.WriteLine("Nothing is named \"" + line + "\"");
                        }
                        (element as ButtonBase)?.Tap();
                        (element as ApplicationBarMenuItem)?.Tap();
                    }
                }
                catch (Exception ex) when (!app.Handle(ex))
                {
                    Console.WriteLine(ex);
                    return 1;
                }
                Print(frame);
            }
            PhoneApplicationService.Current.Close();
            return 0;
        }

        static IEnumerable<ApplicationBarMenuItem> AppBar(PhoneApplicationPage page)
        {
            return page.ApplicationBar == null ? Enumerable.Empty<ApplicationBarMenuItem>()
                : page.ApplicationBar.Buttons.Concat(page.ApplicationBar.MenuItems);
        }

        // The page's path, its texts and visible buttons in XAML order, then the app bar
        static void Print(PhoneApplicationFrame frame)
        {
            Console.WriteLine("== " + frame.CurrentSource);
            foreach (KeyValuePair<string, object> named in frame.Content.Names)
            {
                if (named.Value is TextBlock text)
                {
                    Console.WriteLine(text.Text);
                }
                else if (named.Value is ButtonBase button && button.Visibility == Visibility.Visible)
                {
                    Console.WriteLine("[" + named.Key + "] " + button.Content);
                }
            }
            foreach (ApplicationBarMenuItem item in AppBar(frame.Content))
            {
                Console.WriteLine("(" + item.Text + ")");
            }
        }
    }
}
