/*
 * Flattens a Graph Drive or DriveItem into one object holding the fields the listing code reads.
 * The Drive constructor keeps the drive's DriveType and sets no File. The DriveItem constructor
 * sets DriveType to an empty string and copies the File facet. Callers therefore tell libraries
 * from items by DriveType and files from folders by File. The parameterless constructor builds the
 * blank placeholder that GetfileInfo returns for an empty listing.
 */
using Microsoft.Graph;

using System;

namespace GallaVan.DaldaDor.SharePointStorage
{
    public class SharepointFolder
    {
        public string Name
        {
            get; set;
        }

        public DateTimeOffset? CreatedDateTime
        {
            get; set;
        }

        public DateTimeOffset? LastModifiedDateTime
        {
            get; set;
        }

        public string DriveType
        {
            get; set;
        }

        public Microsoft.Graph.File File
        {
            get; set;
        }

        public ItemReference ParentReference
        {
            get; set;
        }

        public string Id
        {
            get; set;
        }

        public SharepointFolder(string name, DateTimeOffset? createdDate, DateTimeOffset? modofiedDate, string driveType = null, Microsoft.Graph.File file = null, ItemReference parentReference = null,string id=null)
        {
            Name = name;
            CreatedDateTime = createdDate;
            LastModifiedDateTime = modofiedDate;
            DriveType = driveType;
            File = file;
            ParentReference = parentReference;
            Id = id;
        }

        public SharepointFolder(Drive folder) : this(folder.Name, folder.CreatedDateTime, folder.LastModifiedDateTime, folder.DriveType,null,folder.ParentReference,folder.Id)
        {

        }

        /// <summary>
        /// The empty DriveType is what RequestFileList uses to treat a DriveItem-based header as a
        /// file rather than a library.
        /// </summary>
        public SharepointFolder(DriveItem file) : this(file.Name, file.CreatedDateTime, file.LastModifiedDateTime,"", file.File,file.ParentReference,file.Id)
        {
        }

        public SharepointFolder()
        {
            Name = null;
            // A default DateTimeOffset is used rather than null, so the placeholder always carries
            // a date.
            CreatedDateTime = new DateTimeOffset();
            LastModifiedDateTime = new DateTimeOffset();
            DriveType = null;
            File = null;
            ParentReference = null;
            Id = null;
        }
    }
}
