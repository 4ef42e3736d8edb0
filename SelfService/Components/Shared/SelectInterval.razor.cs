/*
 * Renders a card where the user picks a reason and a date period, then hands the choice to the
 * host through OnSelect. BuildRenderTree draws the form from the component's properties. The
 * reason list arrives after the first render, when OnAfterRenderAsync fetches it from the portal
 * service between JavaScript progress calls and then re-renders. Each picker writes back into its
 * property through a ValueChanged callback, which re-renders the component so the button's enabled
 * state is worked out again. Clicking the button runs Next, which packs the current selections for
 * the host.
 */
using MatBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using SelfService.Services;
using SelfService.Components.Shared;
using System.Linq.Expressions;

namespace SelfService.Components.Shared
{
    public class SelectInterval : ComponentBase
    {
        /// <summary>
        /// Receives the anonymous object built in Next when the button is clicked.
        /// </summary>
        [Parameter]
        public EventCallback<object> OnSelect { get; set; } = default!;

        [Inject]
        private PortalService portalService { get; set; } = default!;

        [Inject]
        private IJSRuntime JS { get; set; } = default!;

        [Inject]
        private IStringLocalizer<SelectPerson> Localizer { get; set; } = default!;

        /// <summary>
        /// Stays null until OnAfterRenderAsync loads it. While it is null the reason select is not
        /// drawn, so Reason also stays null.
        /// </summary>
        public List<DictionaryItem>? CCReasons { get; set; } = default!;

        /// <summary>
        /// The radio group offers only "interval". The date pickers and the button's disabled check
        /// both test for exactly this string.
        /// </summary>
        public string PeriodType { get; set; } = "interval";

		/// <summary>
		/// Starts at the current UTC time. Next converts the value before handing it to the host.
		/// </summary>
		public DateTime? StartDate { get; set; } = DateTime.UtcNow;

        public DateTime? EndDate { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Stays null until a reason is picked, and in interval mode a null reason keeps the button
        /// disabled.
        /// </summary>
        public DictionaryItem? Reason { get; set; }

        /// <summary>
        /// The sequence numbers are fixed for each source position so the renderer can match frames
        /// between renders. Frames inside the if blocks keep their own numbers whether or not the
        /// blocks are emitted.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MatPaper>(0);
            builder.AddAttribute(1, "Elevation", 6);
            builder.AddAttribute(2, "Style", "padding: 20px;");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MatHeadline4>(4);
                content.AddAttribute(5, "ChildContent", (RenderFragment)(headline => headline.AddContent(6, (string)Localizer["SelectReason"])));
                content.CloseComponent();

                content.OpenElement(8, "div");
                // The select appears only after the reasons have loaded, so the first render shows
                // an empty div in its place.
                if (CCReasons != null)
                {
                    content.OpenComponent<MatSelectItem<DictionaryItem>>(9);
                    content.AddAttribute(10, "Label", (string)Localizer["ReasonLabel"]);
                    content.AddAttribute(11, "Outlined", true);
                    content.AddAttribute(12, "FullWidth", true);
                    content.AddAttribute(13, "Items", CCReasons);
                    content.AddAttribute(14, "Value", Reason);
                    // An EventCallback created with this as receiver re-renders this component
                    // after the assignment. That refreshes the button's disabled state as soon as
                    // a reason is chosen.
                    content.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<DictionaryItem>(this, (DictionaryItem value) => Reason = value));
                    // Identifies the bound property to the select alongside Value and
                    // ValueChanged.
                    content.AddAttribute(16, "ValueExpression", (Expression<Func<DictionaryItem?>>)(() => Reason));
                    content.AddAttribute(17, "ItemTemplate", (RenderFragment<DictionaryItem>)(item => template =>
                    {
                        template.OpenElement(18, "span");
                        // A null item renders an empty span instead of throwing.
                        template.AddContent(19, item?.description);
                        template.CloseElement();
                    }));
                    content.CloseComponent();
                }
                content.CloseElement();

                content.AddMarkupContent(20, "<p></p>");

