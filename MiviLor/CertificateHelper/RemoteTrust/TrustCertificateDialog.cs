/*
 * Builds a modal window in code that shows certificate details under a fixed prompt and reports
 * the user's choice through DialogResult. The Trust button sets the result to true. The Cancel
 * button, marked IsCancel, closes the window with a false result, and so does Escape.
 */
using System.Windows;
using System.Windows.Controls;
using CertificateHelper.Resources;

namespace CertificateHelper.RemoteTrust
{
    /// <summary>
    /// Shows a certificate and asks whether to trust it: ShowDialog answers true to trust.
    /// </summary>
    public class TrustCertificateDialog : Window
    {
        public TrustCertificateDialog(string title, string certificateInformation, Window owner)
        {
            // A null title falls back to the localized default label, but an empty string is kept
            // as given.
            Title = title ?? HelperStringResources.Label_TrustRemoteMachine;
            Owner = owner;
            // Without an owner there is nothing to center on, so the window centers on the screen
            // instead.
            WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;

            var trust = new Button { Content = HelperStringResources.Label_Trust, IsDefault = true, MinWidth = 80 };
            // Setting DialogResult closes a window shown with ShowDialog, and IsDefault also lets
            // Enter press this button.
            trust.Click += (_, _) => DialogResult = true;
            // No click handler is needed, because IsCancel makes this button and Escape close the
            // dialog with a false result.
            var cancel = new Button { Content = HelperStringResources.Label_Cancel, IsCancel = true, MinWidth = 80, Margin = new Thickness(5, 0, 0, 0) };

            Content = new StackPanel
            {
                Margin = new Thickness(10),
                Children =
                {
                    new TextBlock { Text = HelperStringResources.Message_TrustCertificate, Margin = new Thickness(0, 0, 0, 5) },
                    new TextBlock { Text = certificateInformation },
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        HorizontalAlignment = HorizontalAlignment.Right,
                        Margin = new Thickness(0, 10, 0, 0),
                        Children = { trust, cancel }
                    }
                }
            };
        }
    }
}
