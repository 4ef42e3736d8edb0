/*
 * Searches the portal for people by the entered CNP and reports the chosen person to the parent
 * component through OnSelect. SearchPerson first calls the page scripts to update inputs and hide
 * the keyboard. When the search text is not blank, it shows a progress indicator around the portal
 * call and stores the returned list in SearchPersonResult. Select turns one of those results into
 * the value sent to the parent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using SelfService.Components.Layout;
using SelfService.Services;

namespace SelfService.Components.Shared;

public partial class SelectPerson : ComponentBase
{
    [CascadingParameter]
    public MainLayout Layout { get; set; } = null!;

    [Parameter]
    public EventCallback<SelectedPersonV2> OnSelect { get; set; }

    public List<PersonResult>? SearchPersonResult { get; set; }

    public async Task SearchPerson()
    {
        await JS.InvokeVoidAsync("updateInputs", "");
        await JS.InvokeVoidAsync("hideKeyboard", "");

        // A blank or whitespace search sends no request, and the previous results stay as they
        // were.
        if (!string.IsNullOrWhiteSpace(SearchCNP))
        {
            await JS.InvokeVoidAsync("showProgress", "");

            PersonSearchResult result = await portalService.SearchPersonInPortal(SearchCNP);
            // The new results replace the whole list rather than being added to it.
            SearchPersonResult = result.Content;

            await JS.InvokeVoidAsync("hideProgress", "");
        }
    }

    public async Task Select(PersonResult person)
    {
        // The parent always receives a list holding exactly one Person, built from this result's
        // Code and Id.
        await OnSelect.InvokeAsync(new SelectedPersonV2(new List<Person>() { new Person(person.Code, 1, person.Id) }));
    }

    private async Task showKeyboard(string InputSelector)
    {
        await JS.InvokeVoidAsync("showKeyboard", InputSelector);
    }

    private async Task hideKeyboard()
    {
        await JS.InvokeVoidAsync("hideKeyboard", "");
    }

    [Inject]
    private PortalService portalService { get; set; } = null!;

    [Inject]
    private IXRIDEXService ixridexService { get; set; } = null!;

    [Inject]
    IJSRuntime? JS { get; set; }

    [Inject]
    private IStringLocalizer<SelectPerson>? Localizer { get; set; }

    public string SearchCNP { get; set; } = string.Empty;
}
