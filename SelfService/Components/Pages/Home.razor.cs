/*
 * Renders the kiosk home page as a MatBlazor grid: one card per entry in Options, then four
 * navigation buttons, then a full-width CloseSession component, followed by an inline script.
 * Cards whose code is missing from ActiveOptions get an overlay element, but they keep the same
 * click and touch handlers as the other cards. Clicking or touching a card calls Navigate with
 * that card's nav path. Every completed render briefly shows and then hides a progress indicator
 * through JavaScript interop.
 */
using MatBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using SelfService.Components.Shared;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelfService.Components.Pages;

[Route("/home")]
public class Home : ComponentBase
{
    /// <summary>
    /// Shared by all four link buttons; only their inline style differs.
    /// </summary>
    private const string LinkButtonClass = "mdc-button mdc-button--raised big-btn";

    [Inject] private IJSRuntime JS { get; set; } = null!;
    [Inject] private NavigationManager navigationManager { get; set; } = null!;
    [Inject] private IStringLocalizer<Home> Localizer { get; set; } = null!;

    /// <summary>
    /// Each entry holds localizer keys for the title and subtitle, an icon URL, a path relative to
    /// the site root and a code that is checked against ActiveOptions. List order is the card order
    /// on screen.
    /// </summary>
    private IEnumerable<MenuOption> Options = new List<MenuOption>()
    {
        new MenuOption(
            "PaymentTitle",
            "PaymentSubtitle",
            "./assets/Card1.svg",
            "scan_note",
            "PAY"),
        new MenuOption(
            "InfoTitle",
            "InfoSubtitle",
            "./assets/Deliver.svg",
            "info",
            "INFO"),
        new MenuOption(
            "RequestTitle",
            "RequestSubtitle",
            "./assets/Deliver.svg",
            "request",
            "DEC"),
        new MenuOption(
            "PrintFormTitle",
            "PrintFormRC",
            "./assets/Print.svg",
            "print/RC",
            "PRINT_RC"),
        new MenuOption(
            "PrintFormTitle",
            "PrintFormRBR",
            "./assets/Print.svg",
            "print/RBR",
            "PRINT_RBR"),
        new MenuOption(
            "PrintFormTitle",
            "PrintFormBPI",
            "./assets/Print.svg",
            "print/BPI",
            "PRINT_BPI")
    };

    /// <summary>
    /// Where is deferred, so DisabledFlows is re-read each time Contains enumerates this sequence,
    /// not only when the component is created.
    /// </summary>
    public IEnumerable<string> ActiveOptions = new List<string>()
        {
            "PAY",
            "INFO",
            "DEC",
            "PRINT_RC",
            "PRINT_RBR",
            "PRINT_BPI"
        }
        .Where(a => !SelfService.Services.Machine.DisabledFlows.Contains(a));
        
    public record MenuOption(
            string title,
            string subtitle,
            string icon,
            string nav,
            string code);

    /// <summary>
    /// Sequence numbers 4 to 7 repeat for every loop item, which is the usual Blazor pattern for
    /// loops. Calls that open and close an element or component must stay balanced.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mat-layout-grid");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "mat-layout-grid-inner");

