using System;
using System.Collections.Generic;

namespace DLPConsoleWPF.Core.EffectiveRights
{
    /// <summary>
    /// Effective rights as nullable flags, using the same 14 mask indices as ACE. Null means not
    /// set, false means denied and true means granted. AceType records whether the merged entries
    /// were all Allow, all Deny, or a mix.
    /// </summary>
    public class MergedACE
    {
        /// <summary>
        /// This is how one permission affects another when merging with a share. Every cell is the result of merging permission A (this ACE, row)
        /// with permission B (the share's ACE, column).
        /// Nullable Boolean values are here because of granular permission setting. Empty (null or unset) is saying that granular permission has not been set.
        /// The underlying matrix is:
        /// 
        ///       A\B | EMPTY    | FALSE                                 | TRUE
        ///      ---------------------------------------------------------------------------------------------------------
        ///      EMPTY| EMPTY(0)  | FALSE; SEE COMMENTS(1)                |EMPTY(2)
        ///      FALSE| FALSE(3)  | FALSE(4)                              | FALSE(5)
        ///      TRUE | EMPTY(6)  | FALSE(7)                              | TRUE(8)
        ///      
        /// (1) A denied permission on either side wins, even if the other side is unset, because unset permissions are not fully supported in the platform
        /// (for example when calculating inherited permissions down the file/folder hierarchy).
        /// </summary>
        private static readonly bool?[,] _mostRestrictiveMergeTable = new bool?[3, 3] {
                                             /*B*/ /* UNSET,*/ /* FALSE,*/ /* TRUE   */
                /*A=UNSET(0)*/ /*  UNSET */ {   null,        false,         null   }, 
                /*A=FALSE(1)*/ /*   FALSE */ {  false,        false,        false   }, 
                 /*A=TRUE(2)*/ /*    TRUE */ {   null,        false,         true   }
        };

        AceTypeEnum _aceType = AceTypeEnum.Unset;

        //Access Control Entry (ACE) Flag
        //     Each element in the array is Including all parent elements. If an element has false it is NOT combined with those nested inside the element.
        //eg: NoPropagateInherit = false, so combine ContainerInherit and ObjectInherit.
        bool? _ACE_Flag_None;
        bool? _ACE_Flag_ObjectInherit;
        bool? _ACE_Flag_ContainerInherit;
        bool? _ACE_Flag_NoPropagateInherit;
        bool? _ACE_Flag_InheritOnly;
        bool? _ACE_Flag_InheritanceFlags;
        bool? _ACE_Flag_Inherited;

        bool? _ACE_Flag_SuccessfulAccess;
        bool? _ACE_Flag_FailedAccess;
        bool? _ACE_Flag_AuditFlags;

        //Access Control Entry (ACE) AccessMask
        // It is an array of 14 binary flags. Flags that are not used are just ignored with no harm.
        private bool?[] _aceMask = new bool?[14];

        public MergedACE()
        {
            for (int i = 0; i < _aceMask.Length; i++)
            {
                _aceMask[i] = null;
            }
        }

        public MergedACE(bool?[] permissionsSet)
                : this()
        {
            ACE_Mask = permissionsSet;
        }

        /// <summary>
        /// The first entry to set a right decides it, so entries must be applied in priority order;
        /// later entries never override that right. An entry's unset flags leave the merged value
        /// unchanged. Example: a Deny entry with index 2 set, applied before an Allow entry with
        /// index 2 set, leaves index 2 as false.
        /// </summary>
        public void Apply(ACE ace)
        {
            if (_aceType == AceTypeEnum.Unset)
                _aceType = ace.ACE_Type ? AceTypeEnum.Deny : AceTypeEnum.Allow;
            else
            {
                if (_aceType != AceTypeEnum.Merged)
                {
                    // True when the merged type so far is Deny, so it can be compared directly
                    // with ACE.ACE_Type, where true means Deny.
                    bool aceTypeMatterns = (_aceType == AceTypeEnum.Allow) ? false : true;
                    if (aceTypeMatterns != ace.ACE_Type)
                    {
                        _aceType = AceTypeEnum.Merged;
                    }
                }

            }

            for (int i = 0; i < _aceMask.Length; i++)
            {
                if (_aceMask[i] == null && ace.ACE_Mask[i] == true)
                {
                    _aceMask[i] = !ace.ACE_Type;
                }
            }

            // Index 0 from the entry is overwritten by this recalculation, so full control always
            // reflects indices 1 to 13.
            UpdateFullControlFlag();
        }

        /// <summary>
        /// Entries are applied in ascending key order, so the key sets precedence. An empty list
        /// gives an entry with every right unset and type Unset.
        /// </summary>
        public static MergedACE CalculateEffectiveRights(SortedList<long, ACE> totalAces)
        {
            var mergedAce = new MergedACE();

            foreach (var ace in totalAces.Values)
            {
                mergedAce.Apply(ace);
            }

            return mergedAce;
        }