                content.OpenComponent<MatHeadline4>(21);
                content.AddAttribute(22, "ChildContent", (RenderFragment)(headline => headline.AddContent(23, (string)Localizer["SelectPeriod"])));
                content.CloseComponent();

                content.OpenElement(25, "div");
                content.OpenComponent<MatRadioGroup<string>>(26);
                content.AddAttribute(27, "GroupName", "type");
                content.AddAttribute(28, "Value", PeriodType);
                content.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => PeriodType = value));
                content.AddAttribute(30, "ValueExpression", (Expression<Func<string>>)(() => PeriodType));
                content.AddAttribute(31, "ChildContent", (RenderFragment)(group =>
                {
                    group.OpenComponent<MatRadioButton<string>>(32);
                    group.AddAttribute(33, "Value", "interval");
                    group.AddAttribute(34, "ChildContent", (RenderFragment)(label => label.AddContent(35, (string)Localizer["SelectPeriodReport"])));
                    group.CloseComponent();
                }));
                content.CloseComponent();

                // The date pickers are drawn only in interval mode.
                if (PeriodType == "interval")
                {
                    content.OpenElement(36, "div");

                    content.OpenComponent<MatDatePicker<DateTime?>>(37);
                    content.AddAttribute(38, "Label", (string)Localizer["PeriodFrom"]);
                    content.AddAttribute(39, "Outlined", true);
                    content.AddAttribute(40, "Value", StartDate);
                    content.AddAttribute(41, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, (DateTime? value) => StartDate = value));
                    content.AddAttribute(42, "ValueExpression", (Expression<Func<DateTime?>>)(() => StartDate));
                    content.CloseComponent();

                    content.OpenComponent<MatDatePicker<DateTime?>>(44);
                    content.AddAttribute(45, "Label", (string)Localizer["PeriodTo"]);
                    content.AddAttribute(46, "Outlined", true);
                    content.AddAttribute(47, "Value", EndDate);
                    content.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, (DateTime? value) => EndDate = value));
                    content.AddAttribute(49, "ValueExpression", (Expression<Func<DateTime?>>)(() => EndDate));
                    content.CloseComponent();

                    content.CloseElement();
                }
                content.CloseElement();

                content.AddMarkupContent(50, "<p></p>");

                content.OpenElement(51, "div");
                content.AddAttribute(52, "style", "text-align: right;");
                content.OpenComponent<MatButton>(53);
                // Example: with PeriodType "interval", StartDate set, EndDate null and a reason
                // chosen, the expression is true and the button is disabled. With any other
                // PeriodType the button is always enabled.
                content.AddAttribute(54, "Disabled", PeriodType == "interval" && (!StartDate.HasValue || !EndDate.HasValue || Reason == null));
                content.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Next));
                content.AddAttribute(56, "Raised", true);
                content.AddAttribute(57, "Class", "big-btn");
                content.AddAttribute(58, "Style", "background: green;");
                content.AddAttribute(59, "TrailingIcon", "arrow_right_alt");
                content.AddAttribute(60, "ChildContent", (RenderFragment)(button => button.AddContent(61, (string)Localizer["BtnGeneratePayNote"])));
                content.CloseComponent();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

		/// <summary>
		/// Runs the load only on the first render, so the reasons are fetched once for each
		/// component instance.
		/// </summary>
		protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // The progress indicator covers the time spent waiting on GetReasons.
                await JS.InvokeVoidAsync("showProgress", "");
                CCReasons = await portalService.GetReasons();
                // Needed because finishing OnAfterRenderAsync does not re-render by itself.
                // Without this call the select would not appear until some other event caused a
                // render.
                StateHasChanged();
                await JS.InvokeVoidAsync("hideProgress", "");
            }
        }

        /// <summary>
        /// The host receives an anonymous object and must read its members by name. A picked date
        /// has a Kind of Unspecified, which ToUniversalTime takes as local time, so it reaches the
        /// host as picked; the UTC defaults are converted to local time.
        /// </summary>
        public async Task Next() =>
            await OnSelect.InvokeAsync(new { PeriodType, StartDate = StartDate?.ToUniversalTime().ToLocalTime(), EndDate = EndDate?.ToUniversalTime().ToLocalTime(), Reason });
    }
}
