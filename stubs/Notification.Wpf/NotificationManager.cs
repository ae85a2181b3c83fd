// Stand-in for the Notification.Wpf package, which the package registry does not serve.
// It holds only the members that EasySync calls, written from those calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Notification.Wpf
{
    public enum NotificationType
    {
        Success
    }

    public class NotificationManager
    {
        /// <summary>
        /// Shows a small topmost window at the lower right of the screen, which closes itself after
        /// expirationTime (five seconds when not given); a click on it runs onClick and closes it.
        /// </summary>
        public void Show(string title, string message, NotificationType type, string areaName = "", TimeSpan? expirationTime = null, Action onClick = null)
        {
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = title, FontWeight = FontWeights.Bold });
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
            var window = new Window
            {
                Content = panel,
                Width = 300,
                SizeToContent = SizeToContent.Height,
                WindowStyle = WindowStyle.ToolWindow,
                ResizeMode = ResizeMode.NoResize,
                Topmost = true,
                ShowInTaskbar = false,
                ShowActivated = false
            };
            var timer = new DispatcherTimer { Interval = expirationTime ?? TimeSpan.FromSeconds(5) };
            timer.Tick += (s, e) => window.Close();
            window.Closed += (s, e) => timer.Stop();
            window.MouseLeftButtonUp += (s, e) =>
            {
                onClick?.Invoke();
                window.Close();
            };
            window.ContentRendered += (s, e) =>
            {
                window.Left = SystemParameters.WorkArea.Right - window.ActualWidth - 10;
                window.Top = SystemParameters.WorkArea.Bottom - window.ActualHeight - 10;
            };
            window.Show();
            timer.Start();
        }
    }
}