        public static MergedACE CalculateEffectiveRights(List<ACE> totalAces)
        {
            var mergedAce = new MergedACE();

            foreach (var ace in totalAces)
            {
                mergedAce.Apply(ace);
            }

            return mergedAce;
        }

        /// <summary>
        /// Only read and change permissions are granted. Every other right stays unset and the type
        /// stays Unset.
        /// </summary>
        public static MergedACE CreateOwnerAce()
        {
            var ret = new MergedACE
            {
                ACE_Mask_ReadPermissions = true,
                ACE_Mask_ChangePermissions = true
            };

            return ret;
        }

        /// <summary>
        /// Deny on this side always wins. A value set here also stays when the other side is null.
        /// In every other case the other side's value is taken, so true and false gives false, and
        /// null and true gives true.
        /// </summary>
        private bool? MergePermission(bool? selfPermission, bool? mergedPermission)
        {
            if ((selfPermission == false) || (selfPermission != null && mergedPermission == null)) //if this is set to Deny or is set (to allowed?) and the other one is null
                return selfPermission;

            return mergedPermission;
        }

        /// <summary>
        /// merges permission bit <paramref name="selfPermission"/> with given permission bit <paramref name="mergedPermission"/> being <paramref name="aceType"/>
        /// </summary>
        /// <param name="selfPermission">this permission bit (of this ACE)</param>
        /// <param name="mergedPermission">the permission bit to be merged with this ACE (the value of either containing child ACE, or other ACE, if expecting the shares merge)</param>
        /// <returns></returns>
        private bool? MergePermission(bool? selfPermission, bool mergedPermission, bool aceType)
        {
            if (selfPermission == false || !mergedPermission) //if this is set to Deny or requirement is not required to fulfill
                return selfPermission;

            return !aceType;
        }

        /// <summary>
        /// Row and column index into MostRestrictiveMergeTable: null gives 0, false gives 1, true
        /// gives 2. The order must match the table layout.
        /// </summary>
        public static int BoolToIndex(bool? b)
        {
            return
                b.HasValue
                    ? ((b.Value == false)
                           ? 1
                           : 2)
                    : 0;
        }

        /// <summary>
        /// The table is shared and static, and the getter exposes the array itself, so writing to a
        /// cell through it changes the merge rule for every caller.
        /// </summary>
        public static bool?[,] MostRestrictiveMergeTable
        {
            get { return _mostRestrictiveMergeTable; }
        }

        /// <summary>
        /// Merges this ACE, which is expected to be a container's. Do not use this on the object itself.
        /// </summary>
        /// <param name="ace"></param>
        public void MergeWithShare(MergedACE ace)
        {

            for (int i = 0; i < _aceMask.Length; i++)
            {
                // Example: this side true and the share null gives null. A grant therefore
                // survives only when both sides grant it.
                _aceMask[i] = _mostRestrictiveMergeTable[BoolToIndex(_aceMask[i]), BoolToIndex(ace.ACE_Mask[i])];
            }

            UpdateFullControlFlag();
        }

        public void MergeWith(MergedACE ace, bool updateFullControlFlag)
        {
            for (var i = 0; i < _aceMask.Length; i++)
            {
                _aceMask[i] = MergePermission(_aceMask[i], ace.ACE_Mask[i]);
            }

            if (updateFullControlFlag)
                UpdateFullControlFlag();
        }

        /// <summary>
        /// Merges this ACE, which is expected to be a container's OR share's. Do not use this on the object itself.
        /// </summary>
        /// <param name="ace">The ACE which has to be merged with this one</param>
        public void MergeWith(ACE ace)
        {
            if (_aceType == AceTypeEnum.Unset)
                _aceType = ace.ACE_Type ? AceTypeEnum.Deny : AceTypeEnum.Allow;
            else
            {
                if (_aceType != AceTypeEnum.Merged)
                {
                    bool aceTypeMatterns = (_aceType == AceTypeEnum.Allow) ? false : true;
                    if (aceTypeMatterns != ace.ACE_Type)
                    {
                        _aceType = AceTypeEnum.Merged;
                    }
                }
            }

            for (var i = 0; i < _aceMask.Length; i++)
            {
                _aceMask[i] = MergePermission(_aceMask[i], ace.ACE_Mask[i], ace.ACE_Type);
            }

            UpdateFullControlFlag();
        }

        public AceTypeEnum AceType
        {
            get { return _aceType; }
            set { _aceType = value; }
        }


