/*
 * Drives a MAUI Blazor page for one project: it loads the project, the floor and label lists and
 * the stored OTE credentials, then keeps the project in sync with the server. Property changes on
 * the project, its jobs and its floors are sent straight to the API, and a SignalR notification
 * for the same project ID triggers a reload through RefreshProjectAsync. That method moves every
 * change handler from the old object graph to the new one, and Dispose removes them again. Other
 * actions are driven by the user: comments, floor Excel import, photo capture and deletion, map
 * and phone launches, and status changes that confirm first and then return to the home page.
 */
using Android.Provider;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Syrizo.Models;
using SyrizoCore.Helpers;
using SyrizoCore.Models;
using DrariVan.Services;
using Android.App;
using Microsoft.AspNetCore.Identity;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Syrizo.Models;
using SyrizoCore.Helpers;
using SyrizoCore.Models;
using DrariVan.Components.Dialogs;
using DrariVan.Services;
using System.ComponentModel;
using System.Net.Http.Json;
using Radzen;
using Radzen.Blazor;


namespace DrariVan.Components.Pages
{
    public partial class ProjectPageV2 : ComponentBase, IDisposable
    {
        /// <summary>
        /// Supplies the stored OTE user name and password, which OnInitializedAsync copies into
        /// fields before any project data is loaded.
        /// </summary>
        [Inject] OteSettingsService OteSettings { get; set; } = default!;
        [Inject] private SignalRService SignalRService { get; set; } = default!;
        [Inject] private UserManager UserManager { get; set; }
        [Inject] private NotificationService NotificationService { get; set; }
        [Inject] private DialogService DialogService { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private SyrizoApi SyrizoApi { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; } = default!;
        [Inject] private ContextMenuService ContextMenuService { get; set; } = default!;

        /// <summary>
        /// Selects the project to load, and is the filter that decides whether a SignalR update
        /// concerns this page.
        /// </summary>
        [Parameter] public int ProjectId { get; set; }
        [Parameter] public string UserRole { get; set; }

        /// <summary>
        /// Replaced as a whole on every refresh, so code must not keep a reference to an older
        /// instance and expect it to stay current.
        /// </summary>
        public Project Project { get; set; }
        public string OntSerialNumber { get; set; }
        /// <summary>
        /// Loaded before the project so that the project's floor can be matched against this list
        /// by ID.
        /// </summary>
        public List<Floor> Floors { get; set; }
        public List<Label> Labels { get; set; }
        /// <summary>
        /// Falls back to a fixed placeholder name when no user is logged in, so comments always
        /// carry a non-null author.
        /// </summary>
        private string? _currentUserName =>
     UserManager.CurrentUser?.UserName ?? "Άγνωστος";

        /// <summary>
        /// Reads the Android secure setting that lists enabled accessibility services and shows it
        /// in a ten-second notification, using a fixed text when the setting is null. This is
        /// Android-only API code.
        /// </summary>
        private void DebugOteService()
        {
            var enabledServices = Android.Provider.Settings.Secure.GetString(
                Android.App.Application.Context.ContentResolver,
                Settings.Secure.EnabledAccessibilityServices);

            NotificationService.Notify(NotificationSeverity.Info, "Enabled Services",
                enabledServices ?? "ΚΕΝΟ", duration: 10000);
        }


        /// <summary>
        /// Adds the comment to the screen before the server confirms it. The input is cleared and
        /// the comment appended and rendered first, and it is removed again if AddComment reports
        /// failure. Exceptions from the API call are not caught here.
        /// </summary>
        private async Task AddComment()
        {
            var text = _newCommentText?.Trim();
            // Whitespace-only input trims to empty and is ignored, so nothing is shown or sent.
            if (string.IsNullOrEmpty(text)) return;

            _newCommentText = string.Empty;

            var comment = new Comment
            {
                ProjectId = Project.ID,
                UserName = _currentUserName,
                Text = text,
                CreatedAt = DateTime.UtcNow
            };

            Project.CommentsChat.Add(comment);
            StateHasChanged();
            // Runs after StateHasChanged so the new comment is rendered before the script scrolls
            // the element with id comments-thread to its end.
            await JSRuntime.InvokeVoidAsync("scrollToBottom", "comments-thread");

            var success = await SyrizoApi.AddComment(Project.ID, _currentUserName, text);
            if (!success)
            {
                // Rolls back the optimistic insert, because the server did not store the comment.
                Project.CommentsChat.Remove(comment);
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = "Σφάλμα αποθήκευσης σχολίου",
                    Duration = 3000
                });
                StateHasChanged();
            }
        }

