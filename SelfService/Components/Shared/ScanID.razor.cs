/*
 * Blazor component that drives ID card scanning: it shows a scan prompt with a button until IDData
 * is set, then renders EditScanIDData to review the data. StartScan asks the machine service for a
 * scan, turns the readInformation token of the response into IdData and attaches the scanned file
 * content, or sets an error key. When the editor saves, OnSavedData checks the person through
 * BPIService for the BPIPJCI and BPIPFCI request codes, between showProgress and hideProgress
 * JavaScript calls. OnScanFinished is raised with the saved data only after those checks pass, or
 * at once for any other request code.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MatBlazor;
using Microsoft.AspNetCore.Components.Web;
using SelfService.Services.Abstraction;
using SelfService.Services;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using SelfService.Models.Dtos;
using System.Drawing.Printing;
using SelfService.Models.BPI;
using Microsoft.AspNetCore.Http.HttpResults;

namespace SelfService.Components.Shared
{
    /// <summary>
    ///  Scan ID Card component.
    /// </summary>
    public class ScanID : ComponentBase
    {
        /// <summary>
        /// Occurs when scan finished.
        /// </summary>
        [Parameter] public EventCallback<IdData> OnScanFinished { get; set; }

        /// <summary>
        /// ID data.
        /// </summary>
        [Parameter] public IdData IDData { get; set; }

        /// <summary>
        /// The code of the current request.
        /// </summary>
        [Parameter] public string RequestCode { get; set; }

        /// <summary>
        /// BPI Service.
        /// </summary>
        [Inject] private BPIService bpiService { get; set; }

        /// <summary>
        /// Injects the MachineService.
        /// </summary>
        [Inject] private IMachineService machineService { get; set; }

        /// <summary>
        /// Injects the JSRuntime.
        /// </summary>
        [Inject] private IJSRuntime JS { get; set; }

        [Inject]
        private IStringLocalizer<ScanID> Localizer { get; set; }

        /// <summary>
        /// True while StartScan awaits the machine. It swaps the static picture for the animated
        /// one and disables the scan button.
        /// </summary>
        private bool Loading;
        /// <summary>
        /// Holds a resource key, not display text, which is looked up through Localizer when
        /// rendered. An empty value shows no error box.
        /// </summary>
        private string Error = string.Empty;
        /// <summary>
        /// Text set by OnSavedData when a lookup fails and passed unchanged to EditScanIDData. It
        /// is cleared at the start of each save.
        /// </summary>
        private string PersonNotFoundError = string.Empty;

        /// <summary>
        /// Builds the component markup.
        /// </summary>
        /// <param name="builder">Render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so that Blazor's diff can match the same frames
            // across renders.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mat-layout-grid-cell mat-layout-grid-cell-span-12");
            // IDData stays null until a scan yields data, so the prompt shows first and the editor
            // replaces it after a successful scan.
            if (IDData == null)
            {
                builder.OpenComponent<MatPaper>(2);
                builder.AddComponentParameter(3, "Elevation", 6);
                builder.AddComponentParameter(4, "Class", "base-paper");
                builder.AddAttribute(5, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MatHeadline3>(6);
                    paper.AddAttribute(7, "ChildContent", (RenderFragment)(title =>
                    {
                        title.AddContent(8, Localizer["ScanID"].Value);
                    }));
                    paper.CloseComponent();

                    if (!string.IsNullOrWhiteSpace(Error))
                    {
                        paper.OpenComponent<ErrorMessage>(9);
                        paper.AddComponentParameter(10, "Title", Localizer[Error].Value);
                        paper.CloseComponent();
                    }

                    // Both pictures sit in a 500px-high box, so the layout does not jump when
                    // Loading changes.
                    if (Loading)
                    {
                        paper.AddMarkupContent(11, "<div style=\"height: 500px; background-size:75% 75%; background-image: url(./assets/scanID_animation.svg); background-repeat: no-repeat; background-position: center;\"></div>");
                    }
                    else
                    {
                        paper.AddMarkupContent(12, "<div style=\"height: 500px; background-size:75% 75%; background-image: url(./assets/ScanID.svg); background-repeat: no-repeat; background-position: center;\"></div>");
                    }

                    paper.OpenComponent<MatHeadline6>(13);
                    paper.AddAttribute(14, "ChildContent", (RenderFragment)(info =>
                    {
                        info.OpenComponent<InfoMessage>(15);
                        info.AddComponentParameter(16, "Title", Localizer["ScanIDInfo"].Value);
                        info.CloseComponent();
                    }));
                    paper.CloseComponent();

                    paper.OpenComponent<MatButton>(18);
                    // Disabling the button while Loading keeps a second scan from starting before
                    // the first one returns.
                    paper.AddComponentParameter(19, "Disabled", Loading);
                    paper.AddComponentParameter(20, "Raised", true);
                    paper.AddComponentParameter(21, "Style", "background: rgb(25, 118, 210);");
                    // The callback is created with this component as receiver, so Blazor
                    // re-renders the component around StartScan.
                    paper.AddComponentParameter(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StartScan));
                    paper.AddComponentParameter(23, "Class", "big-btn");
                    paper.AddAttribute(24, "ChildContent", (RenderFragment)(button =>
                    {
                        button.AddContent(25, Localizer["BtnScanID"].Value);
                    }));
                    paper.CloseComponent();
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<EditScanIDData>(26);
                builder.AddComponentParameter(27, "IDData", IDData);
                // The editor's save goes to OnSavedData, which runs the person checks before the
                // scan is reported to the parent.
                builder.AddComponentParameter(28, "OnSaveData", EventCallback.Factory.Create<IdData>(this, OnSavedData));
                builder.AddComponentParameter(29, "PersonNotFoundError", PersonNotFoundError);
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Start Scan.
        /// </summary>
        protected async Task StartScan()
        {
            // Clearing the previous error first means a retry does not keep showing the old
            // failure.
            Error = string.Empty;
            Loading = true;
            // Blazor renders once when this await yields, showing the animation and the disabled
            // button, and again when StartScan completes.
            MachineApiResponse res = await machineService.ScanID();

            string responseJson = JsonConvert.SerializeObject(res);

            if (res.IsSuccess)
            {
                // If data is null or has no readInformation token, IDData stays null and the
                // prompt comes back without an error.
                IDData = res.data?.SelectToken("readInformation")?.ToObject<IdData>();
                if (IDData != null)
                {
                    // The scanned file content is copied as a string. It falls back to an empty
                    // string when any level of data.fileScan.content is missing.
                    IDData.ScanContent = res?.data?["fileScan"]?["content"]?.Value<string>() ?? "";
                }
            }
            else
            {
                // Only a failed response sets an error key. A successful response without readable
                // data leaves Error empty.
                Error = "ERROR_SCAN_ID";
            }

            // Reset after both branches, so the closing render shows either the editor or the
            // enabled prompt again.
            Loading = false;
        }

        /// <summary>
        /// Saved Data Event.
        /// </summary>
        /// <param name="data">Id Data.</param>
        protected async Task OnSavedData(IdData data)
        {
            PersonNotFoundError = string.Empty;
            // Every early return below calls hideProgress first, so the progress indicator never
            // stays on after a failed check.
            await JS.InvokeVoidAsync("showProgress", "");
            
            // The BPIPJCI and BPIPFCI codes trigger person checks. Any other RequestCode goes
            // straight to OnScanFinished.
            if (RequestCode == "BPIPJCI")
            {
                SearchPerson response = await bpiService.GetPerson(IDData.IdentityNumber);
                // A person counts as found only when the response and its data list are both
                // non-null and the list is non-empty.
                if (response?.data?.Any() == true)
                {
                   // The address lookup uses the id of the first person returned.
                   PersonAddress personAddress = await bpiService.GetPersonAddress(response.data.Select(x => x.id).FirstOrDefault());
                   // This check passes when personAddress is non-null and its Data is either null
                   // or non-empty. It fails when personAddress is null or Data is an empty list.
                   if (personAddress != null && personAddress?.Data?.Any() != false)
                   {
                        
                   }
                   else
                   {
                        PersonNotFoundError = "Nu am identificat o adresa fizica";
                        await JS.InvokeVoidAsync("hideProgress", "");
                        return;
                   }
                }
                else
                {
                    PersonNotFoundError = "Nu am identificat in baza de date o persoana cu datele dvs de identificare.";
                    await JS.InvokeVoidAsync("hideProgress", "");
                    return;
                }
            }

            // BPIPFCI repeats the person and address checks, then also needs a debtor record under
            // the IBPF application type.
            if (RequestCode == "BPIPFCI")
            {
                SearchPerson response = await bpiService.GetPerson(IDData.IdentityNumber);
                if (response?.data?.Any() == true)
                {
                    PersonAddress personAddress = await bpiService.GetPersonAddress(response.data.Select(x => x.id).FirstOrDefault());
                    if (personAddress != null && personAddress?.Data?.Any() != false)
                    {
                        
                    }
                    else
                    {
                        PersonNotFoundError = "Nu am identificat o adresa fizica";
                        await JS.InvokeVoidAsync("hideProgress", "");
                        return;
                    }
                    BPIApplicationTypes applicationTypes = await bpiService.GetApplicationTypes();
                    // Picks the id of the first application type whose mnemonic is IBPF. A null
                    // result leads to the else branch below.
                    var applicationTypeId = applicationTypes?.data.Where(x => x.mnemonic == "IBPF").Select(x => x.id).FirstOrDefault();
                    if (applicationTypeId != null)
                    {
                        BPIDebtorPerson debtor = await bpiService.GetPersonDebtor(IDData.IdentityNumber, applicationTypeId);
                        // As with the address, the debtor check passes unless debtor is null or
                        // its data list is empty.
                        if (debtor != null && debtor?.data?.Any() != false)
                        {
                            
                        }
                        else
                        {
                            PersonNotFoundError = "Nu am identificat in baza de date o persoana cu datele dvs de identificare.";
                            await JS.InvokeVoidAsync("hideProgress", "");
                            return;
                        }
                    }
                    else
                    {
                        // This message says the search cannot be done right now, unlike the
                        // not-found messages in the other branches.
                        PersonNotFoundError = "În acest moment nu se poate face o căutare in baza de date. Vă rugăm reveniți!";
                        await JS.InvokeVoidAsync("hideProgress", "");
                        return;
                    }
                }
                else
                {
                    PersonNotFoundError = "Nu am identificat in baza de date o persoana cu datele dvs de identificare.";
                    await JS.InvokeVoidAsync("hideProgress", "");
                    return;
                }
            }

            // Reached only when no check returned early. The progress indicator is hidden before
            // the parent receives the saved data.
            await JS.InvokeVoidAsync("hideProgress", "");
            await OnScanFinished.InvokeAsync(data);
        }
    }
}
