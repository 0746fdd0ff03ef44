using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DrariVan.Services;
using Radzen;
using Radzen.Blazor;

namespace DrariVan.Components.Dialogs
{
    /// <summary>
    /// The FiberProof credentials. Save stores them and closes with true; cancel closes with
    /// false.
    /// </summary>
    public class OteSettingsDialog : ComponentBase
    {
        [Inject] private OteSettingsService OteSettings { get; set; } = null!;
        [Inject] private DialogService DialogService { get; set; } = null!;

        private string _username = "";
        private string _password = "";

        protected override async Task OnInitializedAsync()
        {
            (_username, _password) = await OteSettings.LoadAsync();
        }

        private async Task Save()
        {
            await OteSettings.SaveAsync(_username, _password);
            DialogService.Close(true);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenFormField>(0);
                stack.AddComponentParameter(1, "Text", "Όνομα χρήστη");
                stack.AddAttribute(2, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<RadzenTextBox>(0);
                    field.AddComponentParameter(1, "Value", _username);
                    field.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _username = value));
                    field.AddComponentParameter(3, "ValueExpression", (Expression<Func<string>>)(() => _username));
                    field.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<RadzenFormField>(3);
                stack.AddComponentParameter(4, "Text", "Κωδικός");
                stack.AddAttribute(5, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<RadzenPassword>(0);
                    field.AddComponentParameter(1, "Value", _password);
                    field.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _password = value));
                    field.AddComponentParameter(3, "ValueExpression", (Expression<Func<string>>)(() => _password));
                    field.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<RadzenButton>(6);
                stack.AddComponentParameter(7, "Text", "Αποθήκευση");
                stack.AddComponentParameter(8, "Icon", "save");
                stack.AddComponentParameter(9, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
                stack.CloseComponent();

                stack.OpenComponent<RadzenButton>(10);
                stack.AddComponentParameter(11, "Text", "Ακύρωση");
                stack.AddComponentParameter(12, "ButtonStyle", ButtonStyle.Light);
                stack.AddComponentParameter(13, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => DialogService.Close(false)));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
