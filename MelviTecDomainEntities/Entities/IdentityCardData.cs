/*
 * Holds an identity card's name parts, identity number, and card series and number, plus flags for
 * name and number validity; every string starts empty rather than null.
 */
namespace MelviTec.Domain.Entities
{
	public class IdentityCardData
	{
		public string FamilyName { get; set; } = string.Empty;

		public string OtherNames { get; set; } = string.Empty;

		public bool IsNameValid { get; set; }

		public string IdentityNumber { get; set; } = string.Empty;

		public bool IsIdentityNumberValid { get; set; }

		public string CardSeries { get; set; } = string.Empty;

		public string CardNumber { get; set; } = string.Empty;

		/// <summary>
		/// Ends with a newline so several records can be appended one per line.
		/// </summary>
		public override string ToString() => $"Nume: {FamilyName} {OtherNames}, CNP: {IdentityNumber}, Valid: {IsIdentityNumberValid}, CI: {CardSeries} {CardNumber}\n";
	}
}
