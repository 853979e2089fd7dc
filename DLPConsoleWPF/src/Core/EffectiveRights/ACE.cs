using System.Security.AccessControl;

namespace DLPConsoleWPF.Core.EffectiveRights
{
    /// <summary>
    /// One access control entry for a SID: fourteen rights stored as flags by mask index, plus
    /// whether the entry denies. File system and directory object rights share the same indices, so
    /// each index has two property names.
    /// </summary>
    public class ACE
    {
        private long _id;
        private string _sid;
        private long _serverId;

        /// <summary>
        /// True means Deny and false means Allow, so code that merges entries reads a set right as
        /// granted only when this is false.
        /// </summary>
        private bool _ACE_Type; //Access Control Entry (ACE) (Allow/Deny)

        //Access Control Entry (ACE) AccessMask 
        // It is an array of 14 binary flags. Flags that are not used are just ignored with no harm.
        private bool[] _ACE_Mask = new bool[14];

        /// <summary>
        /// Maps an NTFS rule onto the index layout. Every right except full control is set when its
        /// bit is present at all, while full control needs every bit of
        /// FileSystemRights.FullControl, so a rule with only some of those bits never reports full
        /// control.
        /// </summary>
        public ACE(FileSystemAccessRule accessRule)
        {
            // Assignment order does not matter here because each property writes its own index,
            // and no two of these file system properties share one.
            ACE_Mask_ChangePermissions = (accessRule.FileSystemRights & FileSystemRights.ChangePermissions) != 0;
            ACE_Mask_CreateFiles_WriteData = (accessRule.FileSystemRights & FileSystemRights.WriteData) != 0;
            ACE_Mask_CreateFolders_AppendData = (accessRule.FileSystemRights & FileSystemRights.AppendData) != 0;
            ACE_Mask_Delete = (accessRule.FileSystemRights & FileSystemRights.Delete) != 0;
            ACE_Mask_DeleteSubfoldersAndFiles = (accessRule.FileSystemRights & FileSystemRights.DeleteSubdirectoriesAndFiles) != 0;
            // An equality test is needed because FullControl is a combination of bits; a "!= 0"
            // test would be true for any single right it includes.
            ACE_Mask_FullControl = (accessRule.FileSystemRights & FileSystemRights.FullControl) == FileSystemRights.FullControl;
            ACE_Mask_ListFolder_ReadData = (accessRule.FileSystemRights & FileSystemRights.ReadData) != 0;
            ACE_Mask_ReadAttributes = (accessRule.FileSystemRights & FileSystemRights.ReadAttributes) != 0;
            ACE_Mask_ReadExtendedAttributes = (accessRule.FileSystemRights & FileSystemRights.ReadExtendedAttributes) != 0;
            ACE_Mask_ReadPermissions = (accessRule.FileSystemRights & FileSystemRights.ReadPermissions) != 0;
            ACE_Mask_TakeOwnership = (accessRule.FileSystemRights & FileSystemRights.TakeOwnership) != 0;
            ACE_Mask_TraverseFolder_ExecuteFile = (accessRule.FileSystemRights & FileSystemRights.ExecuteFile) != 0;
            ACE_Mask_WriteAttributes = (accessRule.FileSystemRights & FileSystemRights.WriteAttributes) != 0;
            ACE_Mask_WriteExtendedAttributes = (accessRule.FileSystemRights & FileSystemRights.WriteExtendedAttributes) != 0;
            // Any control type other than Deny becomes Allow.
            ACE_Type = (accessRule.AccessControlType == AccessControlType.Deny);
        }

        #region AD

        /// <summary>
        /// Persistence key used when entries are loaded from the database through the empty
        /// constructor.
        /// </summary>
        public long Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Sid
        {
            get { return _sid; }
            set { _sid = value; }
        }

        public long SidServerId
        {
            get { return _serverId; }
            set { _serverId = value; }
        }


        /// <summary>
        /// Write specified properties of the object.
        /// </summary>
        public bool AdWriteAllProperties
        {
            // Indices 1 to 13 are shared with the file system properties below, so setting an AD
            // right also sets the file system right at the same index. Index 0 has no AD property
            // here.
            get { return _ACE_Mask[1]; }
            set { _ACE_Mask[1] = value; }
        }

