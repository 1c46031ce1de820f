// Stands in for the Windows Script Host shortcut object (IWshRuntimeLibrary, a COM library that is
// not served): a .lnk file's target is read from its LinkInfo block (MS-SHLLINK).
using System;
using System.IO;
using System.Text;

namespace Microsoft.WindowsAPICodePack.Shell
{
    internal static class ShellLinkFile
    {
        private const uint HasLinkTargetIDList = 0x1, HasLinkInfo = 0x2;

        /// <summary>
        /// The local base path of a shell link, or null when the file has none.
        /// </summary>
        internal static string ReadTarget(string path)
        {
            try
            {
                byte[] data = System.IO.File.ReadAllBytes(path);
                if (data.Length < 0x4C || BitConverter.ToUInt32(data, 0) != 0x4C)
                    return null;
                uint flags = BitConverter.ToUInt32(data, 0x14);
                int offset = 0x4C;
                if ((flags & HasLinkTargetIDList) != 0)
                    offset += 2 + BitConverter.ToUInt16(data, offset);
                if ((flags & HasLinkInfo) == 0)
                    return null;
                int localBasePathOffset = BitConverter.ToInt32(data, offset + 16);
                if (localBasePathOffset == 0)
                    return null;
                int start = offset + localBasePathOffset;
                int end = Array.IndexOf(data, (byte)0, start);
                return Encoding.Default.GetString(data, start, end - start);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

namespace IWshRuntimeLibrary
{
    public class IWshShortcut_Class
    {
        public string FullName { get; private set; }
        public string TargetPath { get; set; }

        internal IWshShortcut_Class(string fullName)
        {
            FullName = fullName;
            TargetPath = Microsoft.WindowsAPICodePack.Shell.ShellLinkFile.ReadTarget(fullName) ?? string.Empty;
        }
    }

    public class IWshShell_Class
    {
        public object CreateShortcut(string pathLink)
        {
            return new IWshShortcut_Class(pathLink);
        }
    }
}
