/*
 * Renders a choice screen of two clickable cards inside an elevated paper panel and hands the
 * chosen step key to the parent through SelectComponent. BuildRenderTree wraps RenderContent,
 * which picks a title and a pair of step keys from the Component parameter. RenderChoices then
 * emits a localized headline and two RenderCard cells. Each card's click handler captures its own
 * step key and passes it to Select, which forwards it to the parent's callback. Component must be
 * set before the first render.
 */
using System;
using System.Threading.Tasks;
using MatBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using SelfService.Components.Layout;

namespace SelfService.Components.Shared
{
    public class BPISelectStep : ComponentBase
    {
        [Inject]
        private IStringLocalizer<BPIRequestInfoPF> Localizer { get; set; }
        [CascadingParameter]
        public MainLayout Layout { get; set; }
        [Parameter]
        public EventCallback<string> SelectComponent { get; set; }
        [Parameter]
        public string Component { get; set; }

        /// <summary>
        /// Forwards the chosen step key to the parent's SelectComponent callback. If the parent
        /// bound no callback, the default EventCallback completes without doing anything.
        /// </summary>
        public async Task Select(string component)
        {
            await SelectComponent.InvokeAsync(component);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MatPaper>(0);
            builder.AddComponentParameter(1, "Elevation", 6);
            builder.AddComponentParameter(2, "Style", "padding: 20px");
            // The panel's content is supplied as a method-group fragment, so RenderContent runs
            // whenever MatPaper renders its child content.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderContent);
            builder.CloseComponent();
        }

        private void RenderContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mat-layout-grid");
            // Component must not be null, because Equals is called on it during rendering. Any
            // other value, including "bpi_info_pj" in different case, falls through to the PF set.
            if (Component.Equals("BPI_INFO_PJ"))
            {
                // The two branches use different sequence numbers, 2 and 3. When Component
                // switches between them, the diff replaces the subtree instead of patching one set
                // into the other.
                RenderChoices(builder, 2, "BPIInfoPJ", "BPIPJCI", "BPIPJCD");
            }
            else
            {
                RenderChoices(builder, 3, "BPIInfoPF", "BPIPFCI", "BPIPFCD");
            }
            builder.CloseElement();
        }

        private void RenderChoices(RenderTreeBuilder builder, int sequence, string titleKey, string firstStep, string secondStep)
        {
            // The region gives this helper its own sequence scope, so its numbering can restart at
            // 0 without clashing with the caller's numbers.
            builder.OpenRegion(sequence);
            builder.OpenComponent<MatHeadline4>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, (string)Localizer[titleKey])));
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\r\n        ");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "mat-layout-grid-inner");
            // Card labels are fixed by position rather than by set. The first card is always
            // labelled with "PFSolicitor" and the second with "PJSolicitor", even in the PJ set.
            RenderCard(builder, 5, firstStep, "PFSolicitor");
            builder.AddMarkupContent(6, "\r\n            ");
            RenderCard(builder, 7, secondStep, "PJSolicitor");
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderCard(RenderTreeBuilder builder, int sequence, string step, string labelKey)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mat-layout-grid-cell");
            builder.OpenComponent<MatCard>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MatCardContent>(0);
                card.AddComponentParameter(1, "tabindex", "0");
                // The lambda captures this card's step key. For example, in the PF set the second
                // card calls Select("BPIPFCD").
                card.AddComponentParameter(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<MouseEventArgs, Task>(e => Select(step))));
                card.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<MatCardMedia>(0);
                    content.AddComponentParameter(1, "Square", true);
                    content.AddComponentParameter(2, "ImageUrl", "./assets/Deliver.svg");
                    content.AddComponentParameter(3, "Style", "max-height: 300px");
                    content.CloseComponent();
                    content.AddMarkupContent(4, "\r\n                        ");
                    content.OpenElement(5, "div");
                    content.AddAttribute(6, "style", "padding: 1rem");
                    content.OpenComponent<MatHeadline5>(7);
                    content.AddComponentParameter(8, "Class", "demo-mat-card-clean-margin");
                    content.AddAttribute(9, "ChildContent", (RenderFragment)(label => label.AddContent(0, (string)Localizer[labelKey])));
                    content.CloseComponent();
                    content.CloseElement();
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