        /// <summary>
        /// Create specified types of child objects in the object.
        /// </summary>
        public bool AdCreateAllChildObjects
        {
            get { return _ACE_Mask[2]; }
            set { _ACE_Mask[2] = value; }
        }

        /// <summary>
        /// List the object.
        /// </summary>
        public bool AdListObject
        {
            get { return _ACE_Mask[3]; }
            set { _ACE_Mask[3] = value; }
        }


        /// <summary>
        /// Perform an operation controlled by a validated write access right.
        /// </summary>
        public bool AdAllValidatedWrites
        {
            get { return _ACE_Mask[4]; }
            set { _ACE_Mask[4] = value; }
        }

        /// <summary>
        /// Delete specified types of child objects from the object.
        /// </summary>
        public bool AdDeleteAllChildObjects
        {
            get { return _ACE_Mask[5]; }
            set { _ACE_Mask[5] = value; }
        }

        /// <summary>
        /// Enumerate all immediate child objects of the object.
        /// </summary>
        public bool AdListContents
        {
            get { return _ACE_Mask[6]; }
            set { _ACE_Mask[6] = value; }
        }


        /// <summary>
        /// Perform an operation controlled by an extended access right.
        /// </summary>
        public bool AdAllExtendedRights
        {
            get { return _ACE_Mask[7]; }
            set { _ACE_Mask[7] = value; }
        }

        /// <summary>
        /// Read specified properties of the object.
        /// </summary>
        public bool AdReadAllProperties
        {
            get { return _ACE_Mask[8]; }
            set { _ACE_Mask[8] = value; }
        }


        /// <summary>
        /// Delete all child objects of the object, regardless of whether the child objects have their own security descriptors.
        /// </summary>
        public bool AdDeleteSubtree
        {
            get { return _ACE_Mask[9]; }
            set { _ACE_Mask[9] = value; }
        }

        /// <summary>
        /// Delete the object.
        /// </summary>
        public bool AdDelete
        {
            get { return _ACE_Mask[10]; }
            set { _ACE_Mask[10] = value; }
        }


        /// <summary>
        /// Read permissions on the object.
        /// </summary>
        public bool AdReadPermissions
        {
            get { return _ACE_Mask[11]; }
            set { _ACE_Mask[11] = value; }
        }

        /// <summary>
        /// Modify permissions on the object.
        /// </summary>
        public bool AdModifyPermissions
        {
            get { return _ACE_Mask[12]; }
            set { _ACE_Mask[12] = value; }
        }

        /// <summary>
        /// Change the owner of the object.
        /// </summary>
        public bool AdModifyOwner
        {
            get { return _ACE_Mask[13]; }
            set { _ACE_Mask[13] = value; }
        }

        /// <summary>
        /// Empty constructor used for DB Entities loading.
        /// </summary>
        public ACE()
        {
        }

        #endregion

        /// <summary>
        /// Setting this flips the meaning of every set flag in the mask between granted and denied.
        /// </summary>
        public bool ACE_Type
        {
            get { return _ACE_Type; }
            set { _ACE_Type = value; }
        }

