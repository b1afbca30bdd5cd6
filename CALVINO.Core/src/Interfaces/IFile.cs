using System;

namespace CALVINO.Core.Interfaces
{
    /// <summary>
    /// A file of a revision; ParentID is the revision holding it.
    /// </summary>
    public interface IFile : IEntity
    {
        DateTime DateCreated { get; }

        string Extension { get; }

        int FileType { get; }

        string FileTypeInfoDescription { get; }

        Guid ParentID { get; }

        bool PrimaryFile { get; }

        long SizeInBytes { get; }
    }
}
