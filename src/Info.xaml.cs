/*
 * Code-behind for an info window that opens a web page chosen by language when the hyperlink is
 * clicked, and copies the log box's text to the clipboard on double-click.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace EasySync
{
    /// <summary>
    /// Interaktionslogik für Info.xaml
    /// </summary>
    public partial class Info : MahApps.Metro.Controls.MetroWindow
    {
        public Info()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // German cultures (two-letter code "de") get the German page and every other culture
            // gets the English one, whatever target the link itself carries.
            var myCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            if (sender is System.Windows.Documents.Hyperlink)
            {
                if (myCulture.TwoLetterISOLanguageName == "de")
                {
                    Process.Start("https://maker.example/de/");
                }
                else
                {
                    Process.Start("https://maker.example/en/");
                }
            }
        }

        private void Logbox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Clipboard.SetText(logbox.Text);
        }
    }
}
