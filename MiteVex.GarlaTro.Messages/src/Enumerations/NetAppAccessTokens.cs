/*
 * Declares uint mask combinations as constants and a lookup table from NetAppAccessMasks values to
 * token strings. The table is filled once by the static constructor with thirteen entries.
 */
using System.Collections.Generic;

namespace MiteVex.GarlaTro.Messages.Enumerations
{
    public class NetAppMaskCombo
    {
        public const uint kAllPropertyOperations = 0x00000780u;
        public const uint kCreateWriteFileOperation = 0x00000116u;
        public const uint kDeleteOperation = 0x00010040u;
        
        /// <summary>
        /// This is identical to the public const uint kReadOpenOperation = 0x00020089
        /// </summary>
        public const uint kReadOpenOperation = 0x00020089u;
        /// <summary>
        /// This is NOT identical to the public const uint kCopyFileOperation = 0x00030016
        /// </summary>
        public const uint kCopyFileOperation = 0x00030196u;

        /// <summary>
        /// These three values are numerically equal to kReadOpenOperation,
        /// kCreateWriteFileOperation and kDeleteOperation respectively, so either name of each pair
        /// can be used interchangeably.
        /// </summary>
        public const uint kAllReadAccesses = 0x00020089u;
        public const uint kAllWriteAccesses = 0x00000116u;
        public const uint kAllDeleteAccesses = 0x00010040u;

        public const uint kAllDacAccesses = 0x000C0000u;
        public const uint kAllAccesses = 0x000F01FFu;
    }

    public static class NetAppAccessTokens
    {
        /// <summary>
        /// The capacity of 13 matches the thirteen entries added below. Reading a mask that was not
        /// added through the indexer throws KeyNotFoundException, so callers with an arbitrary mask
        /// should use TryGetValue.
        /// </summary>
        public static readonly Dictionary<NetAppAccessMasks, string> MaskTokens = new Dictionary<NetAppAccessMasks,string>(13);
        /// <summary>
        /// The runtime runs this static constructor before the first access to MaskTokens, so
        /// readers always see the table filled.
        /// </summary>
        static NetAppAccessTokens()
        {
            MaskTokens[NetAppAccessMasks.kReadData] = "%%4416";
            MaskTokens[NetAppAccessMasks.kWriteData] = "%%4417";
            MaskTokens[NetAppAccessMasks.kAppendData] = "%%4418";
            MaskTokens[NetAppAccessMasks.kReadEA] = "%%4419";
            MaskTokens[NetAppAccessMasks.kWriteEA] = "%%4420";
            MaskTokens[NetAppAccessMasks.kExecuteTraverse] = "%%4421";
            MaskTokens[NetAppAccessMasks.kDeleteChild] = "%%4422";
            MaskTokens[NetAppAccessMasks.kReadAttributes] = "%%4423";
            MaskTokens[NetAppAccessMasks.kWriteAttributes] = "%%4424";
            MaskTokens[NetAppAccessMasks.kDELETE] = "%%1537";
            MaskTokens[NetAppAccessMasks.kREAD_CONTROL] = "%%1538";
            MaskTokens[NetAppAccessMasks.kWRITE_DAC] = "%%1539";
            MaskTokens[NetAppAccessMasks.kWRITE_OWNER] = "%%1540";
        }
    }
}
