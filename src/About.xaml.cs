/*
 * Shows an About page that fills a version label from the running assembly's name and sets a fixed
 * explanatory text block, then launches phone tasks from link handlers: an email composer for
 * feedback and the marketplace detail and review pages. Only the email handler catches exceptions,
 * and it shows them through DisplayError.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace Kaleidoscope
{
    public partial class About : PhoneApplicationPage
    {
        private bool classInitialized;

        // Constructor
        public About()
        {
            InitializeComponent();

            if (classInitialized)
            {
                return;
            }

            // Set version string
            Assembly assembly = Assembly.GetExecutingAssembly();

            string[] grabit = assembly.FullName.Split(',');
            string shortver = grabit[1].Split('=')[1];
            // The label's existing text acts as the format string, so it must contain a {0}
            // placeholder for the version to appear.
            lblVersion.Text = string.Format(lblVersion.Text, shortver);

            // Put explanation text in control
            string kal = "A kaleidoscope is a cylinder with mirrors containing loose,";
            kal += " colored objects.";
            kal += " As the viewer looks into one end, light entering the other creates";
            kal += " a colorful pattern, due to the reflection off of the mirrors.";
            kal += " Coined in 1817 by Scottish inventor Sir David Brewster,";
            kal += " 'kaleidoscope' is derived from the Ancient Greek καλός (kalos),";
            kal += " 'beautiful, beauty', εἶδος (eidos), 'form, shape seen'";
            kal += " and σκοπέω (skopeō), 'to examine', hence 'observer of";
            kal += " beautiful forms'.\n\n";
            lblShortExplanation.Text = kal;
            // Set only after the version and text are filled in.
            classInitialized = true;
        }

        private void lnkSendEmail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EmailComposeTask email = new EmailComposeTask();
                email.To = (string)(Application.Current.Resources["FeedbackEmailAddress"]);
                // The subject reuses lblVersion.Text, which already holds the formatted version
                // from the constructor.
                email.Subject = string.Format("Feedback on {0} {1}", panoAbout.Title, this.lblVersion.Text);
                email.Body = string.Format("[Thank you in advance for sending us your feedback. It is very valuable, " +
                    "and we read each and every email we receive.]\r\n");
                // Remove(30000) drops every character from index 30000 onward, so the body keeps
                // at most 30000 characters.
                if (email.Body.Length > 30000)
                {
                    email.Body = email.Body.Remove(30000);
                }
                email.Show();
            }
            catch (Exception ex)
            {
                // Failures while building or showing the email are reported in a message box
                // instead of propagating.
                DisplayError(ex);
            }
        }

        private void lnkMarketplaceDetail_Click(object sender, RoutedEventArgs e)
        {
            new MarketplaceDetailTask().Show();
        }

        private void lnkMarketplaceReview_Click(object sender, RoutedEventArgs e)
        {
            new MarketplaceReviewTask().Show();
        }

        // For displaying error messages
        private void DisplayError(Exception ex)
        {
            MessageBox.Show(ex.GetType() + "\n\n" + ex.Message + "\n\n" + ex.StackTrace,
                            "Error", MessageBoxButton.OK);
        }
    }
}
