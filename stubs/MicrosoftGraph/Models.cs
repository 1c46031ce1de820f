// Stands in for Microsoft.Graph's v1 model classes: only the properties the callers read or set,
// (de)serialised from the Graph REST JSON (camelCase names).
using System;
using System.Collections.Generic;

namespace Microsoft.Graph
{
    public class Entity
    {
        public string Id { get; set; }
    }

    public class BaseItem : Entity
    {
        public string Name { get; set; }
        public string WebUrl { get; set; }
        public DateTimeOffset? CreatedDateTime { get; set; }
        public DateTimeOffset? LastModifiedDateTime { get; set; }
        public ItemReference ParentReference { get; set; }
    }

    public class Site : BaseItem
    {
        public string DisplayName { get; set; }
    }

    public class Drive : BaseItem
    {
        public string DriveType { get; set; }
    }

    public class DriveItem : BaseItem
    {
        public File File { get; set; }
        public Folder Folder { get; set; }
    }

    public class ItemReference
    {
        public string Id { get; set; }
        public string DriveId { get; set; }
    }

    public class File
    {
    }

    public class Folder
    {
    }

    public class User : Entity
    {
        public string DisplayName { get; set; }
    }

    public class SharingLink
    {
        public string WebUrl { get; set; }
    }

    public class Permission : Entity
    {
        public SharingLink Link { get; set; }
    }

    public class UploadSession
    {
        public string UploadUrl { get; set; }
    }

    /// <summary>
    /// A page of a collection response ({"value": [...]}).
    /// </summary>
    public class CollectionPage<T> : List<T>
    {
        /// <summary>
        /// The request for the next page ("@odata.nextLink"); null on the last page.
        /// </summary>
        public CollectionRequest<T> NextPageRequest { get; internal set; }
    }
}
