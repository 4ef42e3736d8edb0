/*
 * Loads the list of reasons from the portal once, after the first render, and sends the chosen
 * Reason to the parent component when Next runs.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using SelfService.Services;

namespace SelfService.Components.Shared;
public partial class SelectReason
{
    [Parameter]
    public EventCallback<DictionaryItem> OnSelect { get; set; }

    [Inject]
    private PortalService portalService { get; set; } = null!;

    [Inject]
    IJSRuntime? JS { get; set; }

    [Inject]
    private IStringLocalizer<SelectPerson> Localizer { get; set; }

    public List<DictionaryItem>? CCReasons { get; set; }

    public DictionaryItem? Reason { get; set; }

    public async Task Next()
    {
        // Reason is passed as it is, so it may be null if none was chosen.
        await OnSelect.InvokeAsync(Reason);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await JS.InvokeVoidAsync("showProgress", "");

            CCReasons = await portalService.GetReasons();

            // The reasons arrive after rendering has finished, so a new render must be requested
            // for them to show.
            StateHasChanged();
            await JS.InvokeVoidAsync("hideProgress", "");
        }
    }
}
