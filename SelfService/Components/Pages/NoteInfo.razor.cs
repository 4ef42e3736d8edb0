/*
 * Shows a note looked up by the voucher number in the route, lets the user pay its amount by card,
 * then confirms the payment. OnInitializedAsync loads the note into Data, Value and Email.
 * BuildRenderTree shows the confirmation view when NotePaymentSuccess is true and the details view
 * otherwise. Pay checks the email, runs the card payment through machineService, reports the
 * serialized result and the email to ixridexService, and stores the outcome in NotePaymentSuccess,
 * NotePaymentData and Error for the next render to read. JavaScript functions on the host page
 * drive the progress indicator and the on-screen keyboard.
 */
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using SelfService.Components.Shared;
using SelfService.Services;
using SelfService.Services.Abstraction;
using Microsoft.JSInterop;
using System.Linq.Expressions;
using System.Net.Mail;
using MatBlazor;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;

namespace SelfService.Components.Pages
{
    /// <summary>
    /// The route segment fills VoucherNumber, which is the key for loading the note, charging it
    /// and reporting the result.
    /// </summary>
    [Route("/noteInfo/{VoucherNumber}")]
    public class NoteInfo : ComponentBase
    {
        [Inject]
        private ILogger<NoteInfo> logger { get; set; } = null!;
        [Inject]
        private IMachineService machineService { get; set; } = null!;
        [Inject]
        private IXRIDEXService ixridexService { get; set; } = null!;
        [Inject]
        private IJSRuntime JS { get; set; } = null!;
        [Inject]
        private IStringLocalizer<NoteInfo> Localizer { get; set; } = null!;
        [Parameter]
        public required string VoucherNumber { get; set; }
        /// <summary>
        /// Three states: null before any payment attempt, true after a successful payment, false
        /// after a failed one.
        /// </summary>
        protected bool? NotePaymentSuccess { get; set; } = null;
        protected string Email { get; set; } = string.Empty;
        /// <summary>
        /// Holds the error text returned by GetNoteData, which is used as a localization key; when
        /// it is not blank, the details view shows only that error and a cancel button.
        /// </summary>
        private string ErrorLoadingData { get; set; } = string.Empty;
        /// <summary>
        /// Holds a localization key set by Pay when the email is rejected, and cleared on the next
        /// attempt that passes the email check.
        /// </summary>
        private string EmailError { get; set; } = string.Empty;
        public string? Error { get; set; }
        public JObject? Data { get; set; }
        /// <summary>
        /// The amount to charge, read from the note's "valoare" field; it stays 0 when loading
        /// fails or the field is missing, and CanPay then returns false.
        /// </summary>
        public decimal Value = 0;
        public bool PaymentInProgress { get; set; } = false;
        /// <summary>
        /// The data part of a successful payment response; the confirmation view reads
        /// posResponse.transactionDate from it.
        /// </summary>
        protected JObject? NotePaymentData { get; set; } = null;

        /// <summary>
        /// Sequence numbers are fixed literals, one per source position, so Blazor's diff can match
        /// frames between renders; the confirmation view uses 1 to 35 and the details view 36
        /// onward, so the two never overlap.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            if (NotePaymentSuccess == true)
            {
                builder.OpenComponent<MatPaper>(1);
                builder.AddComponentParameter(2, "Class", "base-paper");
                builder.AddAttribute(3, "ChildContent", new RenderFragment(BuildPaymentConfirmation));
                builder.CloseComponent();
            }
            // This test is the opposite of the one above, so exactly one view is built: a failed
            // attempt (false) and no attempt yet (null) both show the details view.
            if (NotePaymentSuccess != true)
            {
                builder.OpenComponent<MatPaper>(36);
                builder.AddComponentParameter(37, "Class", "base-paper");
                builder.AddAttribute(38, "ChildContent", new RenderFragment(BuildNoteDetails));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        private void BuildPaymentConfirmation(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MatHeadline4>(4);
            builder.AddAttribute(5, "ChildContent", new RenderFragment(content => content.AddContent(6, Localizer["PaymentConfirmTitle"].Value)));
            builder.CloseComponent();

            // Falls back to empty text when the payment data, posResponse or transactionDate is
            // absent.
            string transactionDate = NotePaymentData?["posResponse"]?["transactionDate"]?.ToString() ?? "";
            builder.OpenComponent<InfoMessage>(8);
            builder.AddComponentParameter(9, "Title", Localizer["PaymentSuccess"].Value);
            // The message gets three format arguments: the charged Value, the note's "moneda"
            // value (empty when absent) and the transaction date reformatted as day-month-year.
            builder.AddComponentParameter(10, "SubTitle", Localizer["PaymentSuccessMessage", Value, Data?["moneda"] ?? new JValue(""), DateTime.Parse(transactionDate).ToString("dd-MM-yyyy")].Value);
            builder.CloseComponent();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "mat-layout-grid");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "mat-layout-grid-inner");
            builder.AddAttribute(16, "style", "grid-gap: 0.5rem;");

