using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using SelfService.Services;
namespace SelfService.Components.Pages
{
    public partial class StaticPage
    {
        [Parameter]
        public required string type { get; set; }
        [Inject] private AdminService adminService { get; set; }
        [Inject] private IStringLocalizer<StaticPage> Localizer { get; set; }
        [Inject] private IJSRuntime JS { get; set; }

        private bool accordionSet;
        /// <summary>
        /// The accordion script runs once, after the render that shows the loaded sections, so it
        /// finds them; after the first render the progress indicator stays up for 300 ms.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (!accordionSet && staticPages.Any())
            {
                accordionSet = true;
                await JS.InvokeVoidAsync("initAccordion", "");
            }
            if (firstRender)
            {
                await JS.InvokeVoidAsync("showProgress", "");
                await Task.Delay(300);
                await JS.InvokeVoidAsync("hideProgress", "");
            }
        }
        private IEnumerable<StaticPageItem> staticPages = new List<StaticPageItem>();
        /// <summary>
        /// Sections loaded here fill the list; until the call returns the list stays empty.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            staticPages = await adminService.GetStaticPages(type);
        }
    }
}
