/*
 * Runs a project detail page that loads one project with the floor and label lists, hooks change
 * events on the project, its jobs and its floors into an auto-save queue, and pushes queued
 * changes to the server one batch at a time under a lock. Remote update notifications from the
 * SignalR service request a reload, which waits while a save is pending or a text input has focus,
 * so that server data never overwrites on-screen edits. The page also adds comments
 * optimistically, imports floors from an Excel upload, opens maps and the phone dialer, and
 * changes project status. Each status change first forces pending edits to the server, then
 * navigates home. Dispose sets a flag that the async callbacks check and detaches every handler.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using Syrizo.Models;
using SyrizoCore.Helpers;
using SyrizoCore.Models;
using DrariVan.Services;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DrariVan.Components.Pages
{
    public partial class ProjectPage : ComponentBase, IDisposable
    {
        [Parameter] public int ProjectId { get; set; }
        [Parameter] public string UserRole { get; set; }
        public Project Project { get; set; }
        public string OntSerialNumber { get; set; }
        public List<Floor> Floors { get; set; }
        public List<Label> Labels { get; set; }

        /// <summary>
        /// Casts the current user to IdentityUser&lt;string&gt; and takes its user name, falling
        /// back to a Greek "unknown" label when there is no user or no name.
        /// </summary>
        private string _currentUserName =>
            ((Microsoft.AspNetCore.Identity.IdentityUser<string>)UserManager.CurrentUser)?.UserName ?? "Άγνωστος";
        /// <summary>
        /// Reads the Android secure setting that lists enabled accessibility services and shows its
        /// raw value in a 10-second info notification, using a placeholder text when the setting is
        /// null.
        /// </summary>
        private void DebugOteService()
        {
            var enabledServices = Android.Provider.Settings.Secure.GetString(
                Android.App.Application.Context.ContentResolver,
                "enabled_accessibility_services"
            ) ?? "ΚΕΝΟ";

            NotificationService.Notify(NotificationSeverity.Info, "Enabled Services", enabledServices, 10000);
        }
        /// <summary>
        /// Adds the comment optimistically: it is appended and rendered before the server call,
        /// then removed again with an error notification if the API reports failure. Text that is
        /// empty after trimming is ignored. The input is cleared before any await, so a repeated
        /// invocation sees empty text and returns.
        /// </summary>
        private async Task AddComment()
        {
            var txt = _newCommentText.Trim();
            if (string.IsNullOrEmpty(txt)) return;
            _newCommentText = string.Empty;

            var comment = new SyrizoCore.Models.Comment
            {
                ProjectId = Project.ID,
                UserName = _currentUserName,
                Text = txt,
                CreatedAt = DateTime.UtcNow
            };
            Project.CommentsChat.Add(comment);
            StateHasChanged();
            // Calls the page's JS function to scroll the element with id comments-thread to its
            // end.
            await JSRuntime.InvokeVoidAsync("scrollToBottom", "comments-thread");

            var saved = await SyrizoApi.AddComment(Project.ID, _currentUserName, txt);
            if (!saved)
            {
                // Removes the same instance that was added above, leaving other comments
                // untouched.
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
        /// Takes the first letter of the first and last words, or the first two characters of a
        /// single word. For example, "maria k papa" gives "MP", "anna" gives "AN", and "a" gives
        /// "A". A name that is blank after trimming gives an empty string.
        /// </summary>
        private string GetInitials(string userName)
        {
            userName = userName.Trim();
            var parts = userName.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length >= 2) return $"{parts[0][0]}{parts[^1][0]}".ToUpper();
            return userName.Length >= 2 ? userName[..2].ToUpper() : userName.ToUpper();
        }

        /// <summary>
        /// The hash of the name picks an index that GetAvatarFg computes the same way, so each
        /// background has the foreground at the same position in the other five-entry array.
        /// </summary>
        private string GetAvatarBg(string userName)
        {
            string[] colors = { "#9FE1CB", "#B5D4F4", "#CECBF6", "#FAC775", "#F4C0D1" };
            return colors[Math.Abs(userName.GetHashCode()) % colors.Length];
        }

        private string GetAvatarFg(string userName)
        {
            string[] colors = { "#085041", "#0C447C", "#3C3489", "#633806", "#72243E" };
            return colors[Math.Abs(userName.GetHashCode()) % colors.Length];
        }

        /// <summary>
        /// Converts dt from Greek local time to UTC before subtracting. For example, 90 minutes ago
        /// gives TotalHours 1.5, so "πριν 1ώ", and 3 days ago gives "πριν 3μ". From 7 days on it
        /// shows dt itself as dd/MM/yy. A timestamp in the future gives a negative difference and
        /// falls into the first branch.
        /// </summary>
        private string GetRelativeTime(DateTime dt)
        {
            var diff = DateTime.UtcNow - SyrizoCore.Helpers.GreekTime.ToUtc(dt);
            if (diff.TotalMinutes < 1) return "μόλις τώρα";
            if (diff.TotalHours < 1) return $"πριν {(int)diff.TotalMinutes}λ";
            if (diff.TotalDays < 1) return $"πριν {(int)diff.TotalHours}ώ";
            if (diff.TotalDays < 7) return $"πριν {(int)diff.TotalDays}μ";
            return dt.ToString("dd/MM/yy");
        }
        /// <summary>
        /// Loading order matters. Floors are fetched before the project so that Project.Floor can
        /// be swapped for the instance with the same ID from the Floors list, keeping the fetched
        /// object when no ID matches. Event hooks are attached only after Project is assigned.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            var (user, pass) = await OteSettings.LoadAsync();
            _oteUsername = user;
            _otePassword = pass;
            Floors = await SyrizoApi.GetFloors();
            Project = await SyrizoApi.GetProjectById(ProjectId);
            if (Project.Floor != null && Floors != null)
            {
                Project.Floor =
                    Floors.FirstOrDefault(f => f.ID == Project.Floor.ID) ?? Project.Floor;
            }
            Labels = await SyrizoApi.GetLabels();
            SubscribeProjectEvents();

            // Subscribed last, so remote updates start arriving only once the project and its
            // handlers exist.
            SignalRService.OnProjectUpdatedBy += HandleProjectUpdated;
        }
        /// <summary>
        /// Must be paired with UnsubscribeProjectEvents before Project is replaced. Otherwise
        /// changes on the discarded instance would still call QueueSave, which saves whatever
        /// Project is current.
        /// </summary>
        private void SubscribeProjectEvents()
        {
            if (Project == null) return;
            Project.PropertyChanged += Project_PropertyChanged;
            foreach (var job in Project.ProjectJobs)
                job.PropertyChanged += Job_PropertyChanged;
            foreach (var floor in Project.ProjectFloors)
                floor.ProjectFloorChanged += Floor_PropertyChanged;
        }

        private void UnsubscribeProjectEvents()
        {
            if (Project == null) return;
            Project.PropertyChanged -= Project_PropertyChanged;
            foreach (var job in Project.ProjectJobs)
                job.PropertyChanged -= Job_PropertyChanged;
            foreach (var floor in Project.ProjectFloors)
                floor.ProjectFloorChanged -= Floor_PropertyChanged;
        }

        /// <summary>
        /// An async void method is not awaited by anyone, so launcher failures, such as a malformed
        /// tel: URI, are caught and only logged.
        /// </summary>
        private async void MakeCall(string phoneNumber)
        {
            try
            {
                var uri = new Uri($"tel:{phoneNumber}");
                await Microsoft.Maui.ApplicationModel.Launcher.Default.OpenAsync(uri);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"MakeCall error: {ex.Message}");
            }
        }

        /// <summary>
        /// Async void event handler raised by the SignalR service. It drops events for other
        /// projects and events whose sender id matches this client's own ClientId. It then sets the
        /// reload flag and runs the reload on the component's dispatcher through InvokeAsync.
        /// </summary>
        private async void HandleProjectUpdated(int projectId, string senderId)
        {
            try
            {
                if (_disposed || projectId != ProjectId) return;
                // Ignore our own broadcast.
                if (!string.IsNullOrEmpty(senderId) && senderId == SyrizoApi.ClientId) return;

                _reloadRequested = true;
                await InvokeAsync(RunDeferredReloadAsync);
            }
            catch (TaskCanceledException) { }
            catch (ObjectDisposedException) { }
            catch (Exception ex)
            {
                Console.WriteLine($"HandleProjectUpdated error: {ex.Message}");
            }
        }

        // Runs the pending server fetch, but only once it is safe to do so.
        private async Task RunDeferredReloadAsync()
        {
            // The flag is cleared only right before an actual reload, so each early return keeps
            // the request pending.
            if (_disposed || _reloadRequested == false || Project == null)
                return;

            // After a failed save keep the on-screen values.
            if (_saveState == SaveState.Failed)
                return;

            // Never clobber on-screen edits with the server's copy.
            if (SavePending || await HasFocusedTextInputAsync())
            {
                ScheduleDeferredReload();
                return;
            }

            // Cleared before the await, so a notification arriving during the reload sets the flag
            // again and leads to another fetch.
            _reloadRequested = false;
            await ReloadProjectAsync();
        }

        // One pending retry, polling while the user is still editing.
        private void ScheduleDeferredReload()
        {
            // The flag allows only one pending delay at a time. Each retry waits 3 s, re-runs the
            // checks on the dispatcher, and schedules itself again while editing continues, which
            // gives polling every 3 s.
            if (_deferredReloadScheduled || _disposed) return;
            _deferredReloadScheduled = true;
            _ = Task.Run(async () =>
            {
                try
                {
                    await Task.Delay(3000);
                    _deferredReloadScheduled = false;
                    if (_disposed) return;
                    await InvokeAsync(RunDeferredReloadAsync);
                }
                catch { _deferredReloadScheduled = false; }
            });
        }

        // True while a text/date input has focus (user is still editing).
        private async Task<bool> HasFocusedTextInputAsync()
        {
            // Any JS interop failure counts as no focus, so the reload is not held back by it.
            try { return await JSRuntime.InvokeAsync<bool>("hasFocusedTextInput"); }
            catch { return false; }
        }

        /// <summary>
        /// Pending saves are flushed first so the fetched copy already contains local edits. Event
        /// hooks are moved from the old instance to the new one around the fetch.
        /// </summary>
        private async Task RefreshProjectAsync()
        {
            if (SavePending)
                await FlushSavesAsync();
            UnsubscribeProjectEvents();
            Project = await SyrizoApi.GetProjectById(ProjectId);
            SubscribeProjectEvents();
        }

        /// <summary>
        /// Refreshes the project and re-renders. Errors are only written to the console.
        /// </summary>
        private async Task ReloadProjectAsync()
        {
            try
            {
                await RefreshProjectAsync();
                StateHasChanged();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"ReloadProject error: {ex.Message}");
            }
        }

        // True while a save or a queued retry is pending.
        private bool SavePending =>
            Volatile.Read(ref _saveRunners) > 0 || _projectDirty || _jobsDirty;

        // Marks the project or its jobs as changed and pushes the change.
        private void QueueSave(bool jobs = false)
        {
            if (Project == null) return;
            if (jobs) _jobsDirty = true; else _projectDirty = true;
            _ = InvokeAsync(async () => { await FlushSavesAsync(); });
        }

        // Pushes the pending changes until the queue is empty. Returns true
        // only when everything reached the server.
        private async Task<bool> FlushSavesAsync()
        {
            var ok = true;
            // Incremented before waiting on the lock, so SavePending is already true while this
            // call is queued behind another save.
            Interlocked.Increment(ref _saveRunners);
            try
            {
                await _saveLock.WaitAsync();
                try
                {
                    while ((_projectDirty || _jobsDirty) && Project != null)
                    {
                        // The flags are read and cleared before the awaits. Changes that arrive
                        // during the request set them again, and the while loop then makes another
                        // pass.
                        var doProject = _projectDirty;
                        var doJobs = _jobsDirty;
                        _projectDirty = false;
                        _jobsDirty = false;
                        // Captured once so that both update calls send the same instance even if
                        // Project is replaced during an await.
                        var target = Project;
                        SetSaveState(SaveState.Saving, "");
                        try
                        {
                            if (doProject) await SyrizoApi.UpdateProject(target);
                            if (doJobs) await SyrizoApi.UpdateJobs(target);
                            SetSaveState(SaveState.Saved, "");
                        }
                        catch (Exception ex)
                        {
                            ok = false;
                            SetSaveState(SaveState.Failed, ex.Message);
                            if (!_disposed)
                            {
                                NotificationService.Notify(new NotificationMessage
                                {
                                    Severity = NotificationSeverity.Error,
                                    Summary = "Η αλλαγή ΔΕΝ αποθηκεύτηκε",
                                    Detail = ex.Message,
                                    Duration = 20000
                                });
                            }
                            // Stops the loop after the first failure. Flags set again in the
                            // meantime stay set for the next flush.
                            break;
                        }
                    }
                }
                finally
                {
                    _saveLock.Release();
                }
            }
            finally
            {
                // Decremented before the reload check, so this runner no longer counts toward
                // SavePending when a queued remote reload is evaluated.
                Interlocked.Decrement(ref _saveRunners);
                await RunDeferredReloadAsync(); // picks up a queued remote reload
            }
            return ok;
        }

        // Forces any focused text input to commit its pending onchange and
        // then pushes everything.
        private async Task<bool> FlushPendingSavesAsync()
        {
            // Asks the page's JS to commit the focused input, so its pending onchange reaches the
            // bound model and raises the change events.
            try { await JSRuntime.InvokeVoidAsync("forceCommitActiveInput"); }
            catch
            {
                // non-fatal - still flush whatever was already committed
            }
            // Let the jsinterop-delivered onchange callbacks reach the queue.
            await Task.Delay(100);
            // Returns false when any batch failed. Callers use this to abort, and the failure
            // notification has already been shown.
            return await FlushSavesAsync();
        }

        /// <summary>
        /// Fields are set before rendering so that the status text, icon and style methods read the
        /// new state. Entering Saved starts the timer that returns the indicator to Idle.
        /// </summary>
        private void SetSaveState(SaveState state, string error)
        {
            _saveState = state;
            _saveError = error ?? "";
            if (_disposed) return;
            try { StateHasChanged(); }
            catch
            {
                // Re-entrancy / disposed renderer - harmless
            }
            if (state == SaveState.Saved)
                _ = ClearSavedIndicatorAsync();
        }

        // A newer state change invalidates the pending "saved" fade.
        private async Task ClearSavedIndicatorAsync()
        {
            // Each call takes a new token. After 2.5 s, only the newest call resets the state, and
            // only if it is still Saved. For example, with Saved at t=0 and t=1 s, the first timer
            // wakes at 2.5 s with a stale token and exits, and the second clears the state at 3.5
            // s.
            var token = ++_savedIndicatorToken;
            try
            {
                await Task.Delay(2500);
                if (_disposed || token != _savedIndicatorToken || _saveState != SaveState.Saved) return;
                await InvokeAsync(() =>
                {
                    _saveState = SaveState.Idle;
                    StateHasChanged();
                });
            }
            catch
            {
                // component disposed meanwhile
            }
        }

        private string SaveStatusText()
        {
            if (_saveState == SaveState.Saving) return "Αποθήκευση...";
            if (_saveState == SaveState.Saved) return "Αποθηκεύτηκε";
            // Idle and Failed both reach this line, each with the current _saveError text.
            return "ΔΕΝ αποθηκεύτηκε: " + _saveError;
        }

        private string SaveStatusIcon() =>
            _saveState == SaveState.Saving ? "cloud_upload"
            : _saveState == SaveState.Saved ? "cloud_done"
            : "cloud_off";

        private string SaveStatusStyle()
        {
            // Red for Failed, green for Saved, grey for Saving and Idle.
            var color = _saveState == SaveState.Failed ? "#b00020"
                      : _saveState == SaveState.Saved ? "#2e7d32"
                      : "#666666";
            return $"display:flex; align-items:center; gap:6px; font-size:0.8rem; margin-bottom:4px; word-break:break-word; color:{color};";
        }

        public void Dispose()
        {
            // Set first so that in-flight handlers, deferred retries and the indicator timer see
            // it and stop before touching the component.
            _disposed = true;
            SignalRService.OnProjectUpdatedBy -= HandleProjectUpdated;
            UnsubscribeProjectEvents();
            _objectReference?.Dispose();
        }

        /// <summary>
        /// Imports floors only when the project has none yet. The upload is read fully into memory,
        /// with a 50 MB cap enforced by OpenReadStream. It is sent with the project's SR, and on
        /// success the project is refetched, which also flushes pending saves. A render is
        /// requested in every case, including errors.
        /// </summary>
        private async Task ImportFloors(InputFileChangeEventArgs e)
        {
            try
            {
                var file = e.File;
                if (file == null)
                    return;

                if (Project.ProjectFloors is { Count: > 0 })
                {

                    // A project that already has floors is left unchanged, without a message.
                    return;
                }


                using (var inMs = new MemoryStream())
                {
                    using var fileStream = file.OpenReadStream(50 * 1024 * 1024);
                    await fileStream.CopyToAsync(inMs);
                    inMs.Position = 0;
                    var upload = new UploadExcelFloorsFileType();
                    upload.FileName = file.Name;
                    upload.File = inMs.ToArray();
                    upload.SrProject = Project.SR;
                    var result = await SyrizoApi.PostFloorsExcel(upload);
                    if (result)
                    {
                        await RefreshProjectAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = "Σφάλμα",
                    Detail = ex.Message,
                    Duration = 4000
                });
            }
            finally
            {
                StateHasChanged();
            }
        }

        /// <summary>
        /// Maps an import floor code to a FloorName in the Floors list, returning null when nothing
        /// matches. For other codes the plus signs and leading zeros are removed and "ος" is
        /// appended. For example, "+03" becomes "3ος" and "+10" becomes "10ος". "+00" is matched
        /// explicitly, because trimming its zeros would leave an empty string.
        /// </summary>
        private Floor GetFloorByName(string floorName)
        {
            return floorName switch
            {
                "-02" => Floors.FirstOrDefault(f => f.FloorName == "2ο υπόγειο"),
                "-01" => Floors.FirstOrDefault(f => f.FloorName == "Υπόγειο"),
                "+00" => Floors.FirstOrDefault(f => f.FloorName == "Ισόγειο"),
                "+ΗΜ" => Floors.FirstOrDefault(f => f.FloorName == "Ημιόροφος"),
                _ => Floors.FirstOrDefault(f => f.FloorName == (floorName.Replace("+", "").TrimStart('0') + "ος"))
            };
        }
        private void Floor_PropertyChanged(object? sender, EventArgs e)
        {
            // Floor edits set the project flag, so they are saved through UpdateProject rather
            // than UpdateJobs.
            QueueSave(false);
        }

        private void Project_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // CompletedByUser records the current user's name
            if (e.PropertyName == nameof(Project.CompletedByUser))
            {
                // When the completion flag turns true, the name is stored as the part before '@'
                // of the current user name. When the flag turns false, the name is cleared to
                // null. Every property change then queues a project save.
                var currentUser = ((Microsoft.AspNetCore.Identity.IdentityUser<string>)UserManager.CurrentUser)?.UserName;
                Project.CompletedByUserName = Project.CompletedByUser
                    ? currentUser?.Split('@').FirstOrDefault() ?? currentUser
                    : null;
            }

            QueueSave(false);
        }

        /// <summary>
        /// Picks the map target in priority order: AddressCordinates used verbatim, then an address
        /// search when either coordinate is missing, then the coordinates themselves.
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
                    // TrimEnd removes trailing commas only. For example, an empty PostCode turns
                    // "Main 1,Athens," into "Main 1,Athens", while an empty middle part keeps its
                    // ",,".
                    string address = $"{Project.Address},{Project.City},{Project.PostCode}".TrimEnd(',');
                    string encoded = Uri.EscapeDataString(address);
                    url = $"https://www.google.com/maps/search/?api=1&query={encoded}";
                }
                else
                {
                    // Decimal commas are turned into dots. ReverseCordiantes set to true gives
                    // lat,lng, and false gives lng,lat.
                    var lat = Project.Latitude.Replace(",", ".");
                    var lng = Project.Longitude.Replace(",", ".");

                    url = Project.ReverseCordiantes
                        ? $"https://www.google.com/maps/place/{lat},{lng}"
                        : $"https://www.google.com/maps/place/{lng},{lat}";
                }

                await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri(url));
            }
            catch (Exception ex)
            {
                NotificationService.Notify(NotificationSeverity.Error, "Σφάλμα", ex.Message);
            }

        }

        /// <summary>
        /// Picks the cabinet target in priority order: the project's CabinetAddress, then the
        /// cabin's address, then the cabin's coordinates. Otherwise it shows an error.
        /// </summary>
        private async Task NavigateCabine()
        {
            try
            {
                if (string.IsNullOrEmpty(Project.CabinetAddress))
                {
                    var cabine = Project.Cabin;
                    if (cabine == null)
                    {
                        NotificationService.Notify(NotificationSeverity.Error, "Σφάλμα", "Δεν έχει οριστεί καμπίνα για το έργο.");
                        return;
                    }

                    if (!string.IsNullOrEmpty(cabine.Address))
                    {
                        var url = $"https://www.google.com/maps/search/?api=1&query={Uri.EscapeDataString(cabine.Address)}";
                        await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri(url));
                        return;
                    }

                    // Opens the map when both coordinates are present.
                    if (!string.IsNullOrEmpty(cabine.Latitude) && !string.IsNullOrEmpty(cabine.Longitude))
                    {
                        var url = $"https://www.google.com/maps/place/{cabine.Latitude},{cabine.Longitude}";
                        await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri(url));
                        return;
                    }

                    NotificationService.Notify(NotificationSeverity.Error, "Σφάλμα", "Η καμπίνα δεν έχει διεύθυνση ή συντεταγμένες.");
                    return;
                }

                {
                    var url = $"https://www.google.com/maps/search/?api=1&query={Uri.EscapeDataString(Project.CabinetAddress)}";
                    await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri(url));
                }
            }
            catch (Exception ex)
            {
                NotificationService.Notify(NotificationSeverity.Error, "Σφάλμα", ex.Message);
            }
        }

        /// <summary>
        /// Asks for confirmation, then forces the focused input to commit and flushes all saves. If
        /// the flush fails it returns, so the status is never changed over unsaved edits. It then
        /// updates the status by project ID only and navigates home.
        /// </summary>
        private async Task UpdateStatus()
        {
            try
            {
                var options = new ConfirmOptions
                {
                    OkButtonText = "Ναι",
                    CancelButtonText = "Όχι",
                };
                var result = await DialogService.Confirm("Είστε σίγουροι ότι θέλετε να ολοκληρώσετε το έργο και να ενημερώσετε σε Μέτρηση OTDR;", "Επιβεβαίωση", options);
                if (result == false)
                {
                    return;
                }
                // Commit the still-focused input's text before changing the status.
                if (!await FlushPendingSavesAsync()) return;
                await SyrizoApi.UpdateProjectStatus(Project.ID);
                NotificationService.Notify(NotificationSeverity.Success, "Ενημέρωση έργου", "Επιτυχής ενημέρωση έργου", 3000);
                NavigationManager.NavigateTo("/", false, false);
            }
            catch (Exception ex)
            {
                NotificationService.Notify(NotificationSeverity.Error, "Σφάλμα", ex.Message);
            }
        }
        /// <summary>
        /// Same confirm, flush and navigate flow. It sends status 4 with the user name, or "mobile"
        /// when there is none.
        /// </summary>
        private async Task UpdateStatusToAwaitAutopsy()
        {
            try
            {
                var options = new ConfirmOptions
                {
                    OkButtonText = "Ναι",
                    CancelButtonText = "Όχι",
                };
                var result = await DialogService.Confirm("Είστε σίγουροι ότι θέλετε να ολοκληρώσετε το έργο και να ενημερώσετε σε αναμονή ολοκλήρωσης αυτοψίας;", "Επιβεβαίωση", options);
                if (result == false)
                {
                    return;
                }
                if (!await FlushPendingSavesAsync()) return;
                var cUser = ((Microsoft.AspNetCore.Identity.IdentityUser<string>)UserManager.CurrentUser)?.UserName ?? "mobile";
                await SyrizoApi.UpdateProjectStatusTo(Project.ID, 4, cUser);
                NotificationService.Notify(NotificationSeverity.Success, "Ενημέρωση έργου", "Επιτυχής ενημέρωση έργου", 3000);
                NavigationManager.NavigateTo("/", false, false);
            }
            catch (Exception ex)
            {
                NotificationService.Notify(NotificationSeverity.Error, "Σφάλμα", ex.Message);
            }
        }
        /// <summary>
        /// Same flow as the other status changes, sending status 11.
        /// </summary>
        private async Task UpdateStatusCompleteConstraction()
        {
            try
            {
                var options = new ConfirmOptions
                {
                    OkButtonText = "Ναι",
                    CancelButtonText = "Όχι",
                };
                var result = await DialogService.Confirm("Είστε σίγουροι ότι θέλετε να ολοκληρώσετε το έργο και να ενημερώσετε σε ολοκλήρωση κατασκευής;", "Επιβεβαίωση", options);
                if (result == false)
                {
                    return;
                }
                if (!await FlushPendingSavesAsync()) return;
                var cUser = ((Microsoft.AspNetCore.Identity.IdentityUser<string>)UserManager.CurrentUser)?.UserName ?? "mobile";
                await SyrizoApi.UpdateProjectStatusTo(Project.ID, 11, cUser);
                NotificationService.Notify(NotificationSeverity.Success, "Ενημέρωση έργου", "Επιτυχής ενημέρωση έργου", 3000);
                NavigationManager.NavigateTo("/", false, false);
            }
            catch (Exception ex)
            {
                NotificationService.Notify(NotificationSeverity.Error, "Σφάλμα", ex.Message);
            }
        }
        /// <summary>
        /// Same flow as the other status changes, sending status 8.
        /// </summary>
        private async Task UpdateStatusToPending()
        {
            try
            {
                var options = new ConfirmOptions
                {
                    OkButtonText = "Ναι",
                    CancelButtonText = "Όχι",
                };
                var result = await DialogService.Confirm("Είστε σίγουροι ότι θέλετε να ολοκληρώσετε το έργο και να ενημερώσετε σε εκκρεμότητα;", "Επιβεβαίωση", options);
                if (result == false)
                {
                    return;
                }
                if (!await FlushPendingSavesAsync()) return;
                var cUser = ((Microsoft.AspNetCore.Identity.IdentityUser<string>)UserManager.CurrentUser)?.UserName ?? "mobile";
                await SyrizoApi.UpdateProjectStatusTo(Project.ID, 8, cUser);
                NotificationService.Notify(NotificationSeverity.Success, "Ενημέρωση έργου", "Επιτυχής ενημέρωση έργου", 3000);
                NavigationManager.NavigateTo("/", false, false);
            }
            catch (Exception ex)
            {
                NotificationService.Notify(NotificationSeverity.Error, "Σφάλμα", ex.Message);
            }
        }
        /// <summary>
        /// Same flow as the other status changes, sending status 9.
        /// </summary>
        private async Task UpdateStatusToActivate()
        {
            try
            {
                var options = new ConfirmOptions
                {
                    OkButtonText = "Ναι",
                    CancelButtonText = "Όχι",
                };
                var result = await DialogService.Confirm("Είστε σίγουροι ότι θέλετε να ολοκληρώσετε το έργο και να ενημερώσετε προς ενεργοποίηση;", "Επιβεβαίωση", options);
                if (result == false)
                {
                    return;
                }
                if (!await FlushPendingSavesAsync()) return;
                var cUser = ((Microsoft.AspNetCore.Identity.IdentityUser<string>)UserManager.CurrentUser)?.UserName ?? "mobile";
                await SyrizoApi.UpdateProjectStatusTo(Project.ID, 9, cUser);
                NotificationService.Notify(NotificationSeverity.Success, "Ενημέρωση έργου", "Επιτυχής ενημέρωση έργου", 3000);
                NavigationManager.NavigateTo("/", false, false);
            }
            catch (Exception ex)
            {
                NotificationService.Notify(NotificationSeverity.Error, "Σφάλμα", ex.Message);
            }
        }
        /// <summary>
        /// Same flow as the other status changes, sending status 17.
        /// </summary>
        private async Task UpdateStatusToReadyAutopsy()
        {
            try
            {
                var options = new ConfirmOptions
                {
                    OkButtonText = "Ναι",
                    CancelButtonText = "Όχι",
                };
                var result = await DialogService.Confirm("Είστε σίγουροι ότι θέλετε να ολοκληρώσετε το έργο και να ενημερώσετε σε έτοιμες αυτοψίες;", "Επιβεβαίωση", options);
                if (result == false)
                {
                    return;
                }
                if (!await FlushPendingSavesAsync()) return;
                var cUser = ((Microsoft.AspNetCore.Identity.IdentityUser<string>)UserManager.CurrentUser)?.UserName ?? "mobile";
                await SyrizoApi.UpdateProjectStatusTo(Project.ID, 17, cUser);

                NotificationService.Notify(NotificationSeverity.Success, "Ενημέρωση έργου", "Επιτυχής ενημέρωση έργου", 3000);
                NavigationManager.NavigateTo("/", false, false);
            }
            catch (Exception ex)
            {
                NotificationService.Notify(NotificationSeverity.Error, "Σφάλμα", ex.Message);
            }
        }

        /// <summary>
        /// Job edits set the jobs flag, so the next flush pass calls UpdateJobs for them.
        /// </summary>
        private void Job_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            QueueSave(true);
        }
    }
}
