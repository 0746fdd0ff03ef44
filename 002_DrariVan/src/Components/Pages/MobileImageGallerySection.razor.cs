/*
 * Renders a collapsible photo section for one ProjectImageType: a header with a count badge, a
 * toolbar, and either an empty-state message or a horizontally sliding carousel. The capture,
 * upload and delete-all actions are not performed here; each is handed to the parent as a callback
 * tagged with ImageType. Carousel position lives in _current, which Prev, Next and the dots change
 * and which OnParametersSet clamps to MaxIndex whenever the parent passes new parameters. Clicking
 * a thumbnail opens ImageCarouselDialog through DialogService with a snapshot of the images and
 * the Sr and Ote values, while a context-menu event goes to OnContextMenu and briefly suppresses
 * the click that would otherwise open the dialog. The CSS for both the section and the dialog is
 * emitted by the component itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syrizo.Models;
using Radzen;
using Radzen.Blazor;

namespace DrariVan.Components.Pages;

public class MobileImageGallerySection : ComponentBase
{
    [Parameter] public string Title { get; set; } = "Φωτογραφίες";
    [Parameter] public string Icon { get; set; } = "photo_library";
    [Parameter] public ProjectImageType ImageType { get; set; }
    [Parameter] public IEnumerable<ProjectImage>? Images { get; set; }
    [Parameter] public EventCallback<ProjectImageType> OnCapture { get; set; }
    [Parameter] public EventCallback<ProjectImageType> OnDelete { get; set; }
    /// <summary>
    /// The tuple pairs the browser's file selection with this section's ImageType, so one parent
    /// handler can serve several sections.
    /// </summary>
    [Parameter] public EventCallback<(InputFileChangeEventArgs args, ProjectImageType type)> OnUpload { get; set; }
    /// <summary>
    /// Raised from the thumbnail's contextmenu event with the image under the pointer; the
    /// browser's own menu is suppressed by the preventDefault attribute set in RenderCarousel.
    /// </summary>
    [Parameter] public EventCallback<(MouseEventArgs args, ProjectImage image)> OnContextMenu { get; set; }

    /// <summary>
    /// These values and OnFiberProofSent are not used by the carousel itself; OpenLightbox forwards
    /// them unchanged to ImageCarouselDialog.
    /// </summary>
    [Parameter] public string Sr { get; set; } = "";
    [Parameter] public string OteUsername { get; set; } = "";
    [Parameter] public string OtePassword { get; set; } = "";
    [Parameter] public string OteContractor { get; set; } = "";
    [Parameter] public EventCallback<ProjectImage> OnFiberProofSent { get; set; }

    /// <summary>
    /// Assigned by the framework through injection before any handler can run, so null! only
    /// silences the nullable warning.
    /// </summary>
    [Inject] private DialogService DialogService { get; set; } = null!;

    private int imageWidth = 200;
    private int gap = 10;

    /// <summary>
    /// Fixed at 3 and never measured from the actual layout; MaxIndex, the counter text and the
    /// number of dots all derive from it.
    /// </summary>
    private int VisibleCount = 3;
    /// <summary>
    /// Last valid value of _current, so the final slide still shows VisibleCount items. E.g. 5
    /// images give Max(0, 5 − 3) = 2, so _current runs 0..2; 2 images give Max(0, −1) = 0, which
    /// disables both arrows.
    /// </summary>
    private int MaxIndex => Math.Max(0, (Images?.Count() ?? 0) - VisibleCount);

    /// <summary>
    /// Prev and Next clamp to 0..MaxIndex themselves, so the disabled attribute on the arrows is
    /// not the only guard.
    /// </summary>
    private void Prev() { if (_current > 0) _current--; }
    private void Next() { if (_current < MaxIndex) _current++; }
    /// <summary>
    /// GoTo does no clamping, but the dots only ever pass 0..MaxIndex.
    /// </summary>
    private void GoTo(int idx) => _current = idx;
    private int _current = 0;
    /// <summary>
    /// Set by HandleContextMenu and read by HandleImageClick, so the click that can follow a
    /// context-menu gesture does not also open the dialog.
    /// </summary>
    private bool _suppressNextClick;

    // -----------------------------
    // ΤΟΠΙΚΗ ΚΑΤΑΣΤΑΣΗ SLIDER & SWIPE
    // -----------------------------
    private bool isLightboxOpen = false;
    private int _lightboxCurrent = 0; // Διαφορετικό όνομα από το κεντρικό carousel
    private List<ProjectImage> _lightboxImages = new();

    // -----------------------------
    // ΕΜΦΑΝΙΣΗ
    // -----------------------------
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The fieldset starts collapsed; the header and body are passed as separate fragments, so
        // RenderHeader gets its own builder and restarts its sequence numbers at 0.
        builder.OpenComponent<RadzenFieldset>(0);
        builder.AddComponentParameter(1, "Style", "width:100%; margin-bottom:8px;");
        builder.AddComponentParameter(2, "AllowCollapse", true);
        builder.AddComponentParameter(3, "Collapsed", true);
        builder.AddComponentParameter(4, "HeaderTemplate", (RenderFragment)RenderHeader);
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)RenderContent);
        builder.CloseComponent();
        builder.AddMarkupContent(6, "\r\n\r\n");
        // The style block is written after the fieldset on every render of each instance. The
        // .fullscreen-lightbox-dialog rules used by OpenLightbox also live here, so the dialog's
        // layout depends on this markup being on the page.
        builder.AddMarkupContent(7, GalleryStyles);
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "d-inline-flex align-items-center align-middle gallery-header");

        builder.OpenComponent<RadzenIcon>(2);
        builder.AddComponentParameter(3, "Icon", Icon);
        builder.AddComponentParameter(4, "class", "me-1");
        builder.CloseComponent();

        builder.AddMarkupContent(5, "\r\n            ");

        builder.OpenElement(6, "b");
        builder.AddAttribute(7, "class", "gallery-header-title");
        builder.AddContent(8, Title);
        builder.CloseElement();

        // The badge is left out when there are no images, so an empty section shows no "0" count.
        if (Images != null && Images.Any())
        {
            builder.OpenElement(9, "span");
            builder.AddAttribute(10, "class", "img-badge");
            builder.AddContent(11, Images.Count());
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        // The toolbar, the empty state and the carousel share this builder, so they use separate
        // sequence ranges (0–25, 30–36, 40–89). New elements must keep them from overlapping.
        RenderToolbar(builder);

        // The toolbar is already rendered above, so capture and upload stay available when the
        // section is empty; the early return only skips the carousel.
        if (Images == null || !Images.Any())
        {
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "gallery-empty");
            builder.OpenComponent<RadzenIcon>(32);
            builder.AddComponentParameter(33, "Icon", "image_not_supported");
            builder.AddComponentParameter(34, "Style", "font-size:2rem; opacity:0.3;");
            builder.CloseComponent();
            builder.AddMarkupContent(35, "\r\n                ");
            builder.AddMarkupContent(36, "<span>Δεν υπάρχουν φωτογραφίες</span>");
            builder.CloseElement();
            return;
        }

        RenderCarousel(builder, Images);
    }

    private void RenderToolbar(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "gallery-toolbar");

        builder.OpenComponent<RadzenButton>(2);
        // Creating the callback with this as receiver makes the component re-render after the
        // parent's handler finishes; the parent receives only ImageType.
        builder.AddComponentParameter(3, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCapture.InvokeAsync(ImageType)));
        builder.AddComponentParameter(4, "Text", "Λήψη");
        builder.AddComponentParameter(5, "Icon", "photo_camera");
        builder.AddComponentParameter(6, "ButtonStyle", ButtonStyle.Primary);
        builder.AddComponentParameter(7, "Size", ButtonSize.Small);
        builder.CloseComponent();

        builder.AddMarkupContent(8, "\r\n            ");

        builder.OpenElement(9, "label");
        builder.AddAttribute(10, "class", "upload-btn");
        builder.OpenComponent<RadzenIcon>(11);
        builder.AddComponentParameter(12, "Icon", "add_photo_alternate");
        builder.CloseComponent();
        builder.AddMarkupContent(13, "\r\n                ");
        builder.AddMarkupContent(14, "<span>Ανέβασμα</span>\r\n                ");
        // The InputFile sits inside the label and the .upload-btn input rule hides it, so a click
        // on the styled label opens the file picker. multiple lets one change event carry several
        // files.
        builder.OpenComponent<InputFile>(15);
        builder.AddComponentParameter(16, "multiple", true);
        builder.AddComponentParameter(17, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, args => OnUpload.InvokeAsync((args, ImageType))));
        builder.AddComponentParameter(18, "accept", "image/png, image/jpeg, image/gif, image/heic");
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(19, "\r\n            ");

        builder.OpenComponent<RadzenButton>(20);
        builder.AddComponentParameter(21, "Text", "Διαγραφή όλων");
        builder.AddComponentParameter(22, "Icon", "delete");
        builder.AddComponentParameter(23, "ButtonStyle", ButtonStyle.Danger);
        builder.AddComponentParameter(24, "Size", ButtonSize.Small);
        // Deletion itself is left to the parent; this button only reports which ImageType to
        // clear.
        builder.AddComponentParameter(25, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDelete.InvokeAsync(ImageType)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderCarousel(RenderTreeBuilder builder, IEnumerable<ProjectImage> images)
    {
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "gallery-carousel");

        builder.OpenElement(42, "button");
        builder.AddAttribute(43, "class", "carousel-arrow left");
        builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Prev));
        // The disabled attribute is recomputed on every render from _current, so the arrow
        // re-enables as soon as Next or a dot moves away from 0.
        builder.AddAttribute(45, "disabled", _current == 0);
        builder.OpenComponent<RadzenIcon>(46);
        builder.AddComponentParameter(47, "Icon", "chevron_left");
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(48, "\r\n\r\n                ");

        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "carousel-track-wrapper");
        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "carousel-track");
        // The offset is one item width plus one gap per step, e.g. _current = 2 gives 2 × (200 +
        // 10) = 420px. imageWidth and gap mirror the .carousel-item-wrapper width and
        // .carousel-track gap in GalleryStyles; on narrow screens --carousel-item-width gives the
        // smaller item width, e.g. 2 × (140 + 10) = 300px.
        builder.AddAttribute(53, "style", $"transform: translateX(calc(-{_current} * (var(--carousel-item-width, {imageWidth}px) + {gap}px)))");

        // Counts items as they are enumerated so each thumbnail knows its index in Images.
        // OpenLightbox relies on that index matching the same position in its own ToList snapshot.
        var position = 0;
        foreach (var item in images)
        {
            // position is declared outside the loop, so the click lambda needs this per-iteration
            // copy. Capturing position directly would give every thumbnail the final count.
            var currentIndex = position;

            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "carousel-item-wrapper");
            builder.AddAttribute(56, "style", "cursor:pointer; position:relative;");
            // The click handler sits on the wrapper div, but the context-menu handler is on the
            // img inside it. Both reach HandleImageClick and HandleContextMenu, which coordinate
            // through _suppressNextClick.
            builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleImageClick(currentIndex)));

            builder.OpenElement(58, "img");
            builder.AddAttribute(59, "oncontextmenu", EventCallback.Factory.Create<MouseEventArgs>(this, args => HandleContextMenu(args, item)));
            builder.AddEventPreventDefaultAttribute(60, "oncontextmenu", true);
            // The src is whatever GetImageUrl yields for the image, and the img uses lazy loading,
            // so off-screen thumbnails in the track can defer their download.
            builder.AddAttribute(61, "src", item.GetImageUrl);
            builder.AddAttribute(62, "class", "carousel-img");
            builder.AddAttribute(63, "loading", "lazy");
            builder.AddAttribute(64, "alt", item.FileName);
            builder.CloseElement();

            // The badge is absolutely positioned inside the wrapper, which the inline
            // position:relative allows. The CSS gives it pointer-events:none, so clicks pass
            // through to the thumbnail.
            if (item.IsSentToFiberProof)
            {
                builder.OpenElement(65, "div");
                builder.AddAttribute(66, "class", "fiberproof-badge");
                // If FiberProofSentAt is null, the null-conditional yields null and the
                // concatenation leaves only the prefix text as the tooltip.
                builder.AddAttribute(67, "title", "Απεστάλη " + item.FiberProofSentAt?.ToString("dd/MM HH:mm"));
                builder.OpenComponent<RadzenIcon>(68);
                builder.AddComponentParameter(69, "Icon", "send");
                builder.AddComponentParameter(70, "Style", "font-size:14px;");
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
            position++;
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(71, "\r\n\r\n                ");

        builder.OpenElement(72, "button");
        builder.AddAttribute(73, "class", "carousel-arrow right");
        builder.AddAttribute(74, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Next));
        // Uses >= rather than == so the arrow stays disabled even in a render where _current has
        // not yet been clamped after the list shrank.
        builder.AddAttribute(75, "disabled", _current >= MaxIndex);
        builder.OpenComponent<RadzenIcon>(76);
        builder.AddComponentParameter(77, "Icon", "chevron_right");
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        var total = images.Count();

        builder.OpenElement(78, "div");
        builder.AddAttribute(79, "class", "carousel-counter");
        builder.AddContent(80, _current + 1);
        builder.AddMarkupContent(81, " – ");
        // Shows the range in view, capped at the total. E.g. 5 images with _current = 1 read "2 –
        // 4 / 5"; 2 images with _current = 0 read "1 – 2 / 2".
        builder.AddContent(82, Math.Min(_current + VisibleCount, total));
        builder.AddContent(83, " / ");
        builder.AddContent(84, total);
        builder.CloseElement();

        builder.OpenElement(85, "div");
        builder.AddAttribute(86, "class", "carousel-dots");
        // There is one dot per valid _current value, MaxIndex + 1 in all, e.g. 3 dots for 5
        // images. idx copies the loop variable because a for-loop variable is shared across
        // iterations and each lambda would otherwise see its final value.
        for (var page = 0; page <= MaxIndex; page++)
        {
            var idx = page;
            builder.OpenElement(87, "span");
            builder.AddAttribute(88, "class", "dot " + (_current == idx ? "active" : ""));
            builder.AddAttribute(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoTo(idx)));
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    private const string GalleryStyles = """
<style>
    .gallery-header {
        flex-wrap: nowrap;
        max-width: 100%;
        min-width: 0;
    }

    .gallery-header > .rzi,
    .gallery-header .rz-icon {
        flex-shrink: 0;
    }

    .gallery-header-title {
        min-width: 0;
        font-size: 0.82rem;
        white-space: nowrap;
        overflow: hidden;
        text-overflow: ellipsis;
    }

    .img-badge {
        background: var(--rz-primary);
        color: white;
        border-radius: 10px;
        font-size: 10px;
        padding: 1px 6px;
        margin-left: 6px;
        font-weight: 600;
        flex-shrink: 0;
    }

    .gallery-toolbar {
        display: flex;
        align-items: center;
        gap: 8px;
        margin-bottom: 12px;
        flex-wrap: wrap;
    }

    .upload-btn {
        display: inline-flex;
        align-items: center;
        gap: 4px;
        cursor: pointer;
        background: var(--rz-success);
        color: white;
        border-radius: 4px;
        padding: 4px 12px;
        font-size: 13px;
        font-weight: 500;
        transition: opacity 0.2s;
    }

        .upload-btn:hover {
            opacity: 0.85;
        }

        .upload-btn input {
            display: none;
        }

    .gallery-empty {
        display: flex;
        flex-direction: column;
        align-items: center;
        gap: 8px;
        padding: 24px;
        color: #999;
        font-size: 13px;
    }

    .gallery-carousel {
        display: flex;
        align-items: center;
        gap: 8px;
        position: relative;
        overflow: hidden;
    }

    .carousel-track-wrapper {
        flex: 1;
        overflow: hidden;
        border-radius: 8px;
    }

    .carousel-track {
        display: flex;
        gap: 10px;
        transition: transform 0.35s cubic-bezier(.4,0,.2,1);
        will-change: transform;
    }

    .carousel-item-wrapper {
        flex-shrink: 0;
        width: 200px;
        border-radius: 8px;
        overflow: hidden;
        background: #f0f0f0;
        box-shadow: 0 2px 8px rgba(0,0,0,0.12);
        transition: transform 0.2s, box-shadow 0.2s;
        display: flex;
        align-items: center;
        justify-content: center;
    }

        .carousel-item-wrapper:hover {
            transform: scale(1.03);
            box-shadow: 0 6px 20px rgba(0,0,0,0.2);
        }

    .carousel-img {
        width: 200px;
        height: auto;
        display: block;
    }

    .carousel-arrow {
        background: white;
        border: 1px solid #ddd;
        border-radius: 50%;
        width: 38px;
        height: 38px;
        display: flex;
        align-items: center;
        justify-content: center;
        cursor: pointer;
        box-shadow: 0 2px 6px rgba(0,0,0,0.12);
        transition: all 0.2s;
        flex-shrink: 0;
        z-index: 2;
    }

        .carousel-arrow:hover:not(:disabled) {
            background: var(--rz-primary);
            color: white;
            border-color: var(--rz-primary);
            transform: scale(1.08);
        }

        .carousel-arrow:disabled {
            opacity: 0.3;
            cursor: default;
        }

    .carousel-counter {
        text-align: center;
        font-size: 12px;
        color: #888;
        margin-top: 8px;
    }

    .carousel-dots {
        display: flex;
        justify-content: center;
        gap: 6px;
        margin-top: 8px;
        flex-wrap: wrap;
    }

    .dot {
        width: 8px;
        height: 8px;
        border-radius: 50%;
        background: #ddd;
        cursor: pointer;
        transition: background 0.2s, transform 0.2s;
    }

        .dot.active {
            background: var(--rz-primary);
            transform: scale(1.3);
        }

    @media (max-width: 600px) {
        .carousel-track {
            --carousel-item-width: 140px;
        }

        .carousel-item-wrapper {
            width: 140px;
        }

        .carousel-img {
            width: 140px;
        }
    }

    /* 1. Ακυρώνουμε το default styling του Radzen Dialog */
    .fullscreen-lightbox-dialog {
        border-radius: 0 !important;
        background: rgba(0, 0, 0, 0.95) !important; /* Το μαύρο φόντο μπαίνει απευθείας στο dialog */
    }

    /* 2. Σβήνουμε το κενό γύρω από τις φωτογραφίες */
    .fullscreen-lightbox-dialog .rz-dialog-content {
        padding: 0 !important;
        margin: 0 !important;
        width: 100vw !important;
        height: 100vh !important;
        display: flex;
        align-items: center;
        justify-content: center;
        overflow: hidden !important;
        background: transparent !important;
    }

    /* --- Ο υπόλοιπος κώδικάς σου παραμένει ίδιος --- */
    .lightbox-content {
        position: relative;
        display: flex;
        align-items: center;
        justify-content: center;
        width: 100%;
        height: 100%;
    }

    .lightbox-main-img {
        max-width: 95vw;
        max-height: 85vh;
        object-fit: contain;
        border-radius: 8px;
        box-shadow: 0 4px 20px rgba(0,0,0,0.8);
        user-select: none;
    }

    .fiberproof-badge {
        position: absolute;
        bottom: 5px;
        right: 5px;
        background: rgba(25, 118, 210, 0.88);
        color: white;
        border-radius: 50%;
        width: 26px;
        height: 26px;
        display: flex;
        align-items: center;
        justify-content: center;
        box-shadow: 0 2px 6px rgba(0,0,0,0.35);
        pointer-events: none;
    }
