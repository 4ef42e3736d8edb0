/*
 * Plain data shapes for the self-service services: JSON-backed machine responses, identity scan
 * results, person selections, scanned documents, static pages, forms, invoice details, machine
 * configuration and print results. Most types only hold values. Two classes inherit from others:
 * IdData adds email, scan content and type to IdScanData, and PrintResultItem adds an error text
 * to FormItem.
 */
using Newtonsoft.Json.Linq;

namespace SelfService.Services;
public record NoteDataView(JObject CalculationNote, string Error);
public class MachineApiResponse
{
    /// <summary>
    /// The payload parameter defaults to null, so a failure response can be built from just the
    /// flag and the message.
    /// </summary>
    public MachineApiResponse(bool isSuccess, string errorMessage, JObject data = null)
    {
        IsSuccess = isSuccess;
        ErrorMessage = errorMessage;
        this.data = data;
    }

    public bool IsSuccess { get; set; }
    public string ErrorMessage { get; set; }
    public JObject data { get; set; }
}
public class IdScanData
{
    public string FamilyName { get; set; }
    public string OtherNames { get; set; }
    public string IdentityNumber { get; set; }
    public string CardSeries { get; set; }
    public string CardNumber { get; set; }
    /// <summary>
    /// The address fields start as empty strings, while the name, number and series fields stay
    /// null until they are set.
    /// </summary>
    public string Address { get; set; } = string.Empty;
    public string AddressNo { get; set; } = string.Empty;
    public string Locality { get; set; } = string.Empty;
    public string County { get; set; } = string.Empty;
    public string Country { get; set; } = string.Empty;
    public string CompleteAddress { get; set; } = string.Empty;
}
public class IdData : IdScanData
{
    public string Email { get; set; }
    public string ScanContent { get; set; }
    public string Type { get; set; }
}
public record SelectedPersonV2(List<Person> selectedList);
public record Person(string code, int no, Guid id);
public record SelectedPerson(IEnumerable<string> Names, IEnumerable<string> BirthDates, IEnumerable<string> BirthPlaces);
public record MachineScanResponse(bool IsSuccess, string ErrorMessage, List<ScanDocumentItem> data);
public record ScanDocumentItem(string FileName, string Content, string FileExtension);
public class StaticPageItem
{
    /// <summary>
    /// Each required member must be set in the object initializer, so creating a StaticPageItem
    /// without all three values does not compile.
    /// </summary>
    required public Guid PageId { get; set; }
    required public string PageContent { get; set; }
    required public string PageTitle { get; set; }
    public DateTime? CreatedDate { get; set; }
    public DateTime? LastModifiedDate { get; set; }
}
public class FormItem
{
    public Guid FormId { get; set; }
    public string App { get; set; }
    public string FormType { get; set; }
    public string FormName { get; set; }
    public int number { get; set; }
    /// <summary>
    /// When nothing sets it, a form counts as a single page.
    /// </summary>
    public int NoOfPages { get; set; } = 1;
}
public class InvoiceDataViewModel
{
    public string Name { get; set; }
    public string OtherNames { get; set; }
    public string Email { get; set; }
    public string Type { get; set; }
    public string Identifier { get; set; }
    public string Address { get; set; }

}
public class MachineConfig
{
    public string County { get; set; }
    public string MachineSettings { get; set; } = string.Empty;

}
public class MachineSettings
{
    public List<string> DisabledFlows { get; set; } = new List<string>();
    /// <summary>
    /// A new instance has an empty, non-null list of disabled flows and a limit of ten print pages.
    /// </summary>
    public int MaxNumberOfPrintPages { get; set; } = 10;
}

public class PrintResultItem : FormItem
{
    public string Error { get; set; }
}