        foreach (var item in Options)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "mat-layout-grid-cell");
            builder.OpenComponent<MatCard>(6);
            // The lambda captures the loop variable, and foreach gives each iteration its own
            // copy, so every card renders its own item.
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(card => RenderOptionCard(card, item)));
            builder.CloseComponent();
            builder.CloseElement();
        }

        // Each button takes its own outer sequence (8 to 11). Only the first and last buttons
        // round their outer corners, so the row reads as one pill-shaped strip.
        RenderLinkButton(builder, 8, "/static/InfoIXRIDEXPortal", "InfoIXRIDEXPortal",
            "background: #002766; width: 100%; border-radius: 24px 0 0 24px;");
        RenderLinkButton(builder, 9, "/static/InfoKiosk", "InfoKiosk",
            "background: #002766; width: 100%;");
        RenderLinkButton(builder, 10, "/static/InfoIXRIDEX", "InfoIXRIDEX",
            "background: #002766; width: 100%");
        RenderLinkButton(builder, 11, "/static/FAQ", "InfoFAQ",
            "background: #002766; width: 100%; border-radius: 0 24px 24px 0;");

        // Spans all 12 grid columns, putting CloseSession on its own row.
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "mat-layout-grid-cell mat-layout-grid-cell-span-12");
        builder.OpenComponent<CloseSession>(14);
        builder.CloseComponent();
        builder.CloseElement();

        // Closes the inner grid div first, then the outer one.
        builder.CloseElement();
        builder.CloseElement();

        // Runs only if a global keyboard object exists, and then overwrites its input with an
        // object holding a default entry.
        builder.AddMarkupContent(15, "<script>\r\n    (function () {\r\n        if (window.keyboard) {\r\n            window.keyboard.input = { default: '' }\r\n        }\r\n    })();\r\n</script>");
    }

    private void RenderOptionCard(RenderTreeBuilder card, MenuOption item)
    {
        // For example, if DisabledFlows contains "DEC", the Request card gets the overlay, but it
        // still renders and still wires its handlers.
        if (!ActiveOptions.Contains(item.code))
        {
            card.AddMarkupContent(0, "<div class=\"disable-option-overlay\"></div>");
        }

        card.OpenComponent<MatCardContent>(1);
        card.AddComponentParameter(2, "tabindex", "0");
        // Both touch and click navigate, so a tap that fires both events can call Navigate twice.
        card.AddComponentParameter(3, "ontouchstart",
            EventCallback.Factory.Create<TouchEventArgs>(this, () => Navigate(item.nav)));
        card.AddComponentParameter(4, "onclick",
            EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigate(item.nav)));
        card.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MatCardMedia>(0);
            content.AddComponentParameter(1, "Square", true);
            content.AddComponentParameter(2, "ImageUrl", item.icon);
            content.AddComponentParameter(3, "Style", "max-height: 300px");
            content.CloseComponent();

            content.OpenElement(4, "div");
            content.AddAttribute(5, "style", "padding: 1rem");

            content.OpenComponent<MatHeadline5>(6);
            content.AddComponentParameter(7, "Class", "demo-mat-card-clean-margin");
            // All three print cards share the "PrintFormTitle" title and differ only by their
            // subtitle key.
            content.AddAttribute(8, "ChildContent",
                (RenderFragment)(text => text.AddContent(0, Localizer[item.title].Value)));
            content.CloseComponent();

            content.OpenComponent<MatSubtitle2>(9);
            content.AddComponentParameter(10, "Class", "demo-mat-card-clean-margin");
            content.AddAttribute(11, "ChildContent",
                (RenderFragment)(text => text.AddContent(0, Localizer[item.subtitle].Value)));
            content.CloseComponent();

            content.CloseElement();
        }));
        card.CloseComponent();
    }

    private void RenderLinkButton(RenderTreeBuilder builder, int sequence, string href, string labelKey, string style)
    {
        // The region gives the inner sequence numbers, which start at 0, their own scope, so
        // repeated calls with different outer sequences don't clash in diffing.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mat-layout-grid-cell mat-layout-grid-cell-span-3");
        builder.OpenComponent<NavLink>(2);
        builder.AddComponentParameter(3, "href", href);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(link =>
        {
            link.OpenElement(0, "button");
            link.AddAttribute(1, "style", style);
            link.AddAttribute(2, "class", LinkButtonClass);
            link.AddMarkupContent(3, "<span class=\"mdc-button__ripple\"></span>");
            link.AddContent(4, Localizer[labelKey].Value);
            link.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }

    public void Navigate(string page)
    {
        // Prefixes a slash, so "print/RC" becomes "/print/RC". Both flags are false: the app
        // navigates inside the client instead of reloading the page, and a history entry is added.
        navigationManager.NavigateTo($"/{page}", false, false); 
    }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs after every render, not only the first, so each re-render shows the indicator for
        // about 300 ms.
        await JS.InvokeVoidAsync("showProgress", "");
        await Task.Delay(300);
        await JS.InvokeVoidAsync("hideProgress", "");
    }

}