        public enum AceTypeEnum
        {
            Unset = 0, Allow = 1, Deny = 2, Merged = 3
        }
        /// <summary>
        /// Sets the flag FullControl to the common value of the other flags if they are all set and equal; otherwise unsets it.
        /// </summary>
        public void UpdateFullControlFlag()
        {
            // The chain runs over indices 1 to 13 only. Full control is granted or denied only
            // when all of them are set and equal; otherwise it becomes null. Once a null or a
            // differing pair is seen, it stays that way for the rest of the loop.
            bool? fullControl = false;

            //If neither permission is unset, then xor its bits. A differing pair (true) or an unset pair (null) makes the full control unset.
            for (int shift = 2; shift < _aceMask.Length; shift++)
            {
                bool? xor;
                bool? permission1 = _aceMask[shift - 1];
                bool? permission2 = _aceMask[shift];
                
                if(permission1 != null && permission2 != null)
                    xor = permission1 ^ permission2;
                else xor = null;

                fullControl = fullControl == true || (xor != true && fullControl == null) ? fullControl : xor;
            }

            if (fullControl == true || fullControl == null)
            {
                ACE_Mask_FullControl = null;
            }
            else
                ACE_Mask_FullControl = ACE_Mask_TraverseFolder_ExecuteFile;
        }

        /// <summary>
        /// Files have no "delete subfolders and files" right. Index 9 is filled in temporarily from
        /// index 1 so it does not break the equality chain, and is then cleared. The clear has to
        /// happen after the update.
        /// </summary>
        public void UpdateFlagsForFile()
        {
            ACE_Mask_DeleteSubfoldersAndFiles = ACE_Mask_TraverseFolder_ExecuteFile;
            UpdateFullControlFlag();
            ACE_Mask_DeleteSubfoldersAndFiles = null;
        }

        #region Properties
        #region Flags
        public bool? ACE_Flag_None
        {
            get { return _ACE_Flag_None; }
            set { _ACE_Flag_None = value; }
        }

        public bool? ACE_Flag_ObjectInherit
        {
            get { return _ACE_Flag_ObjectInherit; }
            set { _ACE_Flag_ObjectInherit = value; }
        }

        public bool? ACE_Flag_ContainerInherit
        {
            get { return _ACE_Flag_ContainerInherit; }
            set { _ACE_Flag_ContainerInherit = value; }
        }

        public bool? ACE_Flag_NoPropagateInherit
        {
            get { return _ACE_Flag_NoPropagateInherit; }
            set { _ACE_Flag_NoPropagateInherit = value; }
        }

        public bool? ACE_Flag_InheritOnly
        {
            get { return _ACE_Flag_InheritOnly; }
            set { _ACE_Flag_InheritOnly = value; }
        }

        public bool? ACE_Flag_InheritanceFlags
        {
            get { return _ACE_Flag_InheritanceFlags; }
            set { _ACE_Flag_InheritanceFlags = value; }
        }

        public bool? ACE_Flag_Inherited
        {
            get { return _ACE_Flag_Inherited; }
            set { _ACE_Flag_Inherited = value; }
        }

        public bool? ACE_Flag_SuccessfulAccess
        {
            get { return _ACE_Flag_SuccessfulAccess; }
            set { _ACE_Flag_SuccessfulAccess = value; }
        }

        public bool? ACE_Flag_FailedAccess
        {
            get { return _ACE_Flag_FailedAccess; }
            set { _ACE_Flag_FailedAccess = value; }
        }

        public bool? ACE_Flag_AuditFlags
        {
            get { return _ACE_Flag_AuditFlags; }
            set { _ACE_Flag_AuditFlags = value; }
        }
        #endregion



