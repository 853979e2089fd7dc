/*
 * Holds five parallel 14-entry tables indexed by the same positions as the ACE and MergedACE mask
 * arrays, from 0 for full control to 13 for take ownership or modify owner. Tracing index 9 across
 * them gives "ACE_Mask_DeleteSubfoldersAndFiles", "Delete Subfolders And Files",
 * FsPermissions.DeleteSubfoldersAndFiles, AdPermissions.DeleteSubtree and "Delete Subtree". Index
 * 9 is the delete-subtree right and index 10 is plain delete, matching the mask properties.
 * Reordering an entry in one table without the others would pair a mask bit with the wrong name.
 */
namespace DLPConsoleWPF.Core.EffectiveRights
{
    public class PermissionsInfo
    {
        /// <summary>
        /// Each entry spells the name of the ACE or MergedACE mask property that reads the same
        /// index.
        /// </summary>
        public static string[] DbFields
        {
            get { return _dbFields; }
        }


        /// <summary>
        /// These file-system labels are meant for display and differ slightly in wording from
        /// MergedACE.GetName, for example "Full Control" against "FullControl" at index 0.
        /// </summary>
        public static string[] HumanReadableName
        {
            get { return _humanReadableName; }
        }

        /// <summary>
        /// Unlike the other accessors this one is an instance property, so it needs a
        /// PermissionsInfo object, yet every instance returns the same static array.
        /// </summary>
        public FsPermissions[] AllFsPermissions
        {
            get { return _fsPermissions; }
        }

        /// <summary>
        /// This is the directory-object counterpart of the file-system permission table, with
        /// entries in the same index order.
        /// </summary>
        public static AdPermissions[] AllAdPermissions
        {
            get { return _adPermissions; }
        }

        /// <summary>
        /// Index 0 reads "FullControl" without a space, as in MergedACE.GetName, while the
        /// file-system table has "Full Control".
        /// </summary>
        public static string[] HumanReadableAdName
        {
            get { return _humanReadableAdName; }
        }


        /// <summary>
        /// Index corresponds to the AceMask integer positions
        /// </summary>
        private static readonly string[] _dbFields = new string[]{
                "ACE_Mask_FullControl",
                "ACE_Mask_TraverseFolder_ExecuteFile",
                "ACE_Mask_ListFolder_ReadData",
                "ACE_Mask_ReadAttributes",
                "ACE_Mask_ReadExtendedAttributes",
                "ACE_Mask_CreateFiles_WriteData",
                "ACE_Mask_CreateFolders_AppendData",
                "ACE_Mask_WriteAttributes",
                "ACE_Mask_WriteExtendedAttributes",
                "ACE_Mask_DeleteSubfoldersAndFiles",
                "ACE_Mask_Delete",
                "ACE_Mask_ReadPermissions",
                "ACE_Mask_ChangePermissions",
                "ACE_Mask_TakeOwnership"
        };

        /// <summary>
        /// Index corresponds to the AceMask integer positions
        /// </summary>
        private static readonly string[] _humanReadableName = new string[]{
                "Full Control",
                "Traverse Folder / Execute File",
                "List Folder / Read Data",
                "Read Attributes",
                "Read Extended Attributes",
                "Create Files / Write Data",
                "Create Folders / Append Data",
                "Write Attributes",
                "Write Extended Attributes",
                "Delete Subfolders And Files",
                "Delete",
                "Read Permissions",
                "Change Permissions",
                "Take Ownership"
        };

        // ReSharper disable InconsistentNaming
        private static readonly FsPermissions[] _fsPermissions = new FsPermissions[]{
                FsPermissions.FullControl,
                FsPermissions.TraverseFolderExecuteFile,
                FsPermissions.ListFolderReadData,
                FsPermissions.ReadAttributes,
                FsPermissions.ReadExtendedAttributes,
                FsPermissions.CreateFilesWriteData,
                FsPermissions.CreateFolderAppendData,
                FsPermissions.WriteAttributes,
                FsPermissions.WriteExtendedAttributes,
                FsPermissions.DeleteSubfoldersAndFiles,
                FsPermissions.Delete,
                FsPermissions.ReadPermissions,
                FsPermissions.ChangePermissions,
                FsPermissions.TakeOwnership
            };

        /// <summary>
        /// Index 1 here is WriteAllProperties, which shares mask slot 1 with the traverse and
        /// execute right on the file-system side.
        /// </summary>
        private static readonly AdPermissions[] _adPermissions = new AdPermissions[]{
                AdPermissions.FullControl,
                AdPermissions.WriteAllProperties,
                AdPermissions.CreateAllChildObjects,
                AdPermissions.ListObject,
                AdPermissions.AllValidatedWrites,
                AdPermissions.DeleteAllChildObjects,
                AdPermissions.ListContents,
                AdPermissions.AllExtendedRights,
                AdPermissions.ReadAllProperties,
                AdPermissions.DeleteSubtree,
                AdPermissions.Delete,
                AdPermissions.ReadPermissions,
                AdPermissions.ModifyPermissions,
                AdPermissions.ModifyOwner
            };

        /// <summary>
        /// The wording matches MergedACE.GetName with ad_object set to true for every index.
        /// </summary>
        private static readonly string[] _humanReadableAdName = new string[]{
                "FullControl",
                "Write All Properties",
                "Create All Child Objects",
                "List Object",
                "All Validated Writes",
                "Delete All Child Objects",
                "List Contents",
                "All Extended Rights",
                "Read All Properties",
                "Delete Subtree",
                "Delete",
                "Read Permissions",
                "Modify Permissions",
                "Modify Owner"
        };
    }
}
