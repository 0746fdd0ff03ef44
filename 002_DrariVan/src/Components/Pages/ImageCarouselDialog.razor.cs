/*
 * Shows a full-screen image viewer over a list of project images, with wrap-around previous/next
 * navigation, a counter, and a button that uploads the current image through OteService. Each
 * render reads the image at CurrentIndex, so Images must be non-empty and CurrentIndex must stay
 * in range. A JavaScript pinchZoom helper is tied to the main image element: it is initialised
 * after the first render, reset on every navigation and destroyed when the component is disposed.
 * An upload sets a busy flag, which disables the send button until the upload ends. A successful
 * upload raises OnFiberProofSent with the image that was current when the upload started.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syrizo.Models;
using Syrizo.Services;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrariVan.Components.Pages
{
    public class ImageCarouselDialog : ComponentBase, IAsyncDisposable
    {
        [Inject] private OteAutomationService OteService { get; set; } = null!;
        [Inject] private IJSRuntime JS { get; set; } = null!;
        [Inject] private DialogService DialogService { get; set; } = null!;
        [Inject] private NotificationService NotificationService { get; set; } = null!;

        /// <summary>
        /// The parent supplies the list, and it must hold at least one image, because rendering
        /// reads Images[CurrentIndex] without a bounds check.
        /// </summary>
        [Parameter] public List<ProjectImage> Images { get; set; } = [];
        /// <summary>
        /// This is the start position set by the caller. NextAsync and PrevAsync overwrite it while
        /// the dialog is open, and they keep it between 0 and Images.Count - 1.
        /// </summary>
        [Parameter] public int CurrentIndex { get; set; }
        [Parameter] public string Sr { get; set; } = "";
        [Parameter] public string OteUsername { get; set; } = "";
        [Parameter] public string OtePassword { get; set; } = "";
        [Parameter] public string OteContractor { get; set; } = "";
        /// <summary>
        /// The parent receives the uploaded image here and can mark it as sent. This component
        /// never sets IsSentToFiberProof itself.
        /// </summary>
        [Parameter] public EventCallback<ProjectImage> OnFiberProofSent { get; set; }

        /// <summary>
        /// This indexes the list directly, so an empty list or an out-of-range index throws while
        /// rendering.
        /// </summary>
        private ProjectImage CurrentImage => Images[CurrentIndex];

        /// <summary>
        /// True while an upload is running. It disables the send button, switches the send button's
        /// icon to an hourglass, and makes repeated clicks return early.
        /// </summary>
        private bool _sending = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "lightbox-content");
            // A click on the backdrop outside the controls closes the dialog. The controls below
            // stop propagation so that clicks on them do not also close it.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));

            builder.OpenElement(3, "button");
            builder.AddAttribute(4, "class", "lightbox-btn close-btn");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            // Without stopping propagation, this click would also reach the backdrop handler, and
            // Close would run twice.
            builder.AddEventStopPropagationAttribute(24, "onclick", true);
            builder.AddAttribute(6, "title", "Κλείσιμο");
            builder.OpenComponent<RadzenIcon>(7);
            builder.AddComponentParameter(8, "Icon", "close");
            builder.CloseComponent();
            builder.CloseElement();

            // The upload button appears only when the service reports the feature as enabled and a
            // username was passed in.
            if (OteService.IsAccessibilityEnabled() && !string.IsNullOrEmpty(OteUsername))
            {
                builder.OpenElement(9, "button");
                builder.AddAttribute(10, "class", "lightbox-btn fiberproof-btn " + (CurrentImage.IsSentToFiberProof ? "fiberproof-sent" : ""));
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SendToFiberProof));
                builder.AddEventStopPropagationAttribute(12, "onclick", true);
                builder.AddAttribute(13, "disabled", _sending);
                // For a sent image, the tooltip shows the send time as day/month and 24-hour time.
                // For example, 5 March 14:07 gives "05/03 14:07". A null time leaves only the
                // prefix.
                builder.AddAttribute(14, "title", CurrentImage.IsSentToFiberProof
                    ? "Απεστάλη " + CurrentImage.FiberProofSentAt?.ToString("dd/MM HH:mm")
                    : "Αποστολή στο FiberProof");
                builder.OpenComponent<RadzenIcon>(15);
                builder.AddComponentParameter(16, "Icon", _sending ? "hourglass_empty" : CurrentImage.IsSentToFiberProof ? "check" : "send");
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(17, "button");
            builder.AddAttribute(18, "class", "lightbox-btn nav-btn prev-btn");
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrevAsync));
            builder.AddEventStopPropagationAttribute(20, "onclick", true);
            // With one image, navigating would land back on the same index, so both arrows are
            // disabled.
            builder.AddAttribute(21, "disabled", Images.Count <= 1);
            builder.OpenComponent<RadzenIcon>(22);
            builder.AddComponentParameter(23, "Icon", "chevron_left");
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(25, "img");
            // The JavaScript calls in this class find the image by this id, so it must match the
            // string passed to pinchZoom.
            builder.AddAttribute(26, "id", "lightbox-main-img");
            builder.AddAttribute(27, "src", CurrentImage.GetImageUrl);
            builder.AddAttribute(28, "class", "lightbox-main-img");
            // Stopping propagation here lets the user click or pinch the image without the dialog
            // closing.
            builder.AddEventStopPropagationAttribute(29, "onclick", true);
            builder.CloseElement();

            builder.OpenElement(31, "button");
            builder.AddAttribute(32, "class", "lightbox-btn nav-btn next-btn");
            builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextAsync));
            builder.AddEventStopPropagationAttribute(34, "onclick", true);
            builder.AddAttribute(35, "disabled", Images.Count <= 1);
            builder.OpenComponent<RadzenIcon>(36);
            builder.AddComponentParameter(37, "Icon", "chevron_right");
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "lightbox-counter");
            builder.AddEventStopPropagationAttribute(41, "onclick", true);
            // The counter is one-based, so index 0 of 4 reads "1 / 4".
            builder.AddContent(42, CurrentIndex + 1);
            builder.AddContent(43, " / ");
            builder.AddContent(44, Images.Count);
            if (CurrentImage.IsSentToFiberProof)
            {
                builder.OpenElement(45, "span");
                builder.AddAttribute(46, "class", "sent-badge");
                builder.OpenComponent<RadzenIcon>(47);
                builder.AddComponentParameter(48, "Icon", "send");
                builder.AddComponentParameter(49, "Style", "font-size:13px; vertical-align:middle;");
                builder.CloseComponent();
                builder.AddMarkupContent(50, " FiberProof ");
                builder.AddContent(51, CurrentImage.FiberProofSentAt?.ToString("dd/MM HH:mm"));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // The styles are emitted inline with the markup, so they apply wherever the dialog is
            // opened.
            builder.AddMarkupContent(53, """
<style>
    .lightbox-content {
        position: relative;
        display: flex;
        align-items: center;
        justify-content: center;
        width: 100vw;
        height: 100vh;
    }

    .lightbox-main-img {
        max-width: 95vw;
        max-height: 85vh;
        object-fit: contain;
        border-radius: 8px;
        box-shadow: 0 4px 20px rgba(0,0,0,0.8);
        user-select: none;
        touch-action: none;
    }

    .lightbox-btn {
        background: rgba(0, 0, 0, 0.5);
        color: white;
        border: none;
        border-radius: 50%;
        display: flex;
        align-items: center;
        justify-content: center;
        cursor: pointer;
        transition: all 0.3s ease;
        position: absolute;
        z-index: 10;
    }

        .lightbox-btn:hover {
            background: var(--rz-primary);
            transform: scale(1.1);
        }

        .lightbox-btn .rz-icon {
            font-size: 28px;
            margin: 0;
        }

        .lightbox-btn:disabled {
            opacity: 0.5;
            cursor: default;
        }

    .nav-btn {
        width: 60px;
        height: 60px;
    }

    .prev-btn {
        left: 20px;
    }

    .next-btn {
        right: 20px;
    }

    .close-btn {
        top: 20px;
        right: 20px;
        width: 50px;
        height: 50px;
    }

        .close-btn:hover {
            background: rgba(255, 0, 0, 0.8);
        }

    .fiberproof-btn {
        top: 20px;
        left: 20px;
        width: 50px;
        height: 50px;
    }

        .fiberproof-btn:hover {
            background: rgba(25, 118, 210, 0.9);
        }

        .fiberproof-btn.fiberproof-sent {
            background: rgba(46, 125, 50, 0.75);
        }

            .fiberproof-btn.fiberproof-sent:hover {
                background: rgba(46, 125, 50, 0.95);
            }

    .lightbox-counter {
        position: absolute;
        bottom: 30px;
        color: white;
        font-size: 18px;
        font-weight: bold;
        background: rgba(0,0,0,0.6);
        padding: 6px 16px;
        border-radius: 20px;
        display: flex;
        align-items: center;
        gap: 10px;
    }

    .sent-badge {
        font-size: 12px;
        font-weight: normal;
        background: rgba(46, 125, 50, 0.8);
        padding: 2px 8px;
        border-radius: 10px;
    }

    @media (max-width: 600px) {
        .nav-btn {
            width: 45px;
            height: 45px;
        }

        .prev-btn {
            left: 10px;
        }

        .next-btn {
            right: 10px;
        }

        .close-btn {
            top: 15px;
            right: 15px;
            width: 40px;
            height: 40px;
        }

        .fiberproof-btn {
            top: 15px;
            left: 15px;
            width: 40px;
            height: 40px;
        }
    }
</style>
""");
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // The img element exists in the DOM only after the first render, so initialising
            // earlier would find no element.
            if (firstRender)
            {
                await JS.InvokeVoidAsync("pinchZoom.init", "lightbox-main-img");
            }
        }

        private void Close()
        {
            DialogService.Close();
        }

        private async Task NextAsync()
        {
            // This wraps forward. With 3 images, index 2 goes to 0, and index 0 goes to 1.
            CurrentIndex = (CurrentIndex < Images.Count - 1) ? CurrentIndex + 1 : 0;
            // The zoom is reset before the re-render, so the next image does not inherit the
            // previous image's pan and scale.
            await JS.InvokeVoidAsync("pinchZoom.reset", "lightbox-main-img");
            StateHasChanged();
        }

        private async Task PrevAsync()
        {
            // This wraps backward. With 3 images, index 0 goes to 2.
            CurrentIndex = (CurrentIndex > 0) ? CurrentIndex - 1 : (Images.Count - 1);
            await JS.InvokeVoidAsync("pinchZoom.reset", "lightbox-main-img");
            StateHasChanged();
        }

        private async Task SendToFiberProof()
        {
            // This guards against a second click that arrives before the disabled state has
            // rendered.
            if (_sending) return;
            _sending = true;
            // Re-rendering immediately shows the disabled button and the hourglass icon while the
            // upload runs.
            StateHasChanged();

            try
            {
                // The image is captured before the await. The arrows stay active during the
                // upload, so the callback must still report the image that was actually uploaded.
                var image = CurrentImage;

                bool success = await OteService.StartSingleImageUploadAsync(
                    OteUsername, OtePassword, Sr, OteContractor, image.GetImageUrl,
                    image.Latitude, image.Longitude);

                // A false result ends the upload without a notification and without calling the
                // parent.
                if (success)
                {
                    await OnFiberProofSent.InvokeAsync(image);
                }
            }
            catch (Exception ex)
            {
                // An exception from the upload is shown to the user as a three-second error
                // notification instead of being thrown to the renderer.
                NotificationService.Notify(NotificationSeverity.Error, "Σφάλμα", ex.Message, duration: 3000);
            }
            finally
            {
                // The busy flag is cleared in both the success and the failure path, so the button
                // never stays disabled after an upload ends.
                _sending = false;
                StateHasChanged();
            }
        }

        public async ValueTask DisposeAsync()
        {
            // If the circuit has already disconnected, the JavaScript call cannot run, so that
            // exception is ignored during disposal.
            try
            {
                await JS.InvokeVoidAsync("pinchZoom.destroy", "lightbox-main-img");
            }
            catch (JSDisconnectedException) { }
        }
    }
}
