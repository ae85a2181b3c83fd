using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;

namespace NetworkConnection
{
    /// <summary>
    /// Logs in to a network share with the given credentials. Nothing cancels the connection, so
    /// the login lasts through the sync that needs it.
    /// </summary>
    public class NetworkConnection
    {
        private const int RESOURCETYPE_DISK = 1;

        public NetworkConnection(string networkName, NetworkCredential credentials)
        {
            var netResource = new NetResource
            {
                Type = RESOURCETYPE_DISK,
                RemoteName = networkName
            };

            var userName = string.IsNullOrEmpty(credentials.Domain)
                ? credentials.UserName
                : credentials.Domain + @"\" + credentials.UserName;

            var result = WNetAddConnection2(netResource, credentials.Password, userName, 0);
            if (result != 0)
            {
                throw new Win32Exception(result);
            }
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string username, int flags);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NetResource
        {
            public int Scope;
            public int Type;
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }
    }
}
