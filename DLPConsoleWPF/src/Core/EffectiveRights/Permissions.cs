namespace DLPConsoleWPF.Core.EffectiveRights
{
    /// <summary>
    /// File system permissions as Windows names them in a folder's security settings.
    /// </summary>
    public enum FsPermissions
    {
        FullControl,
        TraverseFolderExecuteFile,
        ListFolderReadData,
        ReadAttributes,
        ReadExtendedAttributes,
        CreateFilesWriteData,
        CreateFolderAppendData,
        WriteAttributes,
        WriteExtendedAttributes,
        DeleteSubfoldersAndFiles,
        Delete,
        ReadPermissions,
        ChangePermissions,
        TakeOwnership
    }

    /// <summary>
    /// Active Directory object permissions as Windows names them in an object's security settings.
    /// </summary>
    public enum AdPermissions
    {
        FullControl,
        WriteAllProperties,
        CreateAllChildObjects,
        ListObject,
        AllValidatedWrites,
        DeleteAllChildObjects,
        ListContents,
        AllExtendedRights,
        ReadAllProperties,
        DeleteSubtree,
        Delete,
        ReadPermissions,
        ModifyPermissions,
        ModifyOwner
    }
}
