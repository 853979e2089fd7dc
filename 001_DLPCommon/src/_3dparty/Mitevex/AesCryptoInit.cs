using MiteVex.Common.Util;

namespace DLPCommon._3dparty.Mitevex
{
    public class AesCryptoInit
    {
        // placeholder key material
        public static readonly byte[] kEdirectorySnmpOid = new byte[32];

        // placeholder key material
        public static readonly byte[] kEdirectoryLdapOid = new byte[32];

        // placeholder key material
        public static readonly byte[] kEdirectoryZnwkOid = new byte[16];

        // placeholder key material
        public static readonly byte[] kEDirectoryMibOid = new byte[64];

        // placeholder key material
        public static readonly byte[] kMiteVexSnmpOid = new byte[64];

        // placeholder key material
        public static readonly byte[] kEdirFilterCfgOid = new byte[48];

        // placeholder key material
        public static readonly byte[] kMiteVexMapiOid = new byte[32];

        public static void InitAc()
        {
            if (!AesCrypto.IsKeyDefined(1))
            {
                AesCrypto.AddKey(0, kEdirectorySnmpOid, kEdirectoryLdapOid);
                byte[] key = AesCrypto.Decrypt(0, kEDirectoryMibOid);
                byte[] iv = AesCrypto.Decrypt(0, kMiteVexSnmpOid);
                AesCrypto.RemoveTemporaryKey();
                AesCrypto.AddKey(1, key, iv);
            }
            if (!AesCrypto.IsKeyDefined(2))
            {
                AesCrypto.AddKey(0, kEdirectorySnmpOid, kEdirectoryZnwkOid);
                byte[] key2 = AesCrypto.Decrypt(0, kEdirFilterCfgOid);
                byte[] iv2 = AesCrypto.Decrypt(0, kMiteVexMapiOid);
                AesCrypto.RemoveTemporaryKey();
                AesCrypto.AddKey(2, key2, iv2);
            }
        }
    }
}