        public bool?[] ACE_Mask
        {
            get { return _aceMask; }
            set { _aceMask = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: Mask for getting the full control (also used in NTFS)
        /// </summary>
        public bool? ACE_Mask_FullControl
        {
            get { return _aceMask[0]; }
            set { _aceMask[0] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for getting traverse folder or execute file on a folder (also used in NTFS)
        /// </summary>
        public bool? ACE_Mask_TraverseFolder_ExecuteFile
        {
            get { return _aceMask[1]; }
            set { _aceMask[1] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for getting list folder, or read data (also used in NTFS)
        /// </summary>
        public bool? ACE_Mask_ListFolder_ReadData
        {
            get { return _aceMask[2]; }
            set { _aceMask[2] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for getting read attributes (also used in NTFS)
        /// </summary>
        public bool? ACE_Mask_ReadAttributes
        {
            get { return _aceMask[3]; }
            set { _aceMask[3] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for getting read extended attributes (also used in NTFS)
        /// </summary>
        public bool? ACE_Mask_ReadExtendedAttributes
        {
            get { return _aceMask[4]; }
            set { _aceMask[4] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for getting create file or write data (also used in NTFS)
        /// </summary>
        public bool? ACE_Mask_CreateFiles_WriteData
        {
            get { return _aceMask[5]; }
            set { _aceMask[5] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for getting create folder or append data (also used in NTFS)
        /// </summary>
        public bool? ACE_Mask_CreateFolders_AppendData
        {
            get { return _aceMask[6]; }
            set { _aceMask[6] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for getting write attributes (also used in NTFS)
        /// </summary>
        public bool? ACE_Mask_WriteAttributes
        {
            get { return _aceMask[7]; }
            set { _aceMask[7] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for getting write extended attributes (also used in NTFS)
        /// </summary>
        public bool? ACE_Mask_WriteExtendedAttributes
        {
            get { return _aceMask[8]; }
            set { _aceMask[8] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for getting delete (also used in NTFS)
        /// </summary>
        public bool? ACE_Mask_Delete
        {
            get { return _aceMask[10]; }
            set { _aceMask[10] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for getting delete subfolders and files (also used in NTFS)
        /// </summary>
        public bool? ACE_Mask_DeleteSubfoldersAndFiles
        {
            get { return _aceMask[9]; }
            set { _aceMask[9] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for read permissions (also used in NTFS)
        /// </summary>
        public bool? ACE_Mask_ReadPermissions
        {
            get { return _aceMask[11]; }
            set { _aceMask[11] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for change permissions (also used in NTFS)
        /// </summary>
        public bool? ACE_Mask_ChangePermissions
        {
            get { return _aceMask[12]; }
            set { _aceMask[12] = value; }
        }

        /// <summary>
        /// Access Control Entry (ACE) Mask: mask for take ownership (also used in NTFS)
        /// </summary>
        public bool? ACE_Mask_TakeOwnership
        {
            get { return _aceMask[13]; }
            set { _aceMask[13] = value; }
        }

        #region AD Fields
        public bool? AdWriteAllProperties
        {
            get { return _aceMask[1]; }
            set { _aceMask[1] = value; }
        }

        public bool? AdCreateAllChildObjects
        {
            get { return _aceMask[2]; }
            set { _aceMask[2] = value; }
        }

        public bool? AdListObject
        {
            get { return _aceMask[3]; }
            set { _aceMask[3] = value; }
        }

        public bool? AdAllValidatedWrites
        {
            get { return _aceMask[4]; }
            set { _aceMask[4] = value; }
        }

        public bool? AdDeleteAllChildObjects
        {
            get { return _aceMask[5]; }
            set { _aceMask[5] = value; }
        }

        public bool? AdListContents
        {
            get { return _aceMask[6]; }
            set { _aceMask[6] = value; }
        }

        public bool? AdAllExtendedRights
        {
            get { return _aceMask[7]; }
            set { _aceMask[7] = value; }
        }

        public bool? AdReadAllProperties
        {
            get { return _aceMask[8]; }
            set { _aceMask[8] = value; }
        }

        public bool? AdDelete
        {
            get { return _aceMask[10]; }
            set { _aceMask[10] = value; }
        }

        public bool? AdDeleteSubtree
        {
            get { return _aceMask[9]; }
            set { _aceMask[9] = value; }
        }

        public bool? AdReadPermissions
        {
            get { return _aceMask[11]; }
            set { _aceMask[11] = value; }
        }

        public bool? AdModifyPermissions
        {
            get { return _aceMask[12]; }
            set { _aceMask[12] = value; }
        }

        public bool? AdModifyOwner
        {
            get { return _aceMask[13]; }
            set { _aceMask[13] = value; }
        }
        #endregion

        /// <summary>
        /// Returns null for an index outside 0 to 13. Index 0 has the same label for both kinds of
        /// object.
        /// </summary>
        public static string GetName(int index, bool ad_object)
        {
            switch (index)
            {
                case 0: return "FullControl";
                case 1: return ad_object ? "Write All Properties" : "Traverse Folder / Execute File";
                case 2: return ad_object ? "Create All Child Objects" : "List Folder / Read Data";
                case 3: return ad_object ? "List Object" : "Read Attributes";
                case 4: return ad_object ? "All Validated Writes" : "Read Extended Attributes";
                case 5: return ad_object ? "Delete All Child Objects" : "Create Files / Write Data";
                case 6: return ad_object ? "List Contents" : "Create Folder / Append Data";
                case 7: return ad_object ? "All Extended Rights" : "Write Attributes";
                case 8: return ad_object ? "Read All Properties" : "Write Extended Attributes";
                case 9: return ad_object ? "Delete Subtree" : "Delete Subfolders And Files";
                case 10: return ad_object ? "Delete" : "Delete";
                case 11: return ad_object ? "Read Permissions" : "Read Permissions";
                case 12: return ad_object ? "Modify Permissions" : "Change Permissions";
                case 13: return ad_object ? "Modify Owner" : "Take Ownership";
            }

            return null;
        }

        #endregion
    }
}
