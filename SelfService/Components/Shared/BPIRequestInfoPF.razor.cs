/*
 * Code-behind for a Blazor form that files a BPI request for an individual ("PF") found by the
 * identity number in IdData. OnInitializedAsync looks up the person, their first email and
 * address, and a series of lookup lists, and stores the ids it picks by mnemonic in
 * RequestDetails, RoleId, OrganizationId, CountyName and ApplicationTypeName. OnValueChanged
 * records the transmission channel the user picks. SaveBPIRequestDetails reads that shared state
 * to build and save the request, composes a receipt message from the saved request's details, and
 * raises OnRequestSent. Saving only has complete data after initialization has run through its
 * successful branch.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

using SelfService.Components.Layout;
using SelfService.Models;
using SelfService.Models.BPI;
using SelfService.Services;
using SelfService.Services.Abstraction;

namespace SelfService.Components.Shared;

public partial class BPIRequestInfoPF
{
    private string Error { get; set; } = string.Empty;
    private string PersonNotFoundError { get; set; } = string.Empty;
    /// <summary>
    /// Starts true and is set to false on every path out of OnInitializedAsync.
    /// </summary>
    private bool IsLoading { get; set; } = true;
    private BPIRqDetails RequestDetails { get; set; } = new();
    private VirtualAddressTypes VirtualAddressTypes { get; set; } = new();
    private Languages Languages { get; set; } = new();
    private ResponseMethods ResponseMethods { get; set; } = new();
    private DocumentTypes DocumentTypes { get; set; } = new();
    private RegimeSupplies RegimeSupplies { get; set; } = new();
    private ApplicationApplicantTypeData ApplicationApplicantType { get; set; } = new();
    private UploadDocumentTypes UploadDocumentTypes { get; set; } = new();
    private List<SelectOption> CommunicationChannelsOptions { get; set; } = new();

    /// <summary>
    /// Stays empty when Machine.County is empty, and becomes null when no county id matches it.
    /// </summary>
    private string CountyName { get; set; } = "";

    /// <summary>
    /// Null until initialization reaches the CFIPF document type; it later fills the "[reqType]"
    /// placeholder of the receipt.
    /// </summary>
    private string ApplicationTypeName { get; set; }

    /// <summary>
    /// Set to true only when the email channel is chosen for a person without an email; any other
    /// choice sets it back to false.
    /// </summary>
    public bool SubmitButtonStatus { get; set; }


    [Parameter]
    public EventCallback<EventCallbackArgs> OnRequestSent { get; set; }

    [CascadingParameter]
    public MainLayout? Layout { get; set; }

    [Parameter]
    public IdData IdData { get; set; }

    [Parameter]
    public MachineScanResponse ScanData { get; set; }

    [Inject]
    private IStringLocalizer<BPIRequestInfoPF>? Localizer { get; set; }

    [Inject]
    private IMachineService? machineService { get; set; }

    [Inject]
    private BPIService bpiService { get; set; }

    [Inject]
    private ResponseMessageService responseMessageService { get; set; }

    [Inject]
    private IJSRuntime JS { get; set; }

    private string RoleId { get; set; }
    private string OrganizationId { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // Both objects are created first so the property writes below never meet a null IdPerson
        // or Person.
        RequestDetails.IdPerson = new IdData();
        RequestDetails.Person = new BPIPerson();

        if (!string.IsNullOrWhiteSpace(IdData?.Email))
        {
            RequestDetails.IdPerson.Email = IdData.Email ?? string.Empty;
        }

        if (!string.IsNullOrWhiteSpace(IdData?.IdentityNumber))
        {
            RequestDetails.IdPerson.IdentityNumber = IdData.IdentityNumber ?? string.Empty;
        }

        // Names are copied only as a pair, so a single blank name leaves both empty.
        if (!string.IsNullOrWhiteSpace(IdData?.FamilyName) && !string.IsNullOrWhiteSpace(IdData?.OtherNames))
        {
            RequestDetails.IdPerson.FamilyName = IdData?.FamilyName ?? string.Empty;
            RequestDetails.IdPerson.OtherNames = IdData?.OtherNames ?? string.Empty;
        }

        // The identity number is still null here when IdData had none.
        var person = await bpiService.GetPerson(RequestDetails.IdPerson.IdentityNumber);

        // Only the first returned person record is used, here and in every lookup below.
        if (person != null && (person.data?.Any() ?? false))
        {
            var personEmail = await bpiService.GetPersonEmail(person.data.Select(x => x.id).FirstOrDefault());

            var personAddress = await bpiService.GetPersonAddress(person.data.Select(x => x.id).FirstOrDefault());

            // Email falls back to the scanned IdData email when the first record has no address;
            // EmailId stays null when no email records exist.
            if (personEmail != null && personEmail.Data.Any())
            {
                RequestDetails.Person.Email = personEmail.Data.Select(x => x.address).FirstOrDefault() ?? RequestDetails.IdPerson.Email;
                RequestDetails.Person.EmailId = personEmail.Data.Select(x => x.id).FirstOrDefault();
            }

            if (personAddress != null && personAddress.Data.Any())
            {
                RequestDetails.Person.AddressId = personAddress.Data.Select(x => x.partAddressId).FirstOrDefault();
            }
            else
            {
                // Without a physical address the method stops here, so none of the lookup ids, the
                // role or the channel options are loaded.
                PersonNotFoundError = "Nu am identificat o adresa fizica";
                IsLoading = false;
                
                return;
            }

            RequestDetails.Person.FirstName = person.data.Select(x => x.firstName).FirstOrDefault();
            RequestDetails.Person.LastName = person.data.Select(x => x.lastName).FirstOrDefault();
            RequestDetails.Person.CNP = person.data.Select(x => x.identificationCode).FirstOrDefault();

            var headquarterAddress = person.data.Select(x => x.headquarterAddress).FirstOrDefault();

            // Each lookup below keeps only the id of the first entry with a fixed mnemonic; a
            // missing entry leaves the field null or default.
            VirtualAddressTypes = await bpiService.GetVirtualAddressTypes();
            RequestDetails.VirtualAddressType = VirtualAddressTypes.Data.Where(x => x.Mnemonic == "RCFPF").Select(x => x.Id).FirstOrDefault();

            Languages = await bpiService.GetLanguages();
            RequestDetails.Language = Languages.data.Where(x => x.country.code == "642").Select(x => x.id).FirstOrDefault();

            DocumentTypes = await bpiService.GetDocumentTypes();
            // This application type id scopes the upload document types, applicant types and
            // response methods loaded next.
            var applicationId = DocumentTypes.Data.Where(x => x.mnemonic == "CFIPF").Select(x => x.id).FirstOrDefault();
            ApplicationTypeName = DocumentTypes.Data.Where(x => x.mnemonic == "CFIPF").Select(x => x.name).FirstOrDefault();

            UploadDocumentTypes = await bpiService.GetDocumentTypesForUploadDocument(applicationId);

            ApplicationApplicantType = await bpiService.GetApplicationApplicantTypes(applicationId);
            RequestDetails.ApplicantType = ApplicationApplicantType.data.Where(x => x.applicantType.mnemonic == "PI").Select(x => x.applicantType.id).FirstOrDefault();

            RequestDetails.DocumentType = UploadDocumentTypes.Data.Where(x => x.documentType.mnemonic == "CFIPF").Select(x => x.documentType.id).FirstOrDefault();

            ResponseMethods = await bpiService.GetResponseMethods(applicationId);
            // ResponseMethod holds the method's own id, while ReceiveFormId holds the id of its
            // receiving mode; both come from the "SS" entry.
            RequestDetails.ResponseMethod = ResponseMethods.Data.Where(x => x.receivingMode.mnemonic == "SS").Select(x => x.id).FirstOrDefault();
            RequestDetails.ReceiveFormId = ResponseMethods.Data.Where(x => x.receivingMode.mnemonic == "SS").Select(x => x.receivingMode.id).FirstOrDefault();

            RegimeSupplies = await bpiService.GetRegimeSupplies();
            RequestDetails.SupplyRegime = RegimeSupplies.Data.Where(x => x.mnemonic == "T").Select(x => x.id).FirstOrDefault();

            // Each option's Id is a receiving-mode id, which is the same value OnValueChanged
            // compares against and the save sends as the transmission type.
            CommunicationChannelsOptions = new List<SelectOption>
                        {
                            new SelectOption
                            {
                                Id = ResponseMethods.Data.Where(x => x.receivingMode.mnemonic == "E").Select(x => x.receivingMode.id).FirstOrDefault(),
                                Name = ResponseMethods.Data.Where(x => x.receivingMode.mnemonic == "E").Select(x => x.receivingMode.name).FirstOrDefault()!
                            },
                            new SelectOption
                            {
                                Id = ResponseMethods.Data.Where(x => x.receivingMode.mnemonic == "G").Select(x => x.receivingMode.id).FirstOrDefault(),
                                Name = ResponseMethods.Data.Where(x => x.receivingMode.mnemonic == "G").Select(x => x.receivingMode.name).FirstOrDefault()!
                            }
                        };

            var countries = await bpiService.GetCountries();

            var countryId = countries.data.Where(x => x.mnemonic == "RO").Select(x => x.id).FirstOrDefault();

            // The reference part id is taken only from an eligible entry whose identification code
            // equals the identity number.
            var eligibleApplicant = await bpiService.GetEligibleApplicant(RequestDetails.IdPerson.IdentityNumber, RequestDetails.ApplicantType, countryId);

            RequestDetails.Person.ReferencePartId = eligibleApplicant.data.Where(x => x.identificationCode == RequestDetails.IdPerson.IdentityNumber).Select(x => x.referencePartId).FirstOrDefault();

            var userRole = await bpiService.GetUserRole();

            // Both the role id and the organization id come from the first role with this exact
            // name. Without such a role both stay null and BPI refuses the saved request.
            var role = userRole.roles.Where(x => x.roleName == "Prelucrare CFPJ IXRIDEX").FirstOrDefault();

            RoleId = role?.idRole;
            OrganizationId = role?.idOrganization;

            var counties = await bpiService.GetCounties();

            // The county name is resolved only when Machine.County holds an id.
            if (!string.IsNullOrEmpty(Machine.County))
            {
                CountyName = counties.Where(x => x.id == Machine.County).Select(x => x.name).FirstOrDefault();
            }
        }
        else
        {
            // Reached when the lookup returned nothing or an empty list; RequestDetails then keeps
            // only the data copied from IdData.
            PersonNotFoundError = "Nu am identificat in baza de date o persoana cu datele dvs de identificare.";
        }

        IsLoading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Builds the request from the state gathered in OnInitializedAsync and OnValueChanged, and
    /// signals the parent only when the save returns an id.
    /// </summary>
    public async Task SaveBPIRequestDetails()
    {
        // The check runs before the progress indicator is shown, so a missing channel needs no
        // hideProgress call.
        if (string.IsNullOrEmpty(RequestDetails.CommunicationChannel))
        {
            Error = "Va rugam alegeti modalitate transmitere";
            return;
        }
        await JS.InvokeVoidAsync("showProgress", "");
        // The request carries a single address and a single transmission type; quality type,
        // representative fields and the representatives list are sent empty.
        BPIRequestObject request = new BPIRequestObject
        {
            applicant = new ApplicantDetails
            {
                addresses = new List<string>() { RequestDetails.Person.AddressId },
                applicantTypeId = RequestDetails.ApplicantType,
                qualityTypeId = "",
                referencePartId = RequestDetails.Person.ReferencePartId,
                representatives = new List<object> { }
            },
            applicantEmailId = RequestDetails.Person.EmailId,
            applicationPersonType = "PF",
            applicationTypeId = DocumentTypes.Data.Where(x => x.mnemonic == "CFIPF").Select(x => x.id).FirstOrDefault(),
            language = RequestDetails.Language,
            organizationId = OrganizationId,
            receiveFormId = RequestDetails.ReceiveFormId,
            representativeCif = "",
            representativeName = "",
            supplyRegime = RequestDetails.SupplyRegime,
            transmissionTypeIds = new List<string>() { RequestDetails.CommunicationChannel },
            userRole = new UserRole
            {
                id = RoleId
            },
        };

        // A null or empty id counts as failure.
        var requestId = await bpiService.SaveRequest(request, ScanData, RequestDetails.Person, RequestDetails.DocumentType);

        if (!string.IsNullOrEmpty(requestId))
        {
            // The receipt is built from the stored request's details, and its registration number
            // is passed on as NrReg.
            var requestDetailsResponse = await bpiService.GetRequestDetailsResponse(requestId);
            var responseMessage = await CreateMessageAsync(requestDetailsResponse);

            await JS.InvokeVoidAsync("hideProgress", "");

            await OnRequestSent.InvokeAsync(new EventCallbackArgs { Data = responseMessage, NrReg = requestDetailsResponse.inputNumberIxridex });
        }
        else
        {
            Error = "Eroare depunere cerere";
            await JS.InvokeVoidAsync("hideProgress", "");
        }
    }

    /// <summary>
    /// Fills the "recipisa" template with the terminal's county, the registration number and date,
    /// request type, first transmission type name and the person's name.
    /// </summary>
    private async Task<string> CreateMessageAsync(BPIRequestDetailsResponse requestDetailsResponse)
    {
        var templateVariables = new Dictionary<string, string>
        {
            { "[judetulTerminalului]", CountyName },
            { "[regNr]", requestDetailsResponse?.inputNumberIxridex.ToString() },
            { "[date]", requestDetailsResponse!.inputDateIxridex.ToString("dd/MM/yyyy") },
            { "[reqType]", ApplicationTypeName },
            { "[reqMode]", requestDetailsResponse?.transmissionTypes?.FirstOrDefault()?.name },
            { "[fullName]", $"{RequestDetails.Person.FirstName} {RequestDetails.Person.LastName}" },
            { "[type]", "BPI" },
            { "[solutionDate]" , "[solutionDate]" },
        };

        return await responseMessageService.ComposeResponseMessage("recipisa", templateVariables);
    }

    /// <summary>
    /// Stores the chosen receiving-mode id as the transmission channel.
    /// </summary>
    private async Task OnValueChanged(string value)
    {
        RequestDetails.CommunicationChannel = value;

        // Only the email option ("E") needs a stored email address; if no "E" entry exists, the id
        // is null and this test never matches.
        if (value == ResponseMethods.Data.Where(x => x.receivingMode.mnemonic == "E").Select(x => x.receivingMode.id).FirstOrDefault() && string.IsNullOrEmpty(RequestDetails.Person.Email))
        {
            SubmitButtonStatus = true;
            PersonNotFoundError = "Nu s-au identificat in baza de date adrese virtuale";
            return;
        }

        SubmitButtonStatus = false;
        // Clears any message in PersonNotFoundError, including one set during initialization.
        PersonNotFoundError = "";
    }

}
