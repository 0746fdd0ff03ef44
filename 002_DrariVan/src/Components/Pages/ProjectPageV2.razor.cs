using Microsoft.AspNetCore.Components;
using Syrizo.Models;
using DrariVan.Services;
using Radzen;
using Radzen.Blazor;

namespace DrariVan.Components.Pages
{
    [Route("/project/edit/v2/{ProjectId:int}/{UserRole}")]
    public partial class ProjectPageV2 : ComponentBase, IDisposable
    {

        private bool showWaitDialog = false;
        private bool uploadingImage = false;
        private RadzenDataList<Syrizo.Models.ProjectFloor> floorsDatalist;
        private ElementReference textAreaRef;
        private bool _oteSending = false;
        private readonly bool _isDebug =
        #if DEBUG
                    true;
        #else
                    false;
        #endif
    }
}