</style>
""";

    // -----------------------------
    // ΛΟΓΙΚΗ LIGHTBOX / SWIPE
    // -----------------------------
    protected override void OnParametersSet()
    {
        // A parameter update from the parent keeps the carousel where it is, moved back only as
        // far as needed to keep _current within MaxIndex when the list shrinks.
        _current = Math.Min(_current, MaxIndex);
    }

    /// <summary>
    /// Awaits the dialog through DialogService and discards its result; nothing in this component
    /// changes when the dialog closes.
    /// </summary>
    private async Task OpenLightbox(int index)
    {
        // Μεταφέρουμε τις φωτογραφίες στη νέα dialog
        var images = Images?.ToList() ?? new List<ProjectImage>();
        // An empty snapshot means no dialog is opened. This can happen if Images changed between
        // the render and the click.
        if (!images.Any()) return;

        // The keys are applied by name as component parameters of ImageCarouselDialog, so renaming
        // a parameter there requires the same change here. CurrentIndex is the thumbnail's
        // position, which indexes into the same ordered snapshot passed as Images.
        var dialogParameters = new Dictionary<string, object>
        {
            { "Images", images },
            { "CurrentIndex", index },
            { "Sr", Sr },
            { "OteUsername", OteUsername },
            { "OtePassword", OtePassword },
            { "OteContractor", OteContractor },
            { "OnFiberProofSent", EventCallback.Factory.Create<ProjectImage>(this, OnFiberProofSent) }
        };

        // Width and Height fill the viewport. The CssClass links the dialog to the
        // .fullscreen-lightbox-dialog rules in GalleryStyles, which strip the default padding and
        // set the dark background.
        var options = new DialogOptions
        {
            ShowTitle = false,
            ShowClose = false,
            CloseDialogOnOverlayClick = true,
            Draggable = false,
            Resizable = false,
            Width = "100vw",
            Height = "100vh",
            CssClass = "fullscreen-lightbox-dialog", // Σύστημα κλάσης για να καθαρίσουμε το margin
            Style = "margin:0; padding:0; border:none; box-shadow:none; max-width:none; overflow:hidden;"
        };

        await DialogService.OpenAsync<ImageCarouselDialog>("", dialogParameters, options);
    }

    private void CloseLightbox()
    {
        isLightboxOpen = false;
    }

    private void NextLightboxImage()
    {
        // For a non-empty list this keeps _lightboxCurrent within 0..Count − 1; e.g. with 4
        // images, 3 advances to 0.
        if (_lightboxCurrent < _lightboxImages.Count - 1)
            _lightboxCurrent++;
        else
            _lightboxCurrent = 0; // Κυκλική επιστροφή στη πρώτη αν πατήσει επόμενο στην τελευταία
    }

    private void PrevLightboxImage()
    {
        // With 4 images, 0 steps back to 3.
        if (_lightboxCurrent > 0)
            _lightboxCurrent--;
        else
            _lightboxCurrent = _lightboxImages.Count - 1; // Κυκλική επιστροφή στην τελευταία
    }

    // -----------------------------
    // HANDLERS ΓΙΑ ΚΛΙΚ ΚΑΙ RIGHT CLICK
    // -----------------------------
    private async Task HandleImageClick(int index)
    {
        // The first click after a context-menu event is swallowed and clears the flag itself, so
        // only that one click is lost, not every click in the delay window.
        if (_suppressNextClick)
        {
            _suppressNextClick = false;
            return;
        }

        await OpenLightbox(index);
    }

    private async Task HandleContextMenu(MouseEventArgs args, ProjectImage item)
    {
        // The flag is raised before awaiting the parent, so a click that arrives while the
        // parent's handler is still running is also suppressed.
        _suppressNextClick = true;

        // γυρνάει στο parent μέσω Tuple
        await OnContextMenu.InvokeAsync((args, item));

        // After 600 ms the flag is cleared even if no click came, so a later ordinary tap opens
        // the dialog again. If a click already cleared it, this reset changes nothing.
        await Task.Delay(600);
        _suppressNextClick = false;
    }
}
