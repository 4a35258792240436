namespace ReviLink2k25n
{
    /// <summary>
    /// Each member but TutteLeUdm is a distinct power of two, so values can be OR-ed into one mask;
    /// Nothing (0) means no flag is set, and a new member needs the next free bit.
    /// </summary>
    public enum ParametriMosaicoBit
    {
        Nothing = 0,
        FamilyName = 1,
        ElementName = 2,
        ElementCommento = 4,
        UniqueId = 8,
        /// <summary>
        /// From here on the trailing hex shows the single bit each flag occupies.
        /// </summary>
        Costo = 16, // 0x00000010
        FamilyEPCod = 32, // 0x00000020
        FamilyPrezzari = 64, // 0x00000040
        ElementEPCod = 128, // 0x00000080
        ElementPrezzari = 256, // 0x00000100
        FamilyCapCodDesc = 512, // 0x00000200
        FamilyCapCodStampaDesc = 1024, // 0x00000400
        ElementCapCodDesc = 2048, // 0x00000800
        ElementCapCodStampaDesc = 4096, // 0x00001000
        ElementEPCodDesc = 8192, // 0x00002000
        FamilyEPCodDesc = 16384, // 0x00004000
        ElementCapCod = 32768, // 0x00008000
        FamilyCapCod = 65536, // 0x00010000
        ElementCapCodStampa = 131072, // 0x00020000
        FamilyCapCodStampa = 262144, // 0x00040000
        FamilyPrezzariRif = 524288, // 0x00080000
        ElementPrezzariRif = 1048576, // 0x00100000
        TAG = 2097152, // 0x00200000
        TutteLeUdm = 4194303, // 0x003FFFFF: every flag above, Costo included
    }
}
