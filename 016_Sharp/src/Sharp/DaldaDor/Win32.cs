using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace Sharp.DaldaDor
{
    /// <summary>
    /// Network share sign-in (mpr.dll).
    /// </summary>
    internal static class Win32
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct NETRESOURCE
        {
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        public static extern int WNetAddConnection2(ref NETRESOURCE lpNetResource, string lpPassword, string lpUsername, int dwFlags);
    }

    /// <summary>
    /// The final path behind a symbolic link or junction (kernel32.dll).
    /// </summary>
    internal static class Kernel32
    {
        private const uint FILE_READ_EA = 0x0008, FILE_SHARE_ALL = 0x7, OPEN_EXISTING = 3, FILE_FLAG_BACKUP_SEMANTICS = 0x02000000;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle CreateFile(string fileName, uint access, uint share, IntPtr security, uint creation, uint flags, IntPtr template);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint GetFinalPathNameByHandle(SafeFileHandle handle, StringBuilder path, uint length, uint flags);

        public static string GetSymbolicLinkTarget(DirectoryInfo symlink)
        {
            using (SafeFileHandle handle = CreateFile(symlink.FullName, FILE_READ_EA, FILE_SHARE_ALL, IntPtr.Zero, OPEN_EXISTING, FILE_FLAG_BACKUP_SEMANTICS, IntPtr.Zero))
            {
                if (handle.IsInvalid)
                    throw new IOException("The link could not be opened.", Marshal.GetLastWin32Error());
                var path = new StringBuilder(1024);
                uint size = GetFinalPathNameByHandle(handle, path, (uint)path.Capacity, 0);
                if (size == 0)
                    throw new IOException("The link target could not be read.", Marshal.GetLastWin32Error());
                // The result carries the \\?\ prefix of a final path.
                string target = path.ToString();
                return target.StartsWith(@"\\?\") ? target.Substring(4) : target;
            }
        }
    }
}
