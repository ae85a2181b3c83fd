using System.Drawing;
using Xunit;

namespace EasySync.Tests
{
    public class ResourceTests
    {
        // The main window's constructor sets the tray icon from this resource, the same way.
        [Fact]
        public void TrayIconResourceLoadsAsIcon()
        {
            Icon trayIcon = Icon.FromHandle(Properties.Resources.gears.Handle);

            Assert.False(trayIcon.Size.IsEmpty);
        }
    }
}