            // The two buttons share one grid row, six columns each: cancel links to the root and
            // new payment links to /home.
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "mat-layout-grid-cell mat-layout-grid-cell-span-6 note-label");
            builder.OpenComponent<MatButton>(19);
            builder.AddComponentParameter(20, "Icon", "cancel");
            builder.AddComponentParameter(21, "Link", "/");
            builder.AddComponentParameter(22, "Class", "big-btn");
            builder.AddComponentParameter(23, "Style", "background: red; color: white");
            builder.AddAttribute(24, "ChildContent", new RenderFragment(content => content.AddContent(25, Localizer["BtnCancel"].Value)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "mat-layout-grid-cell mat-layout-grid-cell-span-6 note-value");
            builder.OpenComponent<MatButton>(29);
            builder.AddComponentParameter(30, "Icon", "credit_card");
            builder.AddComponentParameter(31, "Link", "/home");
            builder.AddComponentParameter(32, "Class", "big-btn");
            builder.AddComponentParameter(33, "Raised", true);
            builder.AddAttribute(34, "ChildContent", new RenderFragment(content => content.AddContent(35, Localizer["BtnNewPayment"].Value)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildNoteDetails(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MatHeadline4>(39);
            builder.AddAttribute(40, "ChildContent", new RenderFragment(content => content.AddContent(41, Localizer["NoteDetailsTitle"].Value)));
            builder.CloseComponent();

            // Returns before any note details, payment or email controls are built, because no
            // note data could be loaded.
            if (!string.IsNullOrWhiteSpace(ErrorLoadingData))
            {
                builder.OpenComponent<ErrorMessage>(42);
                builder.AddComponentParameter(43, "Title", Localizer[ErrorLoadingData].Value);
                builder.CloseComponent();
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "mat-layout-grid-cell mat-layout-grid-cell-span-6 note-label");
                builder.OpenComponent<MatButton>(46);
                builder.AddComponentParameter(47, "Icon", "cancel");
                builder.AddComponentParameter(48, "Link", "/");
                builder.AddComponentParameter(49, "Class", "big-btn");
                builder.AddComponentParameter(50, "Style", "background: red; color: white");
                builder.AddAttribute(51, "ChildContent", new RenderFragment(content => content.AddContent(52, Localizer["BtnCancel"].Value)));
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            // Warns that the note's state does not allow payment, passing the raw "stare" value as
            // a format argument; the rest of the view is still built, but without a pay button.
            if (!CanPay())
            {
                builder.OpenElement(53, "div");
                builder.AddAttribute(54, "class", "mat-layout-grid-cell mat-layout-grid-cell-span-12");
                builder.OpenComponent<ErrorMessage>(55);
                builder.AddComponentParameter(56, "Title", Localizer["ERROR_NOTE_STATE", Data?["stare"]?.ToString()!].Value);
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Any non-blank Error shows the same fixed failure message; the text stored in Error
            // itself is not displayed.
            if (!string.IsNullOrWhiteSpace(Error))
            {
                builder.OpenComponent<ErrorMessage>(57);
                builder.AddComponentParameter(58, "Title", Localizer["ERROR_PAYMENT_FAILED"].Value);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<WarningMessage>(59);
                builder.AddComponentParameter(60, "Title", Localizer["CheckNoteInfoTitle"].Value);
                builder.AddComponentParameter(61, "SubTitle", Localizer["CheckNoteInfoSubtitle"].Value);
                builder.CloseComponent();
            }

            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "mat-layout-grid");
            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "mat-layout-grid-inner");
            builder.AddAttribute(66, "style", "grid-gap: 0.5rem;");

            // The note's fields and amount are handed to the NoteData component for display.
            builder.OpenComponent<NoteData>(67);
            builder.AddComponentParameter(68, "Value", Value);
            builder.AddComponentParameter(69, "Data", Data);
            builder.CloseComponent();

            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "mat-layout-grid-cell mat-layout-grid-cell-span-12");
            builder.OpenComponent<MatDivider>(73);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "class", "mat-layout-grid-cell mat-layout-grid-cell-span-12");
            // Shows the message for the key Pay stored after an email was rejected.
            if (!string.IsNullOrWhiteSpace(EmailError))
            {
                builder.OpenComponent<ErrorMessage>(77);
                builder.AddComponentParameter(78, "Title", Localizer[EmailError].Value);
                builder.CloseComponent();
            }
            builder.CloseElement();

            // The note's own email decides the layout: with none, the user types one into an
            // editable field; otherwise the loaded Email is shown read-only.
            if (string.IsNullOrWhiteSpace(Data?.SelectToken("email")?.Value<string>()))
            {
                builder.OpenElement(79, "div");
                builder.AddAttribute(80, "class", "mat-layout-grid-cell mat-layout-grid-cell-span-12 note-label");
                builder.OpenComponent<MatTextField<string>>(81);
                builder.AddComponentParameter(82, "HelperTextPersistent", true);
                builder.AddComponentParameter(83, "HelperText", Localizer[EmailError].Value);
                builder.AddComponentParameter(84, "Style", "width: 100%;");
                builder.AddComponentParameter(85, "Icon", "alternate_email");
                builder.AddComponentParameter(86, "Id", "email");
                builder.AddComponentParameter(87, "Label", "Email");
                builder.AddComponentParameter(88, "FullWidth", true);
                builder.AddComponentParameter(89, "autocomplete", "off");
                // Tapping the field opens the on-screen keyboard for the element whose id is
                // "email", the Id set just above.
                builder.AddComponentParameter(90, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => showKeyboard("email")));
                // Value, ValueChanged and ValueExpression together form the two-way binding, so
                // typed text lands in Email, which Pay then checks.
                builder.AddComponentParameter(91, "Value", Email);
                builder.AddComponentParameter(92, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => Email = value));
                builder.AddComponentParameter(93, "ValueExpression", (Expression<Func<string>>)(() => Email));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(94, "div");
                builder.AddAttribute(95, "class", "mat-layout-grid-cell mat-layout-grid-cell-span-4 note-label");
                builder.AddContent(96, Localizer["Email"].Value);
                builder.CloseElement();
                builder.OpenElement(98, "div");
                builder.AddAttribute(99, "class", "mat-layout-grid-cell mat-layout-grid-cell-span-8 note-value");
                // Email was copied from the note in OnInitializedAsync, so this shows the note's
                // own address.
                builder.AddContent(100, Email);
                builder.CloseElement();
            }

            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "mat-layout-grid-cell mat-layout-grid-cell-span-6 note-label");
            builder.OpenComponent<MatButton>(103);
            builder.AddComponentParameter(104, "Icon", "cancel");
            builder.AddComponentParameter(105, "Link", "/");
            builder.AddComponentParameter(106, "Class", "big-btn");
            builder.AddComponentParameter(107, "Style", "background: red; color: white");
            builder.AddAttribute(108, "ChildContent", new RenderFragment(content => content.AddContent(109, Localizer["BtnCancel"].Value)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(111, "div");
            builder.AddAttribute(112, "class", "mat-layout-grid-cell mat-layout-grid-cell-span-6 note-value");
            // Before any attempt, the pay button appears only when CanPay allows it. When
            // NotePaymentSuccess has a value here it can only be false, because true shows the
            // confirmation view instead, so this branch offers a retry that calls the same Pay
            // without checking CanPay again.
            if (!NotePaymentSuccess.HasValue)
            {
                if (CanPay())
                {
                    builder.OpenComponent<MatButton>(113);
                    builder.AddComponentParameter(114, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Pay));
                    builder.AddComponentParameter(115, "TrailingIcon", "payment");
                    builder.AddComponentParameter(116, "Class", "big-btn");
                    builder.AddComponentParameter(117, "Style", "background: green; color: white");
                    builder.AddAttribute(118, "ChildContent", new RenderFragment(content => content.AddContent(119, Localizer["BtnConfirmPay"].Value)));
                    builder.CloseComponent();
                }
            }
            else
            {
                builder.OpenComponent<MatButton>(120);
                builder.AddComponentParameter(121, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Pay));
                builder.AddComponentParameter(122, "TrailingIcon", "refresh");
                builder.AddComponentParameter(123, "Class", "big-btn");
                builder.AddComponentParameter(124, "Raised", true);
                builder.AddAttribute(125, "ChildContent", new RenderFragment(content => content.AddContent(126, Localizer["BtnRetryPay"].Value)));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Payable only in the READY or ERROR state with a positive amount. For example, stare
        /// "READY" with valoare 0 gives false, and any other stare gives false whatever the amount.
        /// </summary>
        protected bool CanPay()
        {
            if (Data?["stare"]?.ToString() == "READY" || Data?["stare"]?.ToString() == "ERROR")
            {
                return Value > 0;
            }
            return false;
        }

        /// <summary>
        /// Runs as an EventCallback bound to this component, so the component renders again once
        /// the handler finishes and picks up the new email error, success or failure state.
        /// </summary>
        protected async Task Pay()
        {
            // A second tap while a payment runs starts no second card transaction.
            if (PaymentInProgress)
            {
                return;
            }
            // A rejected email returns before the in-progress flag is set, so the user can correct
            // it and tap again.
            if (!IsValidEmail(Email))
            {
                EmailError = "ERROR_EMAIL";
                return;
            }
            EmailError = string.Empty;
            // Set before the first await, so a tap that arrives while the payment is awaited hits
            // the guard above.
            PaymentInProgress = true;

            await JS.InvokeVoidAsync("console.log", "Payment started");
            // Shows the progress indicator and hides the keyboard before the card payment starts;
            // both functions are called by name on the host page.
            await JS.InvokeVoidAsync("showProgress", "");
            await JS.InvokeVoidAsync("hideKeyboard", "");
            // The card payment is awaited in full before anything is reported or recorded.
            var response = await machineService.PayWithPOS(Value, VoucherNumber);
            // Serializes the whole response with camelCase property names and indentation, so the
            // report carries every field of the payment result.
            DefaultContractResolver? resolver = new()
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            };
            string jsonString = JsonConvert.SerializeObject(response, new JsonSerializerSettings { ContractResolver = resolver, Formatting = Newtonsoft.Json.Formatting.Indented });
            // Reports the payment with the email on both success and failure, and before the
            // page's own state changes.
            await ixridexService.PosPaymentCompleteV2(VoucherNumber, Email, jsonString);
            if (response.IsSuccess)
            {
                NotePaymentSuccess = true;
                NotePaymentData = response.data;
                logger.LogInformation($"Payment for {VoucherNumber} was completed.");
                await JS.InvokeVoidAsync("hideProgress", "");
            }
            else
            {
                // False makes the details view show the failure message and the retry button.
                NotePaymentSuccess = false;
                // Falls back to a fixed key when the response gives no message, so a failure with
                // a null message still leaves Error non-blank.
                Error = response.ErrorMessage ?? "ERROR_PAYMENT_FAILED";
                await JS.InvokeVoidAsync("hideProgress", "");
            }
            // Cleared only after the outcome is recorded, so another attempt can start only once
            // this one has fully finished.
            PaymentInProgress = false;
        }

        protected override async Task OnInitializedAsync()
        {
            // Starts with no payment attempt, so the details view and the first-time pay button
            // apply.
            NotePaymentSuccess = null;
            NoteDataView response = await ixridexService.GetNoteData(VoucherNumber);
            if (string.IsNullOrWhiteSpace(response.Error))
            {
                Data = response.CalculationNote;
                // The amount and email come from the note's "valoare" and "email" fields; missing
                // fields give 0 and an empty email.
                Value = Data?.SelectToken("valoare")?.Value<decimal>() ?? 0;
                Email = Data?.SelectToken("email")?.Value<string>() ?? string.Empty;
            }
            else
            {
                // The note fields stay at their defaults, and the details view shows only this
                // error.
                ErrorLoadingData = response.Error;
            }
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Opens the page's on-screen keyboard for the element matching InputSelector; the email
        /// field passes "email".
        /// </summary>
        protected async Task showKeyboard(String InputSelector)
        {
            await JS.InvokeVoidAsync("showKeyboard", InputSelector);
        }

        protected async Task hideKeyboard()
        {
            await JS.InvokeVoidAsync("hideKeyboard", "");
        }

        /// <summary>
        /// Accepts only text that MailAddress parses and whose parsed address equals the trimmed
        /// input. Text ending in a dot is rejected first, parse failures are caught and give false,
        /// and the final comparison rejects forms such as a display name with the address in angle
        /// brackets, where the parsed Address differs from the whole input.
        /// </summary>
        private static bool IsValidEmail(string email)
        {
            var trimmedEmail = email.Trim();

            if (trimmedEmail.EndsWith("."))
            {
                return false;
            }
            try
            {
                var addr = new MailAddress(email);
                return addr.Address == trimmedEmail;
            }
            catch
            {
                return false;
            }
        }
    }
}
