/*
 * Lets the user pick several labels from a filterable list and returns the choice to whoever
 * opened it through DialogService. The list box writes each change back into SelectedLabels. Save
 * closes the dialog with a list copied from that selection, and Cancel closes it with null. The
 * caller can therefore tell a cancelled dialog (null) from a confirmed empty selection (an empty
 * list).
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syrizo.Models;
using Syrizo.Services;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DrariVan.Components.Pages
{
    [Route("/labelsselect")]
    public class LabelSelectPage : ComponentBase
    {
        [Inject] private DialogService DialogService { get; set; }
        [Parameter] public IEnumerable<Label> Labels { get; set; }
        [Parameter] public IEnumerable<Label> SelectedLabels { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenCard>(0);
            builder.AddAttribute(1, "ChildContent", new RenderFragment(card =>
            {
                // The list box needs this expression together with Value and ValueChanged to bind
                // the selection. It points at the same property that ValueChanged updates.
                Expression<Func<IEnumerable<Label>>> valueExpression = () => SelectedLabels;

                card.OpenComponent<RadzenListBox<IEnumerable<Label>>>(2);
                card.AddComponentParameter(3, "AllowClear", false);
                // Filtering matches the typed text against each label's Name, ignoring letter
                // case.
                card.AddComponentParameter(4, "AllowFiltering", true);
                card.AddComponentParameter(5, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
                card.AddComponentParameter(6, "Style", "height:500px; width:100%;");
                card.AddComponentParameter(7, "Data", Labels);
                card.AddComponentParameter(8, "TextProperty", "Name");
                card.AddComponentParameter(9, "Multiple", true);
                card.AddComponentParameter(10, "Value", SelectedLabels);
                // Each selection change replaces SelectedLabels, so SaveLabels reads the latest
                // choice without querying the list box.
                card.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<IEnumerable<Label>>(this, value => SelectedLabels = value));
                card.AddComponentParameter(12, "ValueExpression", valueExpression);
                card.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenRow>(14);
            builder.AddComponentParameter(15, "Style", "margin-top:10px;");
            builder.AddAttribute(16, "ChildContent", new RenderFragment(row =>
            {
                row.OpenComponent<RadzenButton>(17);
                row.AddComponentParameter(18, "Text", "Αποθήκευση");
                row.AddComponentParameter(19, "Icon", "save");
                row.AddComponentParameter(20, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, SaveLabels));
                row.CloseComponent();

                row.OpenComponent<RadzenButton>(22);
                row.AddComponentParameter(23, "Text", "Ακύρωση");
                row.AddComponentParameter(24, "Icon", "cancel");
                row.AddComponentParameter(25, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                row.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
        }
        private void SaveLabels()
        {
            // If no selection was ever made, SelectedLabels may still be null. In that case the
            // result is an empty list, so that null remains reserved for Cancel.
            if (SelectedLabels == null)
            {
                DialogService.Close(new List<Label>());
            }
            else
            {
                // ToList returns a concrete list as the result instead of the list box's
                // enumerable.
                DialogService.Close(SelectedLabels.ToList());
            }
        }

        private void Cancel()
        {
            // A null result signals that the user dismissed the dialog without saving.
            DialogService.Close(null);
        }
    }
}
