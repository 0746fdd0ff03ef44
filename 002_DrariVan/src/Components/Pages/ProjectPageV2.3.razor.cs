/*
 * Code-behind part of a Blazor project page that manages a project's images, floors and labels and
 * saves changes through SyrizoApi. Images come from an InputFile event and are posted one at a
 * time while a progress dialog stays open. Single images can be handed to OteService for automated
 * FiberProof sending, using credentials that the settings dialog loads into two fields. Each new
 * floor gets a change handler that saves the whole project whenever that floor changes, while
 * label edits and image deletions call the API and then reload the project through
 * RefreshProjectAsync. On first render the page registers itself with JavaScript, so a back press
 * commits pending input, saves the project and navigates home.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net.Http.Json;
using System.Reflection.Metadata;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.JSInterop;
using Syrizo.Models;
using SyrizoCore.Models;
using DrariVan.Services;
using Radzen;
using Radzen.Blazor;

namespace DrariVan.Components.Pages
{
    public partial class ProjectPageV2 : ComponentBase, IDisposable
    {




        [Inject]
        Syrizo.Services.OteAutomationService OteService { get; set; }

        [Inject]
        UploadProgressService ProgressService { get; set; }





        
        string _newCommentText = string.Empty;

        // Credentials για αυτοματοποιημένη λήψη (αποθηκεύονται τοπικά)
        private string _oteUsername = "";
        private string _otePassword = "";

        /// <summary>
        /// Pairs an action name with the image it applies to.
        /// </summary>
        record ImageMenuAction(string Action, ProjectImage Image);

        #region Handle Images

        /// <summary>
        /// Starts the FiberProof automation for one image, then records the send both on the server
        /// and on the in-memory image, so the page shows the new state without a reload.
        /// </summary>
        private async Task SendImageToFiberProof(ProjectImage image)
        {
            // Both credentials must have been loaded through OpenOteSettings; if either is blank
            // the user is warned and no service call is made.
            if (string.IsNullOrWhiteSpace(_oteUsername) || string.IsNullOrWhiteSpace(_otePassword))
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Warning,
                    Summary  = "FiberProof",
                    Detail   = "Συμπληρώστε στοιχεία σύνδεσης στις Ρυθμίσεις FiberProof.",
                    Duration = 3000
                });
                return;
            }

            try
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Info,
                    Summary  = "FiberProof",
                    Detail   = $"Λήψη φωτογραφίας {image.FileName}...",
                    Duration = 3000
                });

                // The constructor name falls back to an empty string when the project has no
                // Constructor, so a missing constructor never stops the call.
                bool success = await OteService.StartSingleImageUploadAsync(
                    _oteUsername, _otePassword,
                    Project.SR, Project.Constructor?.Name ?? "",
                    image.GetImageUrl,
                    image.Latitude, image.Longitude);

                // Only a true result marks the image as sent; false leaves the image unmarked and
                // shows the error notification instead.
                if (success)
                {
                    // The server is updated first, so if this call throws, the local flags below
                    // stay unchanged and the catch reports the message.
                    await SyrizoApi.MarkImageAsFiberProofSent(image.ID);
                    image.IsSentToFiberProof = true;
                    image.FiberProofSentAt   = DateTime.Now;

                    await InvokeAsync(StateHasChanged);

                    NotificationService.Notify(new NotificationMessage
                    {
                        Severity = NotificationSeverity.Success,
                        Summary  = "FiberProof",
                        Detail   = "Ο αυτοματισμός ξεκίνησε — παρακολούθησε το κινητό.",
                        Duration = 3000
                    });
                }
                else
                {
                    NotificationService.Notify(new NotificationMessage
                    {
                        Severity = NotificationSeverity.Error,
                        Summary  = "FiberProof",
                        Detail   = "Αποτυχία εκκίνησης. Ελέγξτε αν η FiberProof είναι εγκατεστημένη.",
                        Duration = 3000
                    });
                }
            }
            catch (Exception ex)
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary  = "Σφάλμα",
                    Detail   = ex.Message,
                    Duration = 3000
                });
            }
        }




        /// <summary>
        /// Deletes every image of one type for this project after a browser confirm dialog;
        /// choosing cancel returns false and nothing is deleted.
        /// </summary>
        async void DeleteImages(ProjectImageType type)
        {
            try
            {
                bool delete = await JSRuntime.InvokeAsync<bool>(identifier: "confirm", "Να διαγραφούν όλες οι φωτογραφίες;");
                if (delete)
                {
                    // The API takes the image type as its integer value, together with the
                    // project's SR.
                    await SyrizoApi.DeleteImagesByProjectImageType(Project.SR, (int)type);
                    await RefreshProjectAsync();
                    StateHasChanged();
                }
            }
            catch (Exception ex)
            {
                NotificationService.Notify(NotificationSeverity.Error, "Σφάλμα", ex.Message, duration: 3000);
            }
        }
        #endregion


        #region Handle Ont Serial Numbers

        async void ScanOntSerialNumber()
        {
           
        }

        #endregion

        #region Handle Floors


        /// <summary>
        /// Appends a floor to the in-memory project only; it reaches the server when the floor's
        /// change handler fires or when the project is saved on back press.
        /// </summary>
        async void AddFloor()
        {
            try
            {
                // The new floor takes the ID after the last floor's ID, counting only floors that
                // have one. For example, if the last floor has ID 5, the new one gets 6. With no
                // floors the ID is 3.
                var lastFloor = Project.ProjectFloors.LastOrDefault(f => f.Floor != null);
                int floorNumber = 3;
                if (lastFloor != null)
                    floorNumber = lastFloor.Floor.ID + 1;

                ProjectFloor projectFloor = new ProjectFloor();
                // If no entry in Floors has the computed ID, the new floor keeps a null Floor and
                // is skipped by the LastOrDefault lookup on the next add.
                projectFloor.Floor = Floors.FirstOrDefault(f => f.ID == floorNumber);
                projectFloor.Project = Project;
                // Subscribing here makes every later change to this floor save the whole project
                // through the handler below.
                projectFloor.ProjectFloorChanged += ProjectFloor_ProjectFloorChanged;
                Project.ProjectFloors.Add(projectFloor);

                await floorsDatalist.Reload();

            }
            catch (Exception ex)
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = "Σφάλμα",
                    Detail = ex.Message,
                    Duration = 3000
                });
            }
        }
        /// <summary>
        /// Saves the entire Project rather than only the changed floor, so any other unsaved
        /// in-memory edits go to the server as well.
        /// </summary>
        async void ProjectFloor_ProjectFloorChanged(object sender, EventArgs e)
        {
            try
            {
                await SyrizoApi.UpdateProject(Project);
            }
            catch (Exception ex)
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = "Σφάλμα",
                    Detail = ex.Message,
                    Duration = 3000
                });
            }
        }
        /// <summary>
        /// Changes only the in-memory list and the data list display; the removal is sent when the
        /// project is next saved, for example on back press.
        /// </summary>
        async Task RemoveFloor(ProjectFloor floor)
        {
            Project.ProjectFloors.Remove(floor);
            await floorsDatalist.Reload();
            StateHasChanged();
        }

        #endregion

        #region Handle Labels

        /// <summary>
        /// A null label gets a black background; otherwise the label's Color is placed as the
        /// background, and the text is always white except in the catch fallback.
        /// </summary>
        string getStyle(Label label)
        {
            try
            {
                return label == null ? "font-size:12px; background-color:black; color:white; border-radius:5px; padding:2px; margin:2px;" : $"font-size:12px; background-color:{label.Color}; color:white; border-radius:5px; padding:2px; margin:2px;";

            }
            catch
            {
                return "font-size:12px; background-color:white; color:black; border-radius:5px; padding:2px; margin:2px;"; ;
            }
        }

        /// <summary>
        /// Maps each of the project's labels to the entry with the same ID in the Labels catalogue,
        /// skipping entries with no Label or no match, and passes that list to the dialog as the
        /// current selection.
        /// </summary>
        async void SelectLabels()
        {
            List<Label> selectedLabels = new List<Label>();
            foreach (var label in Project.Labels)
            {
                if (label.Label != null)
                {
                    Label lbl = Labels.Find(l => l.ID == label.Label.ID);
                    if (lbl != null)
                        selectedLabels.Add(lbl);
                }
            }
            var id = await DialogService.OpenAsync<LabelSelectPage>("Επιλογή ετικετών", new Dictionary<string, object>() { { "SelectedLabels", selectedLabels }, { "Labels", Labels } }, new DialogOptions { Resizable = true, Draggable = true, ShowClose = false });
            // A null result, such as a dialog closed without a value, leaves the labels as they
            // are.
            if (id != null)
            {
                try
                {
                    // A result of any other type makes this cast throw, and the catch below
                    // reports it.
                    List<Label> ids = (List<Label>)id;
                    await SyrizoApi.UpdateProjectLabels(ids, Project.ID);
                    await RefreshProjectAsync();
                    StateHasChanged();
                }
                catch (Exception ex)
                {
                    NotificationService.Notify(NotificationSeverity.Error, "Σφάλμα", ex.Message, duration: 3000);
                }
            }

        }

        #endregion

        /// <summary>
        /// Fixed list of five floor names, kept in this order.
        /// </summary>
        List<string> bepFloors = new List<string> { "Υπόγειο", "Ισόγειο", "Ημιόροφος", "1ος Όροφος", "2ος Όροφος" };

        /// <summary>
        /// Marks an image as sent without starting any automation: the server is updated first,
        /// then the image's local flags and the view.
        /// </summary>
        async Task HandleFiberProofSent(ProjectImage image)
        {
            try
            {
                await SyrizoApi.MarkImageAsFiberProofSent(image.ID);
                image.IsSentToFiberProof = true;
                image.FiberProofSentAt = DateTime.Now;
                await InvokeAsync(StateHasChanged);
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Success,
                    Summary = "FiberProof",
                    Detail = "Ο αυτοματισμός ξεκίνησε.",
                    Duration = 3000
                });
            }
            catch (Exception ex)
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = "Σφάλμα",
                    Detail = ex.Message,
                    Duration = 3000
                });
            }
        }

        /// <summary>
        /// Opens the settings dialog and reloads the stored credentials only when the dialog
        /// returns exactly true; any other result keeps the current values.
        /// </summary>
        async Task OpenOteSettings()
        {
            var result = await DialogService.OpenAsync<DrariVan.Components.Dialogs.OteSettingsDialog>(
                "Ρυθμίσεις FiberProof", new Dictionary<string, object>(),
                new DialogOptions { ShowClose = true, Width = "360px" });

            if (result is true)
            {
                var (user, pass) = await OteSettings.LoadAsync();
                _oteUsername = user;
                _otePassword = pass;
            }
        }

        /// <summary>
        /// Posts each selected file as a project image of the given type, then refreshes the
        /// project once after all files are done.
        /// </summary>
        async Task UploadImage(InputFileChangeEventArgs e, ProjectImageType projectImageType)
        {
            try
            {
                // The upload loop is started before the progress dialog below opens. The loop
                // closes that dialog itself when it finishes, which is what lets the awaited
                // OpenAsync return; a failed read or post ends the wait and reaches the catch.
                var upload = InvokeAsync(async () =>
                {
                    // At most 100 files are accepted; a larger selection makes this call throw,
                    // and nothing is uploaded.
                    IReadOnlyList<IBrowserFile> files = e.GetMultipleFiles(100);
                    int totaImages = files.Count;
                    int uploadingImage = 0;

                    foreach (var file in files)
                    {
                        uploadingImage++;
                        // The counter goes up before each file, so three files show 1/3, 2/3 and
                        // 3/3.
                        ProgressService.SetMessage($"Ανέβασμα φωτογραφιών {uploadingImage}/{totaImages}");

                        if (file != null )
                        {
                            // Files over 10 MB make the stream throw, which stops the loop at that
                            // file; files posted before it stay uploaded.
                            using (var imageStream = file.OpenReadStream(1024 * 1024 * 10))
                            {
                                // The buffer is sized to the reported file size, and
                                // ReadExactlyAsync fills all of it or throws.
                                byte[] byteArray = new byte[file.Size];
                                await imageStream.ReadExactlyAsync(byteArray);

                                var content = new ByteArrayContent(byteArray);
                                content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("image/jpeg");

                                UploadImageFileType uploadImageFile = new UploadImageFileType();
                                uploadImageFile.File = byteArray;
                                uploadImageFile.FileName = file.Name;
                                uploadImageFile.Type = projectImageType;
                                uploadImageFile.SrProject = Project.SR;
                                await SyrizoApi.PostImage(uploadImageFile);

                            }
                             
                        }
                    }
                    // One refresh after the loop picks up all new images, rather than one refresh
                    // per file.
                    await RefreshProjectAsync();

                    DialogService.Close();
                    await InvokeAsync(StateHasChanged);
                });
                // OpenAsync completes only when the dialog closes, so this await lasts for the
                // whole upload run in the task started above, or until that run fails.
                await Task.WhenAny(upload, DialogService.OpenAsync<ProgressDialogPage>("Ανέβασμα φωτογραφιών", null, new DialogOptions() { Width = "400px", Height = "200px", Resizable = false, ShowClose = false, Draggable = false }));
                // Awaiting the upload task rethrows any failure from the loop, so the catch below
                // sees it even though WhenAny does not throw.
                await upload;

            }
            catch (Exception ex)
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = "Σφάλμα",
                    Detail = ex.Message,
                    Duration = 3000
                });
            }
            finally
            {
                // Closes the progress dialog on every exit path, including failures where the loop
                // never reached its own Close; errors from this close are ignored.
                try { DialogService.Close(); } catch { }
            }
        }

        /// <summary>
        /// The reference JavaScript calls OnBackPressed through; released when the page is disposed.
        /// </summary>
        private DotNetObjectReference<ProjectPageV2>? _objectReference;

        /// <summary>
        /// Registration happens once, on the first render, and the created reference is stored so
        /// it can be released later.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
                await JSRuntime.InvokeVoidAsync("registerBackHandler", _objectReference = DotNetObjectReference.Create(this));
        }

        /// <summary>
        /// Order matters: pending input is committed and the yield lets the binding update run
        /// before the save, so the saved Project includes the last edit; navigation happens only
        /// after the save completes.
        /// </summary>
        [JSInvokable]
        public async Task OnBackPressed()
        {
            // Force-commit ό,τι input είναι ακόμα focused, ώστε το τελευταίο keystroke να περάσει το binding.
            await JSRuntime.InvokeVoidAsync("forceCommitActiveInput");
            await Task.Yield();
            await SyrizoApi.UpdateProject(Project);
            // Navigates to the root without a forced page load and without replacing the history
            // entry.
            NavigationManager.NavigateTo("/", false, false);
        }
    }
}
