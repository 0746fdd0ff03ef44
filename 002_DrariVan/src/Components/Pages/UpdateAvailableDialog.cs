/*
 * Builds the body of a Radzen dialog that offers an app update, using hand-written render-tree
 * code. The three parameters choose the icon, the title, the optional texts and whether a dismiss
 * button appears. The update button runs StartUpdate, which sets _updating to disable both
 * buttons, then passes a Progress<double> to AppUpdateService so that each report updates
 * _progress and re-renders the button label as a percentage. A failure is shown as a notification.
 * In this code the dialog only closes itself through the dismiss button.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;
using Syrizo.Services;

namespace DrariVan.Components.Pages
{
    public class UpdateAvailableDialog : ComponentBase
    {
        /// <summary>
        /// CSS emitted as raw markup at the end of every render. It defines the three class names
        /// the elements below use.
        /// </summary>
        private const string DialogStyles = @"<style>
    .update-dialog {
        display: flex;
        flex-direction: column;
        align-items: center;
        text-align: center;
        gap: 4px;
        padding: 8px;
    }

    .update-dialog-icon {
        color: var(--rz-primary);
        margin-bottom: 4px;
    }

    .update-dialog-actions {
        width: 100%;
        margin-top: 16px;
    }
</style>";

        [Inject] private DialogService DialogService { get; set; } = default!;
        [Inject] private AppUpdateService AppUpdateService { get; set; } = default!;
        [Inject] private NotificationService NotificationService { get; set; } = default!;

        /// <summary>
        /// When true, the dismiss button is left out, a warning caption is added, and the icon and
        /// title change.
        /// </summary>
        [Parameter] public bool IsMandatory { get; set; }
        [Parameter] public string? VersionName { get; set; }
        [Parameter] public string? ReleaseNotes { get; set; }

        /// <summary>
        /// _updating blocks a second start and disables the buttons while a download runs.
        /// _progress holds the last reported fraction.
        /// </summary>
        private bool _updating = false;
        private double _progress = 0;

        /// <summary>
        /// Sequence numbers are fixed literals, so the renderer can match frames across renders.
        /// Conditional blocks keep their numbers whether or not they are emitted, so the numbers
        /// must stay unique and constant.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "update-dialog");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "update-dialog-icon");
            builder.OpenComponent<RadzenIcon>(4);
            builder.AddComponentParameter(5, "Icon", IsMandatory ? "priority_high" : "new_releases");
            builder.AddComponentParameter(6, "Style", "font-size:40px;");
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(7, "\r\n\r\n    ");

            builder.OpenComponent<RadzenText>(8);
            builder.AddComponentParameter(9, "TextStyle", TextStyle.H6);
            builder.AddComponentParameter(10, "Text", IsMandatory ? "Απαιτείται ενημέρωση" : "Νέα έκδοση διαθέσιμη");
            builder.CloseComponent();

            // Null, empty and whitespace-only names skip this line entirely. Release notes below
            // follow the same rule.
            if (!string.IsNullOrWhiteSpace(VersionName))
            {
                builder.OpenComponent<RadzenText>(11);
                builder.AddComponentParameter(12, "TextStyle", TextStyle.Body2);
                builder.AddComponentParameter(13, "Text", "Έκδοση " + VersionName);
                builder.CloseComponent();
            }

            if (!string.IsNullOrWhiteSpace(ReleaseNotes))
            {
                builder.OpenComponent<RadzenText>(14);
                builder.AddComponentParameter(15, "TextStyle", TextStyle.Body1);
                builder.AddComponentParameter(16, "Text", ReleaseNotes);
                // pre-line keeps the line breaks inside the release notes.
                builder.AddComponentParameter(17, "Style", "white-space:pre-line; margin-top:8px;");
                builder.CloseComponent();
            }

            if (IsMandatory)
            {
                builder.OpenComponent<RadzenText>(18);
                builder.AddComponentParameter(19, "TextStyle", TextStyle.Caption);
                builder.AddComponentParameter(20, "Text", "Αυτή η ενημέρωση είναι υποχρεωτική για να συνεχίσετε να χρησιμοποιείτε την εφαρμογή.");
                builder.AddComponentParameter(21, "Style", "margin-top:8px; color:var(--rz-warning);");
                builder.CloseComponent();
            }

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "update-dialog-actions");

            builder.OpenComponent<RadzenButton>(24);
            // P0 formats a 0–1 fraction as a whole percent, so 0.456 shows as about 46 % (spacing
            // depends on culture).
            builder.AddComponentParameter(25, "Text", _updating ? $"Λήψη... {_progress:P0}" : "Ενημέρωση τώρα");
            builder.AddComponentParameter(26, "Icon", "system_update");
            builder.AddComponentParameter(27, "ButtonStyle", ButtonStyle.Primary);
            builder.AddComponentParameter(28, "Disabled", _updating);
            // With this as receiver, the component re-renders after the handler completes.
            builder.AddComponentParameter(29, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, StartUpdate));
            builder.AddComponentParameter(30, "Style", "width:100%;");
            builder.CloseComponent();

            if (!IsMandatory)
            {
                builder.OpenComponent<RadzenButton>(31);
                builder.AddComponentParameter(32, "Text", "Αργότερα");
                builder.AddComponentParameter(33, "ButtonStyle", ButtonStyle.Light);
                builder.AddComponentParameter(34, "Variant", Variant.Text);
                builder.AddComponentParameter(35, "Disabled", _updating);
                // Closes the dialog with a null result, so whoever opened it sees no value.
                builder.AddComponentParameter(36, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => DialogService.Close(null)));
                builder.AddComponentParameter(37, "Style", "width:100%; margin-top:8px;");
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(38, "\r\n\r\n");
            builder.AddMarkupContent(39, DialogStyles);
        }

        private async Task StartUpdate()
        {
            // Guards against a second click that arrives before the re-render disables the button.
            if (_updating) return;
            _updating = true;
            // Renders the disabled state before the long await begins.
            StateHasChanged();

            // Progress<T> posts reports to the context captured at construction. InvokeAsync
            // routes the re-render through the renderer's dispatcher wherever the callback runs.
            var progress = new Progress<double>(p =>
            {
                _progress = p;
                InvokeAsync(StateHasChanged);
            });

            // A failed download or install is reported, and the dialog stays open.
            try
            {
                await AppUpdateService.DownloadAndInstallUpdateAsync(progress);
            }
            catch (Exception ex)
            {
                NotificationService.Notify(NotificationSeverity.Error, "Σφάλμα", ex.Message, duration: 3000);
            }
            // Reached after a success or a failure; the buttons become enabled again so the user
            // can retry or, when optional, dismiss.
            _updating = false;
            // Re-renders so the buttons become enabled again and the label returns to its idle
            // text.
            StateHasChanged();
        }
    }
}
