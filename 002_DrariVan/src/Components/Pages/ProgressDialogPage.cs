/*
 * Shows the upload progress service's current message in bold above an indeterminate circular
 * spinner, centered in a stack, and re-renders whenever the service raises its change event. The
 * handler is attached at initialization and detached on disposal.
 */
using System;
using System.Text.Json;
using System.Net.Http;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DrariVan.Services;
using Radzen;
using Radzen.Blazor;

namespace DrariVan.Components.Pages
{
    public class ProgressDialogPage : ComponentBase, IDisposable
    {
        [Inject] UploadProgressService ProgressService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddComponentParameter(1, "AlignItems", AlignItems.Center);
            // The label re-reads ProgressService.Message on each render, so it shows the latest
            // message after every change notification.
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<RadzenLabel>(3);
                content.AddComponentParameter(4, "Text", ProgressService.Message);
                content.AddComponentParameter(5, "Style", "font-weight: bold; font-size: 16px;");
                content.CloseComponent();
                content.AddMarkupContent(6, "\r\n\r\n    ");
                content.OpenComponent<RadzenProgressBarCircular>(7);
                content.AddComponentParameter(8, "ShowValue", false);
                content.AddComponentParameter(9, "Mode", ProgressBarMode.Indeterminate);
                content.AddComponentParameter(10, "AriaLabel", "Loading progress");
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            ProgressService.OnChange += OnProgressChanged;
        }

        private void OnProgressChanged()
        {
            // InvokeAsync moves StateHasChanged onto the renderer's dispatcher; calling it
            // directly from an event fired elsewhere would throw.
            InvokeAsync(StateHasChanged);
        }

        public void Dispose()
        {
            // Removes the delegate added in OnInitialized, so the service no longer keeps or calls
            // this discarded component.
            ProgressService.OnChange -= OnProgressChanged;
        }
    }
}
