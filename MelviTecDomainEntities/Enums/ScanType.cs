namespace MelviTec.Domain.Enums
{
    public enum ScanType
    {
        /// <summary>
        /// Invalid is 0, so an unset ScanType reads as Invalid.
        /// </summary>
        Invalid,
        Document,
        IdentityCard,
        NewIdentityCard = 3,
        IdentityCardBothSides = 4,
        IdentityCardFront = 5,
        IdentityCardBack = 6,
        // The names the scanner routes use, equal to the values the scanning service handles.
        None = Invalid,
        DOCUMENT_A4_ADF = Document,
        ID_CARD = IdentityCardBothSides,
        ID_CARD_FRONT = IdentityCardFront,
        ID_CARD_BACK = IdentityCardBack
    }
}
