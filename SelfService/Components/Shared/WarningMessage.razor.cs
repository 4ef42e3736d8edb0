/*
 * Displays a warning with a title and subtitle supplied by the parent component.
 */
using Microsoft.AspNetCore.Components;

namespace SelfService.Components.Shared;

public partial class WarningMessage : ComponentBase
{
    [Parameter]
    public string Title { get; set; }

    [Parameter]
    public string SubTitle { get; set; }

}
