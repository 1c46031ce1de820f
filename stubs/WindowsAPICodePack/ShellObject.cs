// Stands in for Microsoft.WindowsAPICodePack.Shell (not served): a shell item is a file, a folder,
// or the computer's drive list, read from the file system; only the members the callers use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public enum DisplayNameType
    {
        Default = 0,
    }

    public enum ShellThumbnailFormatOption
    {
        Default,
        ThumbnailOnly,
    }

    public class ShellException : Exception
    {
        public ShellException(string message) : base(message) { }
    }

    public abstract class ShellObject : IDisposable
    {
        /// <summary>The "My Computer" folder, whose children are the drives.</summary>
        public const string ComputerParsingName = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}";

        // SFGAO bits as the shell reports them.
        internal const uint SFGAO_LINK = 0x00010000, SFGAO_GHOSTED = 0x00008000, SFGAO_READONLY = 0x00040000,
            SFGAO_STREAM = 0x00400000, SFGAO_FILESYSANCESTOR = 0x10000000, SFGAO_FOLDER = 0x20000000,
            SFGAO_FILESYSTEM = 0x40000000, SFGAO_HASSUBFOLDER = 0x80000000;

        public string ParsingName { get; protected set; }
        public string Name { get; protected set; }
        public bool IsLink { get; protected set; }
        public ShellProperties Properties { get; protected set; }
        public ShellThumbnail Thumbnail { get; protected set; }

        public ShellObject Parent
        {
            get
            {
                if (ParsingName == ComputerParsingName)
                    return null;
                string parent = Path.GetDirectoryName(ParsingName);
                return parent == null ? new ShellComputerFolder() : FromParsingName(parent);
            }
        }

        // The shell's other virtual folders; here they hold no items.
        private static readonly Dictionary<string, string> virtualFolders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "::{F02C1A0D-BE21-4350-88B0-7367FC96EF3C}", "Network" },
            { "::{031E4825-7B94-4dc3-B131-E946B44C8DD5}", "Libraries" },
        };

        public static ShellObject FromParsingName(string parsingName)
        {
            if (string.Equals(parsingName, ComputerParsingName, StringComparison.OrdinalIgnoreCase))
                return new ShellComputerFolder();
            string virtualName;
            if (parsingName != null && virtualFolders.TryGetValue(parsingName, out virtualName))
                return new ShellVirtualFolder(parsingName, virtualName);
            if (Directory.Exists(parsingName))
                return new ShellFileSystemFolder(parsingName);
            if (System.IO.File.Exists(parsingName))
                return new ShellFile(parsingName);
            throw new ShellException("The shell item could not be found: " + parsingName);
        }

        /// <summary>
        /// This stub ignores the display name type and always returns Name, whereas the library
        /// asks the shell for the name of the requested kind.
        /// </summary>
        public virtual string GetDisplayName(DisplayNameType displayNameType)
        {
            return Name;
        }

        internal void SetFileSystemProperties(FileSystemInfo info, uint sfgao)
        {
            if ((info.Attributes & FileAttributes.ReadOnly) != 0) sfgao |= SFGAO_READONLY;
            if ((info.Attributes & FileAttributes.Hidden) != 0) sfgao |= SFGAO_GHOSTED;
            string target = IsLink ? ShellLinkFile.ReadTarget(info.FullName) : null;
            uint? targetSfgao = null;
            if (target != null)
                targetSfgao = Directory.Exists(target) ? SFGAO_FOLDER | SFGAO_FILESYSTEM : System.IO.File.Exists(target) ? SFGAO_STREAM | SFGAO_FILESYSTEM : 0u;
            Properties = new ShellProperties(sfgao, (uint)info.Attributes, info.CreationTime, info.LastWriteTime,
                info is FileInfo ? info.Extension : null, target, targetSfgao);
        }

        /// <summary>
        /// Dispose does nothing in this stub, whereas the library's ShellObject releases the native
        /// shell item it holds.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public abstract class ShellContainer : ShellObject, IEnumerable<ShellObject>
    {
        protected abstract IEnumerable<string> ChildPaths();

        public IEnumerator<ShellObject> GetEnumerator()
        {
            foreach (string path in ChildPaths())
            {
                ShellObject child;
                try { child = FromParsingName(path); }
                catch (ShellException) { continue; }
                yield return child;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public abstract class ShellFolder : ShellContainer
    {
    }

    public class ShellFileSystemFolder : ShellFolder
    {
        internal ShellFileSystemFolder(string path)
        {
            var info = new DirectoryInfo(path);
            ParsingName = info.FullName;
            Name = info.Parent == null ? info.FullName : info.Name;
            uint sfgao = SFGAO_FOLDER | SFGAO_FILESYSTEM | SFGAO_FILESYSANCESTOR;
            try
            {
                if (info.EnumerateDirectories().Any()) sfgao |= SFGAO_HASSUBFOLDER;
            }
            catch (Exception) { }
            SetFileSystemProperties(info, sfgao);
            Thumbnail = new ShellThumbnail(null);
        }

        protected override IEnumerable<string> ChildPaths()
        {
            return Directory.EnumerateFileSystemEntries(ParsingName);
        }
    }

    public class ShellComputerFolder : ShellFolder
    {
        internal ShellComputerFolder()
        {
            ParsingName = ComputerParsingName;
            Name = "This PC";
            Properties = new ShellProperties(SFGAO_FOLDER | SFGAO_FILESYSANCESTOR | SFGAO_HASSUBFOLDER, (uint)FileAttributes.Directory, null, null, null, null, null);
            Thumbnail = new ShellThumbnail(null);
        }

        protected override IEnumerable<string> ChildPaths()
        {
            return DriveInfo.GetDrives().Where(d => d.IsReady).Select(d => d.RootDirectory.FullName);
        }
    }

    public class ShellVirtualFolder : ShellFolder
    {
        internal ShellVirtualFolder(string parsingName, string name)
        {
            ParsingName = parsingName;
            Name = name;
            Properties = new ShellProperties(SFGAO_FOLDER, (uint)FileAttributes.Directory, null, null, null, null, null);
            Thumbnail = new ShellThumbnail(null);
        }

        protected override IEnumerable<string> ChildPaths()
        {
            return Enumerable.Empty<string>();
        }
    }

    public class ShellFile : ShellObject
    {
        internal ShellFile(string path)
        {
            var info = new FileInfo(path);
            ParsingName = info.FullName;
            Name = info.Name;
            IsLink = string.Equals(info.Extension, ".lnk", StringComparison.OrdinalIgnoreCase);
            SetFileSystemProperties(info, SFGAO_STREAM | SFGAO_FILESYSTEM | (IsLink ? SFGAO_LINK : 0u));
            Thumbnail = new ShellThumbnail(info.FullName);
        }

        public string Path { get { return ParsingName; } }
    }

    /// <summary>
    /// An image file's own picture, scaled down; other files have none.
    /// </summary>
    public class ShellThumbnail
    {
        private static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif", ".tiff" };
        private readonly string path;

        internal ShellThumbnail(string path) { this.path = path; }

        /// <summary>
        /// FormatOption is stored but never read, so ThumbnailOnly changes nothing here, whereas in
        /// the library it keeps the shell from handing back an icon in place of a thumbnail.
        /// </summary>
        public ShellThumbnailFormatOption FormatOption { get; set; }

        public BitmapSource LargeBitmapSource
        {
            get
            {
                // Folders, drives and non-image files get null here, whereas the library returns
                // the shell's thumbnail or icon for them.
                if (path == null || !imageExtensions.Contains(System.IO.Path.GetExtension(path).ToLowerInvariant()))
                    return null;
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.DecodePixelWidth = 256;
                image.UriSource = new Uri(path);
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }

    public class ShellProperties
    {
        public ShellProperties.PropertySystem System { get; private set; }

        internal ShellProperties(uint sfgao, uint attributes, DateTime? created, DateTime? modified, string extension, string linkTarget, uint? linkTargetSfgao)
        {
            System = new PropertySystem
            {
                SFGAOFlags = new ShellProperty<uint?>(sfgao),
                FileAttributes = new ShellProperty<uint?>(attributes),
                DateCreated = new ShellProperty<DateTime?>(created),
                DateModified = new ShellProperty<DateTime?>(modified),
                FileExtension = new ShellProperty<string>(extension),
                Link = new LinkProperties
                {
                    TargetParsingPath = new ShellProperty<string>(linkTarget),
                    TargetSFGAOFlags = new ShellProperty<uint?>(linkTargetSfgao),
                    TargetUrl = new ShellProperty<string>(null),
                },
            };
        }

        public class PropertySystem
        {
            public ShellProperty<uint?> SFGAOFlags { get; internal set; }
            public ShellProperty<uint?> FileAttributes { get; internal set; }
            public ShellProperty<DateTime?> DateCreated { get; internal set; }
            public ShellProperty<DateTime?> DateModified { get; internal set; }
            public ShellProperty<string> FileExtension { get; internal set; }
            public LinkProperties Link { get; internal set; }
        }

        public class LinkProperties
        {
            public ShellProperty<string> TargetParsingPath { get; internal set; }
            public ShellProperty<uint?> TargetSFGAOFlags { get; internal set; }
            public ShellProperty<string> TargetUrl { get; internal set; }
        }
    }
}

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    public class ShellProperty<T>
    {
        public T Value { get; private set; }

        public ShellProperty(T value) { Value = value; }
    }
}
