/*
 * Handles the photo, floor, label and back-navigation actions of a project page. Most actions
 * change the shared Project, and after a server change they reload it through RefreshProjectAsync.
 * Photos come from the camera or a file picker in CaptureImage, or as a batch in UploadImage,
 * while a modal dialog blocks the page; the background work that posts them is also the code that
 * closes that dialog. FiberProof sending needs the credentials that OpenOteSettings loads into two
 * fields, so those settings must be saved first. Floor edits change Project.ProjectFloors in
 * memory and call QueueSave, and OnBackPressed, which JavaScript calls once OnAfterRenderAsync has
 * registered the page, flushes pending saves before leaving.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using SyrizoCore.Models;
using DrariVan.Components.Dialogs;
using DrariVan.Services;
using Radzen;
using Radzen.Blazor;
using System.Net.Http.Headers;
using System.Threading.Channels;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Syrizo.Models;
using Syrizo.Services;
using Microsoft.AspNetCore.Components.Rendering;
using Label = Syrizo.Models.Label;

namespace DrariVan.Components.Pages
{
    public partial class ProjectPage : ComponentBase, IDisposable
    {
        /// <summary>
        /// Source of the stored FiberProof credentials; OpenOteSettings reads them with LoadAsync,
        /// and only after its dialog reports a save.
        /// </summary>
        [Inject]
        private OteSettingsService OteSettings { get; set; } = null!;
        [Inject] private SignalRService SignalRService { get; set; } = null!;
        [Inject] private UserManager UserManager { get; set; } = null!;
        string _newCommentText = string.Empty;
        /// <summary>
        /// UploadImage writes the per-file progress text here while the upload dialog is open.
        /// </summary>
        [Inject] UploadProgressService ProgressService { get; set; } = null!;
        [Inject] NotificationService NotificationService { get; set; } = null!;
        [Inject] DialogService DialogService { get; set; } = null!;
        [Inject] IJSRuntime JSRuntime { get; set; } = null!;
        [Inject] SyrizoApi SyrizoApi { get; set; } = null!;
        [Inject] NavigationManager NavigationManager { get; set; } = null!;
        [Inject] private ContextMenuService ContextMenuService { get; set; } = null!;

        /// <summary>
        /// Starts the single-image FiberProof automation in SendImageToFiberProof.
        /// </summary>
        [Inject] private Syrizo.Services.OteAutomationService OteService { get; set; } = null!;

        /// <summary>
        /// Records on the server that the image was sent, then sets the same flag and the local
        /// time on the in-memory image so the page shows it without reloading. Both are set only if
        /// the API call returns without throwing; on failure the exception message is shown for
        /// three seconds and the image is left unchanged.
        /// </summary>
        private async Task HandleFiberProofSent(ProjectImage image)
        {
            try
            {
                await SyrizoApi.MarkImageAsFiberProofSent(image.ID);
                image.IsSentToFiberProof = true;
                image.FiberProofSentAt = DateTime.Now;
                await InvokeAsync(StateHasChanged);
                NotificationService.Notify(
                    NotificationSeverity.Success,
                    "FiberProof",
                    "Ο αυτοματισμός ξεκίνησε.",
                    3000);
            }
            catch (Exception ex)
            {
                NotificationService.Notify(
                    NotificationSeverity.Error,
                    "Σφάλμα",
                    ex.Message,
                    3000);
            }
        }

        /// <summary>
        /// Credentials held only in memory for this page. Both stay empty until OpenOteSettings
        /// sees a saved result, and SendImageToFiberProof refuses to run while either one is blank
        /// or whitespace.
        /// </summary>
        private string _oteUsername = "";
        private string _otePassword = "";

        private async Task OpenOteSettings()
        {
            var result = await DialogService.OpenAsync<OteSettingsDialog>(
                "Ρυθμίσεις FiberProof",
                new Dictionary<string, object>(),
                new DialogOptions
                {
                    ShowClose = true,
                    Width = "360px",
                });

            // Only a result that is the boolean true reloads the credentials; a dialog closed any
            // other way returns null or false and keeps the current values.
            if (result is bool saved && saved)
            {
                var (u, p) = await OteSettings.LoadAsync();
                _oteUsername = u;
                _otePassword = p;
            }
        }

        /// <summary>
        /// Carried as the Value of each context menu item, so OnMenuItemClick learns both the
        /// chosen action and the image it applies to.
        /// </summary>
        private record ImageMenuAction(string Action, ProjectImage Image); 
        /// <summary>
        /// Copies the file's stream into a MemoryStream and returns its bytes; both streams are
        /// disposed when the method returns.
        /// </summary>
        public async Task<byte[]> FileToByteArrayAsync(FileResult file)
        {
            using var stream = await file.OpenReadAsync();
            using var memoryStream = new MemoryStream();
            await stream.CopyToAsync(memoryStream);
            return memoryStream.ToArray();
        }

        /// <summary>
        /// Picks a file on WinUI and MacCatalyst, or takes a photo with the camera on Android and
        /// iOS, then uploads it under imageType and the project's SR. On any other platform photo
        /// stays null, so the dialog just closes.
        /// </summary>
        public async Task CaptureImage(ProjectImageType imageType)
        {
            // Not awaited on purpose. OpenAsync below completes only when the wait dialog closes,
            // so the capture work is started first and must close that dialog itself on every
            // path. It yields first, so that the dialog is open before any path closes it.
            InvokeAsync(async () =>
            {
                await Task.Yield();
                try
                {
                    FileResult photo = null;
                    if (DeviceInfo.Current.Platform == DevicePlatform.WinUI || DeviceInfo.Current.Platform == DevicePlatform.MacCatalyst)
                    {
                        photo = await FilePicker.Default.PickAsync();
                    }
                    else if (DeviceInfo.Current.Platform == DevicePlatform.Android || DeviceInfo.Current.Platform == DevicePlatform.iOS)
                    {
                        photo = await MediaPicker.CapturePhotoAsync();
                    }

                    // A cancelled pick or capture gives null; the dialog is closed here because no
                    // later step runs.
                    if (photo == null)
                    {
                        DialogService.Close();
                        return;
                    }

                    (await photo.OpenReadAsync()).Dispose();
                    byte[] data = await FileToByteArrayAsync(photo);


                    var file = new ByteArrayContent(data);
                    file.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
                    var image1 = new UploadImageFileType() { File = data, FileName = photo.FileName, Type = imageType, SrProject = Project.SR };
                    // The project is reloaded only when PostImage reports success; either way the
                    // wait dialog closes next.
                    if (await SyrizoApi.PostImage(image1))
                        await RefreshProjectAsync();
                    DialogService.Close();
                }
                catch (Exception e)
                {
                    // Closes the wait dialog first, so OpenAsync returns, then shows the exception
                    // message for three seconds.
                    DialogService.Close();
                    NotificationService.Notify(new NotificationMessage() { Detail = e.Message, Severity = NotificationSeverity.Error, Summary = "Σφάλμα", Duration = 3000 });
                }
            });
            await DialogService.OpenAsync<WaitDialog>("Παρακαλώ περιμένετε");
        }



        /// <summary>
        /// Opens a modal with no title that shows only message, built by hand with a render tree
        /// builder. Esc cannot close it, so the caller must call DialogService.Close; the returned
        /// task finishes only when the dialog closes.
        /// </summary>
        private async Task BusyDialog(string message)
        {
            await DialogService.OpenAsync("", ds =>
            {
                return builder =>
                {
                    // The sequence numbers 0 to 3 are fixed for each call site, and the two
                    // elements are closed in the reverse order of opening.
                    builder.OpenElement(0, "RadzenRow");
                    builder.OpenElement(1, "RadzenColumn");
                    builder.AddAttribute(2, "Size", "12");
                    builder.AddContent(3, message);
                    builder.CloseElement();
                    builder.CloseElement();
                };
            },
            new DialogOptions() { ShowTitle = false, Style = "min-height:auto;min-width:auto;width:auto" ,  CloseDialogOnEsc=false});
        }


        /// <summary>
        /// Opens the image menu at the pointer, and 150 ms later asks JavaScript to reset the
        /// WebView touch state. That interop call runs in the background and is not awaited.
        /// </summary>
        void ShowContextMenuWithItems(MouseEventArgs args, ProjectImage image)
        {
            ContextMenuService.Open(args,BuildImageMenu(image), (Action<MenuItemEventArgs>)OnMenuItemClick);
            InvokeAsync(async () =>
            {
                await Task.Delay(150);
                await JSRuntime.InvokeVoidAsync("resetWebViewTouchState");
            });
        }

        /// <summary>
        /// Builds the menu for one image: a single delete entry whose Value carries that image.
        /// </summary>
        List<ContextMenuItem> BuildImageMenu(ProjectImage image)
        {

            var menu = new List<ContextMenuItem>
            {
                new ContextMenuItem
                {
                    Text = "Διαγραφή",
                    Value = new ImageMenuAction("delete", image),
                    Icon = "delete"
                }
            };

            return menu;
        }
        /// <summary>
        /// Declared async void so it fits the Action the menu service calls. Its whole body is in a
        /// try, because an exception escaping an async void method reaches no caller.
        /// </summary>
        private async void OnMenuItemClick(MenuItemEventArgs args)
        {

            try
            {
                // The menu is closed before any await, so it does not stay open behind the
                // confirmation dialog.
                ContextMenuService.Close();
                if (args.Value is ImageMenuAction action)
                {
                    if (action.Action=="delete")
                    { 
                        // Confirm yields a nullable bool and gives null when dismissed, so only an
                        // explicit true deletes.
                        if (await DialogService.Confirm("Να διαγραφεί η φωτογραφία "+ action.Image.FileName + ";", "Διαγραφή φωτογραφίας", new ConfirmOptions() { OkButtonText = "Αποδοχή", CancelButtonText = "Ακύρωση" }) == true)
                        {
                            await SyrizoApi.DeleteImage(Project.SR, action.Image.ID);
                            // The image list is reloaded from the server, not edited locally.
                            await RefreshProjectAsync();
                            StateHasChanged();
                        }
                    }
                    else if (action.Action == "fiberproof")
                    {
                        await SendImageToFiberProof(action.Image);
                    }
                }
            }
            catch (Exception ex)
            {
                NotificationService.Notify(new NotificationMessage() { Detail = ex.Message, Severity = NotificationSeverity.Error, Summary = "Σφάλμα", Duration = 3000 });
            }
        }

        /// <summary>
        /// Passes one image to the FiberProof automation with the credentials, the project SR, the
        /// constructor name (empty when there is no constructor), the image's GetImageUrl and its
        /// coordinates.
        /// </summary>
        private async Task SendImageToFiberProof(ProjectImage image)
        {
            // Checked first, so no notification and no automation start without both credentials.
            if (string.IsNullOrWhiteSpace(_oteUsername) || string.IsNullOrWhiteSpace(_otePassword))
            {
                NotificationService.Notify(NotificationSeverity.Warning, "FiberProof",
                    "Συμπληρώστε στοιχεία σύνδεσης στις Ρυθμίσεις FiberProof.");
                return;
            }

            try
            {
                NotificationService.Notify(NotificationSeverity.Info, "FiberProof",
                    $"Λήψη φωτογραφίας {image.FileName}...");

                var started = await OteService.StartSingleImageUploadAsync(
                    _oteUsername,
                    _otePassword,
                    Project.SR,
                    Project.Constructor?.Name ?? "",
                    image.GetImageUrl,
                    image.Latitude,
                    image.Longitude);

                // The image is marked as sent, on the server and locally, only when the automation
                // reports that it started; a false result leaves it unmarked and shows an error.
                if (started)
                {
                    await SyrizoApi.MarkImageAsFiberProofSent(image.ID);
                    image.IsSentToFiberProof = true;
                    image.FiberProofSentAt = DateTime.Now;
                    await InvokeAsync(StateHasChanged);

                    NotificationService.Notify(NotificationSeverity.Success, "FiberProof",
                        "Ο αυτοματισμός ξεκίνησε — παρακολούθησε το κινητό.");
                }
                else
                {
                    NotificationService.Notify(NotificationSeverity.Error, "FiberProof",
                        "Αποτυχία εκκίνησης. Ελέγξτε αν η FiberProof είναι εγκατεστημένη.");
                }
            }
            catch (Exception ex)
            {
                NotificationService.Notify(NotificationSeverity.Error, "Σφάλμα", ex.Message);
            }
        }


        /// <summary>
        /// Deletes every image of one type in the project after a browser confirm called through JS
        /// interop. Cancel returns false and nothing is deleted; a failure in the call or the
        /// delete shows the exception message.
        /// </summary>
        async void DeleteImages(ProjectImageType type)
        {
            try
            {
                if (await JSRuntime.InvokeAsync<bool>("confirm", new object[] { "Να διαγραφούν όλες οι φωτογραφίες;" }))
                {
                    // The image type is sent as its integer value.
                    await SyrizoApi.DeleteImagesByProjectImageType(Project.SR, (int)type);
                    await RefreshProjectAsync();
                    StateHasChanged();
                }
            }
            catch (Exception e)
            {
                NotificationService.Notify(new NotificationMessage() { Detail = e.Message, Severity = NotificationSeverity.Error, Summary = "Σφάλμα", Duration = 3000 });
            }
        }

        async void ScanOntSerialNumber()
        {

        }
     
        /// <summary>
        /// Appends a new floor to the project and subscribes to its change event, so later edits
        /// queue a save. It then queues a save for the new floor itself and reloads floorsDatalist
        /// so the list shows it.
        /// </summary>
        async void AddFloor()
        {
            try
            {
                ProjectFloor pf = null;
                var floor1 = Project.ProjectFloors.LastOrDefault(f => f.Floor != null);
                // With no floors yet, the first added floor gets ID 3. Otherwise it is the ID of
                // the last floor that has one, plus one, so a last floor of 5 gives 6. If Floors
                // has no such ID, Floor is null.
                var floorNumber = 3;
                if (floor1 != null)
                    floorNumber = floor1.Floor.ID + 1;
                pf = new ProjectFloor()
                {
                    Floor = Floors.FirstOrDefault(f => f.ID == floorNumber),
                    Project = Project
                };
                // Subscribed before the floor is added, so every later change to it goes through
                // QueueSave.
                pf.ProjectFloorChanged += ProjectFloor_ProjectFloorChanged;
                Project.ProjectFloors.Add(pf);
                QueueSave();
                await floorsDatalist.Reload();
            }
            catch (Exception e)
            {
                NotificationService.Notify(new NotificationMessage() { Detail = e.Message, Severity = NotificationSeverity.Error, Summary = "Σφάλμα", Duration = 3000 });
            }
        }


        /// <summary>
        /// Every change raised by a subscribed floor only queues a save.
        /// </summary>
        private void ProjectFloor_ProjectFloorChanged(object? sender, EventArgs e)
        {
            QueueSave();
        }
        /// <summary>
        /// Both handlers are removed before the floor leaves the list, so a dropped floor no longer
        /// queues saves. Removing a handler that was never added does nothing, so it does not
        /// matter which of the two was attached.
        /// </summary>
        private async Task RemoveFloor(ProjectFloor floor)
        {
            floor.ProjectFloorChanged -= ProjectFloor_ProjectFloorChanged;
            floor.ProjectFloorChanged -= Floor_PropertyChanged;
            Project.ProjectFloors.Remove(floor);

            QueueSave();
            await floorsDatalist.Reload();
            StateHasChanged();
        }


        /// <summary>
        /// Builds the inline style of a label chip. A null label gets a black background, any other
        /// label its Color with white text, and an exception while reading the label gives a white
        /// chip with black text.
        /// </summary>
        string getStyle(Label label)
        {
            try
            {
                if (label == null)
                    return "font-size:12px; background-color:black; color:white; border-radius:5px; padding:2px; margin:2px;";

                return $"font-size:12px; background-color:{label.Color}; color:white; border-radius:5px; padding:2px; margin:2px;";
            }
            catch
            {
                return "font-size:12px; background-color:white; color:black; border-radius:5px; padding:2px; margin:2px;";
            }
        }
        private List<string> bepFloors = new List<string> { "Υπόγειο", "Ισόγειο", "Ημιόροφος", "1ος Όροφος", "2ος Όροφος" };
        /// <summary>
        /// Maps the project's label links to the matching instances in Labels by ID, so the dialog
        /// can show them as selected. Links with no Label, or whose ID is not in Labels, are
        /// dropped. A result that is not null becomes the project's new label list, which is saved
        /// and then reloaded.
        /// </summary>
        async void SelectLabels()
        {


            List<Label> listLabels = new List<Label>();
            foreach (var label in Project.Labels)
            {
                if (label.Label != null)
                {
                    var l = Labels.Find(l => l.ID == label.Label.ID);
                    if (l != null)
                        listLabels.Add(l);
                }
            }
            var result = await DialogService.OpenAsync<LabelSelectPage>("Επιλογή ετικετών", new Dictionary<string, object> { { "SelectedLabels", listLabels }, { "Labels", Labels } }, new DialogOptions() { Resizable =true, Draggable =true,ShowClose=false});
            if (result != null)
            {
                try
                {
                    // The cast throws if the dialog returns anything other than a List<Label>; the
                    // catch turns that into an error notification.
                    var labels = (List<Label>)result;
                    await SyrizoApi.UpdateProjectLabels(labels, Project.ID);
                    await RefreshProjectAsync();
                    StateHasChanged();
                }
                catch (Exception e)
                {
                    NotificationService.Notify(new NotificationMessage() { Detail = e.Message, Severity = NotificationSeverity.Error, Summary = "Σφάλμα", Duration = 3000 });
                }
            }

        }

        /// <summary>
        /// Uploads the selected files one at a time, each read fully into memory and posted under
        /// projectImageType, then reloads the project once after the batch.
        /// </summary>
        private async Task UploadImage(InputFileChangeEventArgs e, ProjectImageType projectImageType)
        {
            try
            {
                // Started before the progress dialog opens, for the same reason as in CaptureImage.
                // The dialog stays open until this work calls DialogService.Close after the whole
                // batch; a failed read or post ends the wait, reaches the catch below and the
                // finally closes the dialog.
                var upload = InvokeAsync(async () =>
                {
                    // More than 100 selected files make GetMultipleFiles throw, so nothing is
                    // uploaded and the catch reports the error.
                    var images = e.GetMultipleFiles(100);
                    var totaImages = images.Count;
                    var uploadingImage = 0;
                    foreach (var file in images)
                    {
                        uploadingImage++;
                        // The counter is raised before the message is set, so three files show
                        // 1/3, 2/3 and then 3/3.
                        ProgressService.SetMessage($"Ανέβασμα φωτογραφιών {uploadingImage}/{totaImages}");
                        if (file is not null)
                        {
                            // A file larger than 10 * 1024 * 1024 = 10,485,760 bytes makes the
                            // stream throw when read. The batch stops at that file, and files
                            // posted before it stay on the server.
                            using (var imageStream = file.OpenReadStream(maxAllowedSize: 10 * 1024 * 1024))
                            {
                                {
                                    // The buffer is sized from the reported file size and filled
                                    // in a loop, because one ReadAsync can return fewer bytes than
                                    // asked. A zero read means the stream ended early, and the
                                    // rest of the buffer stays zero.
                                    var byteArray = new byte[file.Size];

                                    var totalRead = 0;
                                    while (totalRead < byteArray.Length)
                                    {
                                        var read = await imageStream.ReadAsync(byteArray.AsMemory(totalRead));
                                        if (read == 0)
                                            break;
                                        totalRead += read;
                                    }
                                    var content = new ByteArrayContent(byteArray);
                                    content.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
                                    var image = new UploadImageFileType() { File = byteArray, FileName = file.Name, Type = projectImageType, SrProject = Project.SR };
                                    // The result of PostImage is not checked; a file the server
                                    // rejects does not stop the batch.
                                    await SyrizoApi.PostImage(image);
                                }
                            }
                        }
                    }
                    await RefreshProjectAsync();
                    DialogService.Close();
                    await InvokeAsync(StateHasChanged);
                });
                // Returns when either the upload finishes or the dialog closes; the next await
                // then raises any exception from the upload.
                await Task.WhenAny(upload, DialogService.OpenAsync<ProgressDialogPage>("Ανέβασμα φωτογραφιών", null, new DialogOptions() { Width = "400px", Height = "200px", Resizable = false, ShowClose = false, Draggable = false }));
                await upload;
            }
            catch (Exception ex)
            {

                NotificationService.Notify(new NotificationMessage() { Detail = ex.Message, Severity = NotificationSeverity.Error, Summary = "Σφάλμα", Duration = 3000 });
            }
            finally
            {
                // Runs on every path; after a failure it is what closes the progress dialog, and
                // any exception from Close is ignored.
                try { DialogService.Close(); } catch { }
            }
        }


        private readonly SemaphoreSlim _saveLock = new(1, 1);
        private enum SaveState
        {
            Idle,
            Saving,
            Saved,
            Failed
        }



        /// <summary>
        /// The reference JavaScript calls OnBackPressed through; released when the page is disposed.
        /// </summary>
        private DotNetObjectReference<ProjectPage>? _objectReference;

        /// <summary>
        /// Runs its work on the first render only. It registers this page with JavaScript as the
        /// back handler, keeping the reference in _objectReference, and then turns on the
        /// auto-commit hook; later renders do nothing.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await JSRuntime.InvokeVoidAsync("registerBackHandler",
                    _objectReference = DotNetObjectReference.Create(this));
                await JSRuntime.InvokeVoidAsync("registerAutoCommit");
            }
        }


        /// <summary>
        /// Shown inside the leave confirmation in OnBackPressed when pending saves could not be
        /// flushed.
        /// </summary>
        private string _saveError = "";

        /// <summary>
        /// Called from JavaScript on back navigation. It marks the project dirty and flushes
        /// pending saves; on success it goes to the root page. On failure it asks first, and only
        /// an explicit Stay (false) keeps the user here, so a dismissed dialog (null) also leaves
        /// and the unsaved changes are lost.
        /// </summary>
        [JSInvokable]
        public async Task OnBackPressed()
        {
            _projectDirty = true;
            var flushed = await FlushPendingSavesAsync();
            if (!flushed)
            {
                var ok = await DialogService.Confirm(
                    $"Οι αλλαγές δεν αποθηκεύτηκαν ({_saveError}). Αν βγείτε τώρα θα χαθούν.",
                    "Αποτυχία αποθήκευσης",
                    new ConfirmOptions { OkButtonText = "Έξοδος", CancelButtonText = "Παραμονή" });
                if (ok == false) return; // user chose stay
            }
            NavigationManager.NavigateTo("/", forceLoad: false, replace: false);
        }

    }
}
