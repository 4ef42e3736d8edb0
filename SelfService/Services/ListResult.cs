/*
 * Shapes that the portal service's JSON responses are parsed into; the list properties start
 * empty, so a response without a Content field still yields an empty list.
 */
namespace SelfService.Services
{
    public record NewVoucher (NewVoucherHeader Header);

    public record NewVoucherHeader (string VoucherNumber);

    public class PersonSearchResult
    {
        public List<PersonResult> Content { get; set; } = new List<PersonResult>();
    }

    public class PersonResult
    {
        public string Code { get; set; }
        public Guid Id { get; set; }
    }

    public class CompanySearchResult
    {
        public List<CompanySearchResultItem> Content { get; set; } = new List<CompanySearchResultItem>();
    }
}