        /// <summary>
        /// The setter replaces the array without checking its length. Named properties index up to
        /// 13, so an array shorter than 14 makes them throw IndexOutOfRangeException.
        /// </summary>
        public bool[] ACE_Mask
        {
            get { return _ACE_Mask; }
            set { _ACE_Mask = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: Mask for getting the full control (also used in NTFS)
        /// </summary>
        public bool ACE_Mask_FullControl
        {
            get { return _ACE_Mask[0]; }
            set { _ACE_Mask[0] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for getting traverse folder or execute file on a folder (also used in NTFS)
        /// </summary>
        public bool ACE_Mask_TraverseFolder_ExecuteFile
        {
            get { return _ACE_Mask[1]; }
            set { _ACE_Mask[1] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for getting list folder, or read data (also used in NTFS)
        /// </summary>
        public bool ACE_Mask_ListFolder_ReadData
        {
            get { return _ACE_Mask[2]; }
            set { _ACE_Mask[2] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for getting read attributes (also used in NTFS)
        /// </summary>
        public bool ACE_Mask_ReadAttributes
        {
            get { return _ACE_Mask[3]; }
            set { _ACE_Mask[3] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for getting read extended attributes (also used in NTFS)
        /// </summary>
        public bool ACE_Mask_ReadExtendedAttributes
        {
            get { return _ACE_Mask[4]; }
            set { _ACE_Mask[4] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for getting create file or write data (also used in NTFS)
        /// </summary>
        public bool ACE_Mask_CreateFiles_WriteData
        {
            get { return _ACE_Mask[5]; }
            set { _ACE_Mask[5] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for getting create folder or append data (also used in NTFS)
        /// </summary>
        public bool ACE_Mask_CreateFolders_AppendData
        {
            get { return _ACE_Mask[6]; }
            set { _ACE_Mask[6] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for getting write attributes (also used in NTFS)
        /// </summary>
        public bool ACE_Mask_WriteAttributes
        {
            get { return _ACE_Mask[7]; }
            set { _ACE_Mask[7] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for getting write extended attributes (also used in NTFS)
        /// </summary>
        public bool ACE_Mask_WriteExtendedAttributes
        {
            get { return _ACE_Mask[8]; }
            set { _ACE_Mask[8] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for getting delete (also used in NTFS)
        /// </summary>
        public bool ACE_Mask_Delete
        {
            // Delete is stored at index 10 and DeleteSubfoldersAndFiles at index 9, which is the
            // reverse of the order the properties are declared in. PermissionsInfo and
            // MergedACE.GetName follow the stored order.
            get { return _ACE_Mask[10]; }
            set { _ACE_Mask[10] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for getting delete subfolders and files (also used in NTFS)
        /// </summary>
        public bool ACE_Mask_DeleteSubfoldersAndFiles
        {
            get { return _ACE_Mask[9]; }
            set { _ACE_Mask[9] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for read permissions (also used in NTFS)
        /// </summary>
        public bool ACE_Mask_ReadPermissions 
        {
            get { return _ACE_Mask[11]; }
            set { _ACE_Mask[11] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for change permissions (also used in NTFS)
        /// </summary>
        public bool ACE_Mask_ChangePermissions
        {
            get { return _ACE_Mask[12]; }
            set { _ACE_Mask[12] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for take ownership (also used in NTFS)
        /// </summary>
        public bool ACE_Mask_TakeOwnership
        {
            get { return _ACE_Mask[13]; }
            set { _ACE_Mask[13] = value; }
        }

        public bool Inherited { get; set; }

        /// <summary>
        /// Determines whether this ACE has none of its rights set.
        /// </summary>
        public bool IsEmpty()
        {
            // Each term compares neighbouring rights from index 1 to 13, so the result is true as
            // soon as any two neighbours differ. Index 0 (full control) is not part of the chain
            // and does not affect the result.
            bool xor =
                ((ACE_Mask_TraverseFolder_ExecuteFile ^ ACE_Mask_ListFolder_ReadData) |
                 (ACE_Mask_ListFolder_ReadData ^ ACE_Mask_ReadAttributes) |
                 (ACE_Mask_ReadAttributes ^ ACE_Mask_ReadExtendedAttributes) |
                 (ACE_Mask_ReadExtendedAttributes ^ ACE_Mask_CreateFiles_WriteData) |
                 (ACE_Mask_CreateFiles_WriteData ^ ACE_Mask_CreateFolders_AppendData) |
                 (ACE_Mask_CreateFolders_AppendData ^ ACE_Mask_WriteAttributes) |
                 (ACE_Mask_WriteAttributes ^ ACE_Mask_WriteExtendedAttributes) |
                 (ACE_Mask_WriteExtendedAttributes ^ ACE_Mask_Delete) |
                 (ACE_Mask_Delete ^ ACE_Mask_DeleteSubfoldersAndFiles) |
                 (ACE_Mask_DeleteSubfoldersAndFiles ^ ACE_Mask_ReadPermissions) |
                 (ACE_Mask_ReadPermissions ^ ACE_Mask_ChangePermissions) |
                 (ACE_Mask_ChangePermissions ^ ACE_Mask_TakeOwnership));

            //if no two neighbouring bits differ and the first one is not set, then no bit is set
            if(xor == false && ACE_Mask_TraverseFolder_ExecuteFile == false)
                return true;

            // Example: only ReadAttributes (index 3) set. The pairs 2/3 and 3/4 differ, so xor is
            // true and the entry is not empty. If all thirteen rights are set, xor is false but
            // index 1 is true, so the result is also false.
            return false;
        }

    }
}
