using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;
using Radzen.Blazor;

namespace DrariVan.Components.Dialogs
{
    /// <summary>
    /// Dialog body shown while a photo is taken and sent; whoever opened it closes it.
    /// </summary>
    public class WaitDialog : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddComponentParameter(1, "AlignItems", AlignItems.Center);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<RadzenLabel>(3);
                content.AddComponentParameter(4, "Text", "Παρακαλώ περιμένετε...");
                content.CloseComponent();
                content.OpenComponent<RadzenProgressBarCircular>(5);
                content.AddComponentParameter(6, "ShowValue", false);
                content.AddComponentParameter(7, "Mode", ProgressBarMode.Indeterminate);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