        /// <summary>
        /// Builds a two-letter avatar label. With two or more words it takes the first letter of
        /// the first and last word, for example "maria k papa" gives "MP". A single word gives its
        /// first two letters upper-cased ("nikos" gives "NI"), and a one-letter name gives that
        /// letter.
        /// </summary>
        private string GetInitials(string userName)
        {
            userName = userName.Trim();
            var parts = userName.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length >= 2)
                return $"{parts[0][0]}{parts[^1][0]}".ToUpper();
            return userName.Length >= 2 ? userName[..2].ToUpper() : userName.ToUpper();
        }

        /// <summary>
        /// Picks one of five background colors from the name's hash. The same name maps to the same
        /// color while the app runs, but string hashes in .NET can differ between runs.
        /// </summary>
        private string GetAvatarBg(string userName)
        {
            string[] bgs = { "#9FE1CB", "#B5D4F4", "#CECBF6", "#FAC775", "#F4C0D1" };
            return bgs[Math.Abs(userName.GetHashCode()) % bgs.Length];
        }

        /// <summary>
        /// Uses the same hash-and-modulo as GetAvatarBg over five colors, so a name's text color
        /// sits at the same index as its background.
        /// </summary>
        private string GetAvatarFg(string userName)
        {
            string[] fgs = { "#085041", "#0C447C", "#3C3489", "#633806", "#72243E" };
            return fgs[Math.Abs(userName.GetHashCode()) % fgs.Length];
        }

        /// <summary>
        /// Treats dt as Greek local time and converts it through GreekTime.ToUtc before comparing
        /// with now. Each bucket truncates by casting, so 90 minutes has TotalHours 1.5 and yields
        /// the hours form with 1. A future time gives a negative difference and falls into the
        /// first case.
        /// </summary>
        private string GetRelativeTime(DateTime dt)
        {
            var diff = DateTime.UtcNow - GreekTime.ToUtc(dt);
            if (diff.TotalMinutes < 1) return "μόλις τώρα";
            if (diff.TotalHours < 1) return $"πριν {(int)diff.TotalMinutes}λ";
            if (diff.TotalDays < 1) return $"πριν {(int)diff.TotalHours}ώ";
            if (diff.TotalDays < 7) return $"πριν {(int)diff.TotalDays}μ";
            // A week or older shows the date from dt as given, without the UTC conversion used for
            // the difference.
            return dt.ToString("dd/MM/yy");
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            var (username, password) = await OteSettings.LoadAsync();
            _oteUsername = username;
            _otePassword = password;

            // Floors must be loaded before the project's floor is matched by ID below.
            Floors = await SyrizoApi.GetFloors();
            Project = await SyrizoApi.GetProjectById(ProjectId);
            if (Project.Floor != null && Floors != null)
            {
                // Makes Project.Floor the same object as the matching entry in Floors. If no entry
                // has that ID, the object loaded with the project is kept.
                Project.Floor = Floors.FirstOrDefault(f => f.ID == Project.Floor.ID)
                                ?? Project.Floor;
            }
            Labels = await SyrizoApi.GetLabels();

            // Handlers are attached only after all data is loaded, so the assignments above cause
            // no saves. From here on, each change is sent to the server.
            Project.PropertyChanged += Project_PropertyChanged;
            foreach (var job in Project.ProjectJobs)
            {
                job.PropertyChanged += Job_PropertyChanged;
            }

            foreach (var floor in Project.ProjectFloors)
            {
                floor.ProjectFloorChanged += Floor_PropertyChanged;
            }

            // Subscribed last, so an update can only arrive once Project exists and has its
            // handlers attached.
            SignalRService.OnProjectUpdated += HandleProjectUpdated;
        }

        /// <summary>
        /// async void, so an exception cannot reach a caller. Launch failures, including a number
        /// that does not form a valid tel: URI, are only written to the console.
        /// </summary>
        private async void MakeCall(string phoneNumber)
        {
            try
            {
                var uri = new Uri("tel:" + phoneNumber);
                await Launcher.Default.OpenAsync(uri);
            }
            catch (Exception ex)
            {
                Console.WriteLine("MakeCall error: " + ex.Message);
            }
        }

        /// <summary>
        /// Called by SignalRService for every project update, and ignores IDs other than this
        /// page's ProjectId.
        /// </summary>
        private async void HandleProjectUpdated(int projectId)
        {
            try
            {
                if (projectId != ProjectId) return;

                // InvokeAsync runs the reload and render on the component's dispatcher, since the
                // event may arrive on another thread.
                await InvokeAsync(async () =>
                {
                    await RefreshProjectAsync();
                    StateHasChanged();
                });
            }
            catch (TaskCanceledException) { }
            catch (ObjectDisposedException) { }
            catch (Exception ex)
            {
                Console.WriteLine("HandleProjectUpdated error: " + ex.Message);
            }
        }

        /// <summary>
        /// Every reload of the project goes through here, so edits of the new copy are saved too.
        /// </summary>
        private async Task RefreshProjectAsync()
        {
            // Detaches from the old graph first. Otherwise edits to the discarded objects would
            // still trigger saves, and the page would stay referenced by them.
            Project.PropertyChanged -= Project_PropertyChanged;
            foreach (var job in Project.ProjectJobs)
                job.PropertyChanged -= Job_PropertyChanged;
            foreach (var floor in Project.ProjectFloors)
                floor.ProjectFloorChanged -= Floor_PropertyChanged;

            // Does not call StateHasChanged; each caller renders on its own after the refresh.
            Project = await SyrizoApi.GetProjectById(ProjectId);

            Project.PropertyChanged += Project_PropertyChanged;
            foreach (var job in Project.ProjectJobs)
                job.PropertyChanged += Job_PropertyChanged;
            foreach (var floor in Project.ProjectFloors)
                floor.ProjectFloorChanged += Floor_PropertyChanged;
        }

        public void Dispose()
        {
            // Unsubscribes first so SignalR cannot call into a disposed component.
            SignalRService.OnProjectUpdated -= HandleProjectUpdated;
            _objectReference?.Dispose();

            // Project can still be null if the page is disposed before OnInitializedAsync finishes
            // loading.
            if (Project != null)
            {
                Project.PropertyChanged -= Project_PropertyChanged;
                foreach (var job in Project.ProjectJobs)
                    job.PropertyChanged -= Job_PropertyChanged;
                foreach (var floor in Project.ProjectFloors)
                    floor.ProjectFloorChanged -= Floor_PropertyChanged;
            }
        }
        /// <summary>
        /// Sends an Excel file of floors to the API, but only while the project has no floors yet.
        /// The finally block re-renders on every path, including the early returns.
        /// </summary>
        private async Task ImportFloors(InputFileChangeEventArgs e)
        {
            try
            {
                var file = e.File;
                if (file == null) return;
                // Importing is refused once floors exist, so a second import cannot add floors on
                // top of existing ones.
                if (Project.ProjectFloors != null && Project.ProjectFloors.Count > 0) return;

                using (var inMs = new MemoryStream())
                {
                    // Reading stops at 50 * 1024 * 1024 = 52,428,800 bytes. A larger file raises
                    // an exception, which the catch below reports as a notification.
                    using var fileStream = file.OpenReadStream(maxAllowedSize: (long)50 * 1024 * 1024);
                    await fileStream.CopyToAsync(inMs);
                    inMs.Position = 0;

                    UploadExcelFloorsFileType uploadModel = new UploadExcelFloorsFileType();
                    uploadModel.FileName = file.Name;
                    uploadModel.File = inMs.ToArray();
                    // SR identifies the project to the upload endpoint.
                    uploadModel.SrProject = Project.SR;

                    if (await SyrizoApi.PostFloorsExcel(uploadModel))
                    {
                        // The refresh reloads the project so the imported floors appear and get
                        // their change handlers.
                        await RefreshProjectAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                NotificationService.Notify(
                    new Radzen.NotificationMessage
                    {
                        Severity = Radzen.NotificationSeverity.Error,
                        Summary = "Σφάλμα",
                        Detail = ex.Message,
                        Duration = 4000
                    }
                );
            }
            finally
            {
                StateHasChanged();
            }
        }

        /// <summary>
        /// Maps a floor code to an entry in Floors by its display name, and returns null when no
        /// entry matches. Four codes have fixed names. Any other code drops "+" and leading zeros
        /// and appends "ος", so "+03" becomes "3ος" and "+10" becomes "10ος".
        /// </summary>
        private Floor GetFloorByName(string floorName)
        {
            switch (floorName)
            {
                case "-02":
                    return Floors.FirstOrDefault(f => f.FloorName == "2ο υπόγειο");
                case "-01":
                    return Floors.FirstOrDefault(f => f.FloorName == "Υπόγειο");
                case "+00":
                    return Floors.FirstOrDefault(f => f.FloorName == "Ισόγειο");
                case "+ΗΜ":
                    return Floors.FirstOrDefault(f => f.FloorName == "Ημιόροφος");
                default:
                    var fl = floorName.Replace("+", "").TrimStart('0') + "ος";
                    return Floors.FirstOrDefault(f => f.FloorName == fl);
            }
        }

        /// <summary>
        /// Any change to a project floor saves the whole project. Errors are caught here because an
        /// async void handler has no caller to receive them.
        /// </summary>
        private async void Floor_PropertyChanged(object sender, System.EventArgs e)
        {
            try
            {
                await SyrizoApi.UpdateProject(Project);
            }
            catch (System.Exception ex)
            {
                NotificationService.Notify(Radzen.NotificationSeverity.Error, "Σφάλμα", ex.Message, duration: 3000);
            }
        }

        /// <summary>
        /// Saves the project on every property change. A change to CompletedByUser also sets
        /// CompletedByUserName first.
        /// </summary>
        private async void Project_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == "CompletedByUser")
                {
                    var user = UserManager.CurrentUser?.UserName;
                    Console.WriteLine($"=== CompletedByUser changed ===");
                    Console.WriteLine($"UserManager hash: {UserManager.GetHashCode()}");
                    Console.WriteLine($"CurrentUser: {user ?? "NULL"}");

                    Project.CompletedByUserName = Project.CompletedByUser
                        ? (user?.Split('@').FirstOrDefault() ?? user)
                        : null;
                }
                await SyrizoApi.UpdateProject(Project);
            }
            catch (System.Exception ex)
            {
                NotificationService.Notify(Radzen.NotificationSeverity.Error, "Σφάλμα", ex.Message, duration: 3000);
            }
        }

        /// <summary>
        /// Chooses the map target in this order: the raw AddressCordinates string, then an address
        /// search when either coordinate is missing, then the two coordinates.
        /// </summary>
        private async Task NavigateToAddress()
        {
            try
            {
                string url;

                if (!string.IsNullOrEmpty(Project.AddressCordinates))
                {
                    url = "https://www.google.com/maps/place/" + Project.AddressCordinates;
                }
                else if (string.IsNullOrEmpty(Project.Latitude) || string.IsNullOrEmpty(Project.Longitude))
                {
                    // Joins address, city and post code with commas and trims trailing commas
                    // before escaping. With an empty post code, "A,B," becomes "A,B".
                    var address = Uri.EscapeDataString($"{Project.Address},{Project.City},{Project.PostCode}".TrimEnd(','));
                    url = "https://www.google.com/maps/search/?api=1&query=" + address;
                }
                else
                {
                    // Replaces decimal commas with points so each number is written with a point
                    // in the URL.
                    var lat = Project.Latitude.Replace(",", ".");
                    var lon = Project.Longitude.Replace(",", ".");
                    // ReverseCordiantes selects the order: true puts Latitude first, and false
                    // puts Longitude first.
                    url = Project.ReverseCordiantes
                        ? "https://www.google.com/maps/place/" + lat + "," + lon
                        : "https://www.google.com/maps/place/" + lon + "," + lat;
                }

                await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri(url));
            }
            catch (Exception ex)
            {
                NotificationService.Notify(Radzen.NotificationSeverity.Error, "Σφάλμα", ex.Message, duration: 3000);
            }
        }

        /// <summary>
        /// The project's own CabinetAddress takes precedence over its cabin. For the cabin, an
        /// address is tried before coordinates, and coordinates are used when both are set.
        /// </summary>
        private async Task NavigateCabine()
        {
            try
            {
                if (string.IsNullOrEmpty(Project.CabinetAddress))
                {
                    var cabin = Project.Cabin;
                    if (cabin == null)
                    {
                        NotificationService.Notify(Radzen.NotificationSeverity.Error, "Σφάλμα",
                            "Δεν έχει οριστεί καμπίνα για το έργο.", duration: 3000);
                        return;
                    }

                    if (!string.IsNullOrEmpty(cabin.Address))
                    {
                        await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(
                            new Uri("https://www.google.com/maps/search/?api=1&query=" + Uri.EscapeDataString(cabin.Address)));
                    }
                    else if (!string.IsNullOrEmpty(cabin.Latitude) && !string.IsNullOrEmpty(cabin.Longitude))
                    {
                        await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(
                            new Uri("https://www.google.com/maps/place/" + cabin.Latitude + "," + cabin.Longitude));
                    }
                    else
                    {
                        NotificationService.Notify(Radzen.NotificationSeverity.Error, "Σφάλμα",
                            "Η καμπίνα δεν έχει διεύθυνση ή συντεταγμένες.", duration: 3000);
                    }
                    // Stops here so the cabin branch never falls through to the CabinetAddress
                    // lookup below, which is empty in this case.
                    return;
                }

                await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(
                    new Uri("https://www.google.com/maps/search/?api=1&query=" + Uri.EscapeDataString(Project.CabinetAddress)));
            }
            catch (Exception ex)
            {
                NotificationService.Notify(Radzen.NotificationSeverity.Error, "Σφάλμα", ex.Message, duration: 3000);
            }
        }

        /// <summary>
        /// Asks for confirmation, calls UpdateProjectStatus with only the project ID, and returns
        /// to the home page. Unlike the methods below, it sends no status number or user name.
        /// </summary>
        private async Task UpdateStatus()
        {
            try
            {
                var opt = new ConfirmOptions { OkButtonText = "Ναι", CancelButtonText = "Όχι" };
                var result = await DialogService.Confirm(
                    "Είστε σίγουροι ότι θέλετε να ολοκληρώσετε το έργο και να ενημερώσετε σε Μέτρηση OTDR;",
                    "Επιβεβαίωση", opt);
                // Only an explicit false stops the update here.
                if (result == false) return;

                await SyrizoApi.UpdateProjectStatus(Project.ID);
                NotificationService.Notify(NotificationSeverity.Success, "Ενημέρωση έργου", "Επιτυχής ενημέρωση έργου", duration: 3000);
                // Leaves the page after success, since the status change moves the project out of
                // this view. An exception keeps the user on the page with an error.
                NavigationManager.NavigateTo("/", false);
            }
            catch (Exception ex)
            {
                NotificationService.Notify(Radzen.NotificationSeverity.Error, "Σφάλμα", ex.Message, duration: 3000);
            }
        }

        /// <summary>
        /// Sends status number 4 with the current user name, or "mobile" when no user is logged in,
        /// after confirmation.
        /// </summary>
        private async Task UpdateStatusToAwaitAutopsy()
        {
            try
            {
                var opt = new ConfirmOptions { OkButtonText = "Ναι", CancelButtonText = "Όχι" };
                var result = await DialogService.Confirm(
                    "Είστε σίγουροι ότι θέλετε να ολοκληρώσετε το έργο και να ενημερώσετε σε αναμονή ολοκλήρωσης αυτοψίας;",
                    "Επιβεβαίωση", opt);
                if (result == false) return;

                var user = UserManager.CurrentUser?.UserName ?? "mobile";
                await SyrizoApi.UpdateProjectStatusTo(Project.ID, 4, user);
                NotificationService.Notify(NotificationSeverity.Success, "Ενημέρωση έργου", "Επιτυχής ενημέρωση έργου", duration: 3000);
                NavigationManager.NavigateTo("/", false);
            }
            catch (Exception ex)
            {
                NotificationService.Notify(Radzen.NotificationSeverity.Error, "Σφάλμα", ex.Message, duration: 3000);
            }
        }

        /// <summary>
        /// Same confirm, update and navigate sequence as the method above, sending status number
        /// 11.
        /// </summary>
        private async Task UpdateStatusCompleteConstraction()
        {
            try
            {
                var opt = new ConfirmOptions { OkButtonText = "Ναι", CancelButtonText = "Όχι" };
                var result = await DialogService.Confirm(
                    "Είστε σίγουροι ότι θέλετε να ολοκληρώσετε το έργο και να ενημερώσετε σε ολοκλήρωση κατασκευής;",
                    "Επιβεβαίωση", opt);
                if (result == false) return;

                var user = UserManager.CurrentUser?.UserName ?? "mobile";
                await SyrizoApi.UpdateProjectStatusTo(Project.ID, 11, user);
                NotificationService.Notify(NotificationSeverity.Success, "Ενημέρωση έργου", "Επιτυχής ενημέρωση έργου", duration: 3000);
                NavigationManager.NavigateTo("/", false);
            }
            catch (Exception ex)
            {
                NotificationService.Notify(Radzen.NotificationSeverity.Error, "Σφάλμα", ex.Message, duration: 3000);
            }
        }

        /// <summary>
        /// Same sequence as the method above, sending status number 8.
        /// </summary>
        private async Task UpdateStatusToPending()
        {
            try
            {
                var opt = new ConfirmOptions { OkButtonText = "Ναι", CancelButtonText = "Όχι" };
                var result = await DialogService.Confirm(
                    "Είστε σίγουροι ότι θέλετε να ολοκληρώσετε το έργο και να ενημερώσετε σε εκκρεμότητα;",
                    "Επιβεβαίωση", opt);
                if (result == false) return;

                var user = UserManager.CurrentUser?.UserName ?? "mobile";
                await SyrizoApi.UpdateProjectStatusTo(Project.ID, 8, user);
                NotificationService.Notify(NotificationSeverity.Success, "Ενημέρωση έργου", "Επιτυχής ενημέρωση έργου", duration: 3000);
                NavigationManager.NavigateTo("/", false);
            }
            catch (Exception ex)
            {
                NotificationService.Notify(Radzen.NotificationSeverity.Error, "Σφάλμα", ex.Message, duration: 3000);
            }
        }

        /// <summary>
        /// Same sequence as the method above, sending status number 9.
        /// </summary>
        private async Task UpdateStatusToActivate()
        {
            try
            {
                var opt = new ConfirmOptions { OkButtonText = "Ναι", CancelButtonText = "Όχι" };
                var result = await DialogService.Confirm(
                    "Είστε σίγουροι ότι θέλετε να ολοκληρώσετε το έργο και να ενημερώσετε προς ενεργοποίηση;",
                    "Επιβεβαίωση", opt);
                if (result == false) return;

                var user = UserManager.CurrentUser?.UserName ?? "mobile";
                await SyrizoApi.UpdateProjectStatusTo(Project.ID, 9, user);
                NotificationService.Notify(NotificationSeverity.Success, "Ενημέρωση έργου", "Επιτυχής ενημέρωση έργου", duration: 3000);
                NavigationManager.NavigateTo("/", false);
            }
            catch (Exception ex)
            {
                NotificationService.Notify(Radzen.NotificationSeverity.Error, "Σφάλμα", ex.Message, duration: 3000);
            }
        }

        /// <summary>
        /// Same sequence as the method above, sending status number 17.
        /// </summary>
        private async Task UpdateStatusToReadyAutopsy()
        {
            try
            {
                var opt = new ConfirmOptions { OkButtonText = "Ναι", CancelButtonText = "Όχι" };
                var result = await DialogService.Confirm(
                    "Είστε σίγουροι ότι θέλετε να ολοκληρώσετε το έργο και να ενημερώσετε σε έτοιμες αυτοψίες;",
                    "Επιβεβαίωση", opt);
                if (result == false) return;

                var user = UserManager.CurrentUser?.UserName ?? "mobile";
                await SyrizoApi.UpdateProjectStatusTo(Project.ID, 17, user);
                NotificationService.Notify(NotificationSeverity.Success, "Ενημέρωση έργου", "Επιτυχής ενημέρωση έργου", duration: 3000);
                NavigationManager.NavigateTo("/", false);
            }
            catch (Exception ex)
            {
                NotificationService.Notify(Radzen.NotificationSeverity.Error, "Σφάλμα", ex.Message, duration: 3000);
            }
        }

        /// <summary>
        /// Any change to any job sends the whole project's jobs through UpdateJobs, not just the
        /// changed job.
        /// </summary>
        private async void Job_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                await SyrizoApi.UpdateJobs(Project);
            }
            catch (System.Exception ex)
            {
                NotificationService.Notify(Radzen.NotificationSeverity.Error, "Σφάλμα", ex.Message, duration: 3000);
            }
        }

        /// <summary>
        /// Returns only when the wait dialog closes, and every path inside the queued work closes
        /// it: no photo, finished upload, or an exception.
        /// </summary>
        public async Task CaptureImage(ProjectImageType imageType)
        {
            // The capture yields first, so that the wait dialog is open before any path closes it.
            _ = InvokeAsync(async () =>
            {
                await Task.Yield();
                try
                {
                    FileResult photo = null;

                    // Desktop platforms pick an existing file and phones open the camera. On any
                    // other platform, photo stays null and the dialog is just closed.
                    if (DeviceInfo.Current.Platform == DevicePlatform.WinUI ||
                        DeviceInfo.Current.Platform == DevicePlatform.MacCatalyst)
                    {
                        photo = await FilePicker.PickAsync();
                    }
                    else if (DeviceInfo.Current.Platform == DevicePlatform.Android || DeviceInfo.Current.Platform == DevicePlatform.iOS)
                    {
                        photo = await MediaPicker.CapturePhotoAsync();
                    }

                    if (photo == null)
                    {
                        DialogService.Close(null);
                        return;
                    }

                    (await photo.OpenReadAsync()).Dispose();
                    // Reads the whole photo into memory, which is then used as the upload body.
                    var bytes = await FileToByteArrayAsync(photo);
                    var content = new ByteArrayContent(bytes);
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("image/jpeg");

                    UploadImageFileType uploadModel = new UploadImageFileType();
                    uploadModel.File = bytes;
                    uploadModel.FileName = photo.FileName;
                    uploadModel.Type = imageType;
                    uploadModel.SrProject = Project.SR;
                    if (await SyrizoApi.PostImage(uploadModel))
                    {
                        // The refresh runs before the dialog closes, so the new image is loaded
                        // before CaptureImage returns.
                        await RefreshProjectAsync();
                    }
                    DialogService.Close(null);
                }
                catch (Exception ex)
                {
                    DialogService.Close(null);
                    NotificationService.Notify(Radzen.NotificationSeverity.Error, "Σφάλμα", ex.Message, duration: 3000);
                }
            });
            await DialogService.OpenAsync<WaitDialog>("Παρακαλώ περιμένετε");
        }

        /// <summary>
        /// Opens a dialog with no title that Esc cannot close, showing only the message, and awaits
        /// until it is closed elsewhere. The numbers 0 to 3 are render tree sequence numbers.
        /// </summary>
        private async Task BusyDialog(string message)
        {
            await DialogService.OpenAsync("", ds =>
            builder =>
            {
                builder.OpenElement(0, "RadzenRow");
                builder.OpenElement(1, "RadzenColumn");
                builder.AddAttribute(2, "Size", "12");
                builder.AddContent(3, message);
                builder.CloseElement();
                builder.CloseElement();
            }, new DialogOptions() { ShowTitle = false, Style = "min-height:auto;min-width:auto;width:auto", CloseDialogOnEsc = false });
        }

        /// <summary>
        /// Opens the image menu, then calls the resetWebViewTouchState script 150 ms later without
        /// awaiting it, so this method returns at once.
        /// </summary>
        private void ShowContextMenuWithItems(MouseEventArgs args, ProjectImage image)
        {
            ContextMenuService.Open(args, BuildImageMenu(image), OnMenuItemClick);
            _ = InvokeAsync(async () =>
            {
                await Task.Delay(150);
                await JSRuntime.InvokeVoidAsync("resetWebViewTouchState");
            });
        }

        /// <summary>
        /// The single item carries its action name and target image in Value, which OnMenuItemClick
        /// reads back.
        /// </summary>
        private List<ContextMenuItem> BuildImageMenu(ProjectImage image)
        {
            return new List<ContextMenuItem>
            {
                new ContextMenuItem
                {
                    Text = "Διαγραφή",
                    Value = new ImageMenuAction("delete", image),
                    Icon = "delete"
                }
            };
        }

        /// <summary>
        /// Copies the file's full contents into a new array, so the whole file is held in memory.
        /// </summary>
        public async Task<byte[]> FileToByteArrayAsync(FileResult file)
        {
            using var stream = await file.OpenReadAsync();
            using var memoryStream = new MemoryStream();
            await stream.CopyToAsync(memoryStream);
            return memoryStream.ToArray();
        }

        /// <summary>
        /// async void menu handler, so every failure is caught and shown as a notification. Values
        /// other than ImageMenuAction, and unknown action names, do nothing.
        /// </summary>
        private async void OnMenuItemClick(MenuItemEventArgs args)
        {
            try
            {
                // Closes the menu before any await, so it is not left open behind the confirm
                // dialog.
                ContextMenuService.Close();

                if (args.Value is not ImageMenuAction action) return;

                switch (action.Action)
                {
                    case "delete":
                        var confirmOptions = new ConfirmOptions { OkButtonText = "Αποδοχή", CancelButtonText = "Ακύρωση" };
                        var confirmResult = await DialogService.Confirm(
                            "Να διαγραφεί η φωτογραφία " + action.Image.FileName + ";",
                            "Διαγραφή φωτογραφίας", confirmOptions);

                        // Only an explicit true deletes the image. Cancelling or dismissing the
                        // dialog leaves it in place.
                        if (confirmResult == true)
                        {
                            // Deletes by project SR and image ID, then reloads and re-renders so
                            // the image disappears from the list.
                            await SyrizoApi.DeleteImage(Project.SR, action.Image.ID);
                            await RefreshProjectAsync();
                            StateHasChanged();
                        }
                        break;

                    case "fiberproof":
                        await SendImageToFiberProof(action.Image);
                        break;
                }
            }
            catch (Exception ex)
            {
                NotificationService.Notify(
                    new Radzen.NotificationMessage
                    {
                        Severity = Radzen.NotificationSeverity.Error,
                        Summary = "Σφάλμα",
                        Detail = ex.Message,
                        Duration = 3000
                    }
                );
            }
        }
    }
}
