/*
 * Gives each tag-list value a numeric tag; each name matches a PosTagListValues property.
 */
namespace HardwareAccess.Domain
{
    public enum PosTlvTags
    {
        RRN = 40969,
        ReceiptNumber = 45070,
        AuthID = 45071, 
        TransactionDate = 45072,
        TransactionTime = 45073,
        MerchantID = 45082,
        TransactionID = 45083,
        ApplicationID = 45086,
        STAN = 45094,
        IsContactless = 45106,
        DestinationIp = 45107,
        DestinationPort = 45108,
    }
}
