/*
 * Carries the values read from an identity card, with flags that tell whether the name and
 * identity number passed validation.
 */
namespace HardwareAccess.Domain
{
    /**
    * Model class for Identity Card.
    */
    public class IdentityCardData
    {
        public string FamilyName { get; set; }
        public string OtherNames { get; set; }
        public bool IsNameValid { get; set; }
        public string IdentityNumber { get; set; }
        public bool IsIdentityNumberValid { get; set; }
        public string CardSeries { get; set; }
        public string CardNumber { get; set; }

        /// <summary>
        /// Builds a one-line summary ending in a newline; IsNameValid is not printed.
        /// </summary>
        public override string ToString()
        {
            return $"Nume: {FamilyName} {OtherNames}, CNP: {IdentityNumber}, Valid: {IsIdentityNumberValid}, CI: {CardSeries} {CardNumber}\n";
        }
    }
}
