/*
 * The Blazor home page of a MAUI app, built by hand with a RenderTreeBuilder and Radzen components
 * instead of Razor markup. On first load it signs in with stored credentials; otherwise the login
 * form calls Login. Either path fills role-specific project lists through LoadProjectsForUser,
 * then renders a search box, a date-driven construction list and one collapsible section per
 * non-empty list. After sign-in a SignalR event refreshes single projects in place through
 * HandleProjectUpdated, and DateChanged, RefreshProjects and SearchString each rework one part of
 * the shared list fields before asking for a re-render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syrizo.Models;
using Syrizo.Services;
using DrariVan.Services;
using Radzen;
using Radzen.Blazor;
using System.Linq.Expressions;

namespace DrariVan.Components.Pages
{
    /// <summary>
    /// The route attribute makes this component the app's root page, so its OnInitializedAsync runs
    /// each time the root is opened.
    /// </summary>
    [Route("/")]
    public class Home : ComponentBase, IDisposable
    {
        [Inject] OteAutomationService OteService { get; set; }
        [Inject] DrariVan.Services.SignalRService SignalRService { get; set; }
        /// <summary>
        /// The day of the construction list, starting at the moment the page is created.
        /// LoadProjectsForUser and RefreshProjects read it, and the date picker's ValueChanged
        /// binding writes it.
        /// </summary>
        DateTime date = DateTime.Now;
        /// <summary>
        /// Two-way bound to the search box. SearchString works on the raw input value and never
        /// reads this property; SelectProject resets it to empty.
        /// </summary>
        public string SearchTerm { get; set; }
        /// <summary>
        /// Reloads only the daily construction list, for the day passed in. The other lists keep
        /// their contents. A failed load keeps the list as it was and is shown in an alert.
        /// </summary>
        private async void DateChanged(DateTime value)
        {
            try
            {
                // Only the projects field is replaced; the date field is not written here, so
                // RefreshProjects loads the day held by the picker binding.
                projects = await SyrizoApi.GetProjects(value, UserManager.CurrentUser);
            }
            catch (Exception ex)
            {
                await DialogService.Alert("Δεν ήταν δυνατή η σύνδεση: " + ex.Message, "Σφάλμα σύνδεσης", options: new AlertOptions() { OkButtonText = "Αποδοχή" });
            }

            // Runs on success and on failure alike, so the page re-renders after the alert is
            // closed.
            this.StateHasChanged();
        }
        /// <summary>
        /// Reached by clicking a search result card built in BuildSearchResult.
        /// </summary>
        public void SelectProject(Project project)
        {
            // Clearing the term and the results before navigating means the result card is gone if
            // this page is shown again with the same component instance.
            SearchTerm = String.Empty;
            SearchResults = new List<Project>();
            this.StateHasChanged();
            // The user's role forms the last route segment; for a project with ID 42 and role
            // "OTDR" the target is "/project/edit/42/OTDR".
            NavigationManager.NavigateTo($"/project/edit/{project.ID}/{UserManager.CurrentUser.Role}");
        }
        /// <summary>
        /// Reuses the date kept by the picker's ValueChanged binding, so it reloads the day
        /// currently shown. A failed load is shown as in DateChanged.
        /// </summary>
        private async void RefreshProjects()
        {
            try
            {
                // Unlike LoadProjectsForUser, this reloads the daily list for any role, including
                // Autopsy and OTDR users whose construction section otherwise stays empty.
                projects = await SyrizoApi.GetProjects(date, UserManager.CurrentUser);
            }
            catch (Exception ex)
            {
                await DialogService.Alert("Δεν ήταν δυνατή η σύνδεση: " + ex.Message, "Σφάλμα σύνδεσης", options: new AlertOptions() { OkButtonText = "Αποδοχή" });
            }

            this.StateHasChanged();

        }

        [Inject] NavigationManager NavigationManager { get; set; }
        [Inject] UserManager UserManager { get; set; }
        [Inject] DialogService DialogService { get; set; }
        [Inject] SyrizoApi SyrizoApi { get; set; }
        /// <summary>
        /// Daily construction list for the picked date. Null means not loaded or not fetched for
        /// the current role; BuildConstructionSection then shows no cards.
        /// </summary>
        private List<Project>? projects;

        /// <summary>
        /// Each of these lists is filled by LoadProjectsForUser only for the roles that need it, so
        /// null marks a section that the renderer leaves out.
        /// </summary>
        private List<Project>? autopsyProjects;
        private List<Project>? FaultProjects;
        private List<Project>? remainingProjects;
        private List<Project>? remainingPhotosProjects;
        private List<Project>? otdrProjects;
        private List<Project>? toActivationProjects;
        private List<Project> holdToActivateAutpsyProjects;
        private List<Project> doneAutopsyProjects;
        private List<Project>? CheckConstructionProjects;
        /// <summary>
        /// Starts as an empty list rather than null and is reset to empty on each load; it is
        /// filled only when the user's Constructor has ViewBalader set.
        /// </summary>
        private List<Project> _baladerList = new List<Project>();
        /// <summary>
        /// Flat list of matches from every loaded list, rebuilt by SearchString on each input
        /// event; the results card is rendered only while it holds at least one project.
        /// </summary>
        public List<Project> SearchResults { get; set; } = new List<Project>();
        /// <summary>
        /// Labels and statuses are fetched once per sign-in and passed unchanged to every
        /// ProjectCard built in BuildCards.
        /// </summary>
        private List<Label> labels;
        private List<Status> statuses;
        /// <summary>
        /// Bound to the login form fields, and also filled from storage on start-up so the
        /// automatic sign-in can reuse them.
        /// </summary>
        private string username = String.Empty, password = String.Empty;


        /// <summary>
        /// Both are deferred LINQ GroupBy queries over the autopsy and balader lists, so each
        /// enumeration regroups the current list contents; an in-place replacement by
        /// HandleProjectUpdated shows up on the next render without rebuilding them.
        /// </summary>
        IEnumerable<IGrouping<string, Project>>? GroupedProjects;
        IEnumerable<IGrouping<string, Project>>? BaladerProjects;
        protected override async Task OnInitializedAsync()
        {
            // ✅ Subscribe FIRST, before any awaits
            UserManager.UserStateChanged += UserStateChanged;

            // Both stored values must be non-empty for the automatic sign-in; otherwise the method
            // ends after the subscription and the login form is rendered.
            username = Microsoft.Maui.Storage.Preferences.Get("username", "");
            password = await LoadStoredPassword();
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                try
                {
                    // Setting CurrentUser is what switches BuildRenderTree from the login form to
                    // the project view.
                    UserManager.CurrentUser = await SyrizoApi.Login(username, password);
                    Console.WriteLine("=== Login completed ===");
                    Console.WriteLine($"UserManager hash: {UserManager.GetHashCode()}");
                    Console.WriteLine($"CurrentUser: {UserManager.CurrentUser?.UserName ?? "NULL"}");
                    // A null user means the stored credentials were rejected, so the username and
                    // the password are removed from both Preferences and SecureStorage; the next
                    // start then shows the login form instead of retrying the same pair.
                    if (UserManager.CurrentUser == null)
                    {
                        Microsoft.Maui.Storage.Preferences.Remove("username");
                        Microsoft.Maui.Storage.Preferences.Remove("password");
                        Microsoft.Maui.Storage.SecureStorage.Default.Remove("password");
                        await DialogService.Alert("Σφάλμα σύνδεσης χρήστη, παρακαλώ ελέγξτε το όνομα χρήστη και τον κωδικό!", "Σφάλμα σύνδεσης χρήστη.", options: new AlertOptions() { OkButtonText = "Αποδοχή" });
                        // Returning here skips the SignalR start and subscription below, so no
                        // live updates arrive without a signed-in user.
                        return;
                    }

                    // Lists are loaded only after the user object is known, because every request
                    // is made with UserManager.CurrentUser.
                    await LoadProjectsForUser();
                }
                catch (Exception ex)
                {
                    await DialogService.Alert("Δεν ήταν δυνατή η σύνδεση: " + ex.Message, "Σφάλμα σύνδεσης", options: new AlertOptions() { OkButtonText = "Αποδοχή" });
                }
                // Reached after a successful load and also after an exception caught above, but
                // not after the rejected-credentials return; StartAsync is called without
                // awaiting, and the handler is attached right after it.
                SignalRService.StartAsync();
                SignalRService.OnProjectUpdated += HandleProjectUpdated;
            }
        }
        /// <summary>
        /// Called by SignalRService with the ID of a changed project. Fetches a fresh copy and
        /// swaps it into every list that holds a project with that ID, then re-renders.
        /// </summary>
        private async void HandleProjectUpdated(int projectId)
        {
            try
            {
                // InvokeAsync runs the body on the component's dispatcher, so the list writes and
                // StateHasChanged happen on the renderer's context whatever thread raises the
                // event.
                await InvokeAsync(async () =>
                {
                    // After a sign-out the update is dropped before any request is made.
                    if (UserManager.CurrentUser == null) return;

                    // A null result leaves every list as it was.
                    var updated = await SyrizoApi.GetProjectById(projectId);
                    if (updated == null) return;

                    // The same project may sit in several lists, so each list is checked; projects
                    // not already present are never added, and the grouped views follow because
                    // they regroup these same list instances.
                    ReplaceInList(projects, updated);
                    ReplaceInList(autopsyProjects, updated);
                    ReplaceInList(remainingProjects, updated);
                    ReplaceInList(remainingPhotosProjects, updated);
                    ReplaceInList(otdrProjects, updated);
                    ReplaceInList(toActivationProjects, updated);
                    ReplaceInList(holdToActivateAutpsyProjects, updated);
                    ReplaceInList(doneAutopsyProjects, updated);
                    ReplaceInList(CheckConstructionProjects, updated);
                    ReplaceInList(FaultProjects, updated);
                    ReplaceInList(_baladerList, updated);

                    // One re-render after all lists are patched, not one per list.
                    StateHasChanged();
                });
            }
            catch (TaskCanceledException)
            {
                // navigation/dispose happened mid-await — benign
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Home.HandleProjectUpdated error: {ex.Message}");
            }
        }

        /// <summary>
        /// Replaces the first element whose ID equals the updated project's ID. For IDs [3, 7, 9]
        /// and an update with ID 7, index 1 is overwritten; an update with ID 5 gives index -1 and
        /// changes nothing. A null list is skipped.
        /// </summary>
        private void ReplaceInList(List<Project>? list, Project updated)
        {
            if (list == null) return;
            var idx = list.FindIndex(p => p.ID == updated.ID);
            if (idx >= 0) list[idx] = updated;
        }

        /// <summary>
        /// Re-renders on any user state change raised by UserManager, marshalled through
        /// InvokeAsync so it is valid from any thread.
        /// </summary>
        private async void UserStateChanged(object? sender, EventArgs e)
        {
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Unsubscribes so server updates and user changes no longer call into this page after it
        /// is gone.
        /// </summary>
        public void Dispose()
        {
            SignalRService.OnProjectUpdated -= HandleProjectUpdated;
            UserManager.UserStateChanged -= UserStateChanged;
        }
        /// <summary>
        /// Runs after either sign-in path. Fetches statuses and labels, then the lists for the
        /// user's role one request at a time, and renders once at the end; if a request throws,
        /// lists fetched before it keep their data, later ones stay null, and the caller shows the
        /// alert.
        /// </summary>
        private async Task LoadProjectsForUser()
        {
            // A sign-in after a log out on this page shows nothing of the previous user.
            projects = autopsyProjects = FaultProjects = remainingProjects = remainingPhotosProjects = otdrProjects = toActivationProjects = holdToActivateAutpsyProjects = doneAutopsyProjects = CheckConstructionProjects = null;
            _baladerList = new List<Project>(); GroupedProjects = BaladerProjects = null; SearchResults = new List<Project>();
            // Statuses and labels come first because every ProjectCard rendered later receives
            // them.
            statuses = await SyrizoApi.GetStatuses();
            labels = await SyrizoApi.GetLabels();

            // Role names are compared with the case-sensitive string Equals, so only the exact
            // text "Autopsy" or "OTDR" selects those branches; any other role gets the full set of
            // construction lists.
            if (UserManager.CurrentUser.Role.Equals("Autopsy"))
            {
                // The autopsy list is grouped by City only when it is not null, so a null result
                // leaves GroupedProjects null and the grouped section hidden.
                autopsyProjects = await SyrizoApi.GetAutopsyProjects(UserManager.CurrentUser);
                if (autopsyProjects != null)
                    GroupedProjects = autopsyProjects.GroupBy(p => p.City);

                holdToActivateAutpsyProjects = await SyrizoApi.GetHoldToActivateAutopsyProjects(UserManager.CurrentUser);

                doneAutopsyProjects = await SyrizoApi.GetDoneAutopsyProjects(UserManager.CurrentUser);
            }
            else if (UserManager.CurrentUser.Role.Equals("OTDR"))
            {
                // OTDR users get only this list; every other list stays null after the reset
                // above, so their sections are hidden.
                toActivationProjects = await SyrizoApi.GetToActivationProjects(UserManager.CurrentUser);
            }
            else
            {
                // The daily list uses the date field, which on first load is the day the page was
                // created.
                projects = await SyrizoApi.GetProjects(date, UserManager.CurrentUser);
                remainingProjects = await SyrizoApi.GetRemainingProjects(UserManager.CurrentUser);
                remainingPhotosProjects = await SyrizoApi.GetRemainingPhotosProjects(UserManager.CurrentUser);
                otdrProjects = await SyrizoApi.GetOTDRProjects(UserManager.CurrentUser);
                toActivationProjects = await SyrizoApi.GetToActivationProjects(UserManager.CurrentUser);
                FaultProjects = await SyrizoApi.GetFaultProjects(UserManager.CurrentUser);
                CheckConstructionProjects = await SyrizoApi.GetCheckConstructionProjects(UserManager.CurrentUser);
            }
            // The balader list is added on top of whichever role branch ran, only when the user
            // has a Constructor whose ViewBalader flag is set.
            if (UserManager.CurrentUser.Constructor != null)
                if (UserManager.CurrentUser.Constructor.ViewBalader)
                {
                    _baladerList = await SyrizoApi.GetBalanderProjects(UserManager.CurrentUser);
                    // Grouping by City feeds BuildGroupedSection; each distinct City value becomes
                    // one nested fieldset.
                    BaladerProjects = _baladerList.GroupBy(p => p.City);
                }

            StateHasChanged(); // Refresh the UI
        }
        /// <summary>
        /// Builds SearchResults from every loaded list for the raw input text. An empty or null
        /// value only clears the results and returns.
        /// </summary>
        void SearchString(string value)
        {
            // This early return calls no StateHasChanged itself; the re-render comes from the
            // EventCallback that invoked this handler.
            if (String.IsNullOrEmpty(value))
            {
                SearchResults = new List<Project>();
                return;
            }

            // A fresh list each time, so results never pile up across keystrokes.
            SearchResults = new List<Project>();

            // Because && binds tighter than ||, each clause reads "field is not null and contains
            // the text", and a project matches if any one of SR, BuildingID, Address,
            // OrderTelephone, City or AK contains it, ignoring case. For input "ab", an SR of
            // "XAB1" matches.
            var result1 = projects?.Where(a => a.SR != null && a.SR.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.BuildingID != null && a.BuildingID.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.Address != null && a.Address.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.OrderTelephone != null && a.OrderTelephone.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.City != null && a.City.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.AK != null && a.AK.Contains(value, StringComparison.OrdinalIgnoreCase));
            // A null list gives a null query through the ?. operator and is skipped; an empty list
            // adds nothing.
            if (result1 != null)
                SearchResults.AddRange(result1);

            var result2 = autopsyProjects?.Where(a => a.SR != null && a.SR.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.BuildingID != null && a.BuildingID.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.Address != null && a.Address.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.OrderTelephone != null && a.OrderTelephone.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.City != null && a.City.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.AK != null && a.AK.Contains(value, StringComparison.OrdinalIgnoreCase));
            if (result2 != null)
                SearchResults.AddRange(result2);

            var result3 = FaultProjects?.Where(a => a.SR != null && a.SR.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.BuildingID != null && a.BuildingID.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.Address != null && a.Address.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.OrderTelephone != null && a.OrderTelephone.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.City != null && a.City.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.AK != null && a.AK.Contains(value, StringComparison.OrdinalIgnoreCase));
            if (result3 != null)
                SearchResults.AddRange(result3);

            var result4 = otdrProjects?.Where(a => a.SR != null && a.SR.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.BuildingID != null && a.BuildingID.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.Address != null && a.Address.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.OrderTelephone != null && a.OrderTelephone.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.City != null && a.City.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.AK != null && a.AK.Contains(value, StringComparison.OrdinalIgnoreCase));
            if (result4 != null)
                SearchResults.AddRange(result4);

            var result5 = toActivationProjects?.Where(a => a.SR != null && a.SR.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.BuildingID != null && a.BuildingID.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.Address != null && a.Address.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.OrderTelephone != null && a.OrderTelephone.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.City != null && a.City.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.AK != null && a.AK.Contains(value, StringComparison.OrdinalIgnoreCase));
            if (result5 != null)
                SearchResults.AddRange(result5);

            var result6 = remainingProjects?.Where(a => a.SR != null && a.SR.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.BuildingID != null && a.BuildingID.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.Address != null && a.Address.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.OrderTelephone != null && a.OrderTelephone.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.City != null && a.City.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.AK != null && a.AK.Contains(value, StringComparison.OrdinalIgnoreCase));
            if (result6 != null)
                SearchResults.AddRange(result6);

            var result7 = remainingPhotosProjects?.Where(a => a.SR != null && a.SR.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.BuildingID != null && a.BuildingID.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.Address != null && a.Address.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.OrderTelephone != null && a.OrderTelephone.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.City != null && a.City.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                a.AK != null && a.AK.Contains(value, StringComparison.OrdinalIgnoreCase));
            if (result7 != null)
                SearchResults.AddRange(result7);

            // The balader list is searched through its City groups, flattened back into one
            // sequence, so it holds the same projects as _baladerList.
            var result8 = BaladerProjects?.SelectMany(g => g).Where(a => a.SR != null && a.SR.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                            a.BuildingID != null && a.BuildingID.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                            a.Address != null && a.Address.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                            a.OrderTelephone != null && a.OrderTelephone.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                            a.City != null && a.City.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                            a.AK != null && a.AK.Contains(value, StringComparison.OrdinalIgnoreCase));
            if (result8 != null)
                SearchResults.AddRange(result8);

            var result9 = holdToActivateAutpsyProjects?.Where(a => a.SR != null && a.SR.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                            a.BuildingID != null && a.BuildingID.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                            a.Address != null && a.Address.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                            a.OrderTelephone != null && a.OrderTelephone.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                            a.City != null && a.City.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                            a.AK != null && a.AK.Contains(value, StringComparison.OrdinalIgnoreCase));
            if (result9 != null)
                SearchResults.AddRange(result9);

            // This query is built here but added only after the check-construction results, so
            // done autopsy matches come last in the result order.
            var result10 = doneAutopsyProjects?.Where(a => a.SR != null && a.SR.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                                a.BuildingID != null && a.BuildingID.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                                a.Address != null && a.Address.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                                a.OrderTelephone != null && a.OrderTelephone.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                                a.City != null && a.City.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                                a.AK != null && a.AK.Contains(value, StringComparison.OrdinalIgnoreCase));

            // Results are appended in a fixed list order: daily, autopsy, fault, OTDR,
            // to-activation, remaining, remaining photos, balader, hold-to-activate,
            // check-construction, done autopsy. No duplicates are removed, so a project held in
            // two lists appears twice.
            var result11 = CheckConstructionProjects?.Where(a => a.SR != null && a.SR.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                                a.BuildingID != null && a.BuildingID.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                                a.Address != null && a.Address.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                                a.OrderTelephone != null && a.OrderTelephone.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                                a.City != null && a.City.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                                a.AK != null && a.AK.Contains(value, StringComparison.OrdinalIgnoreCase));
            if (result11 != null)
            {
                SearchResults.AddRange(result11);
            }

            if (result10 != null)
            {
                SearchResults.AddRange(result10);
            }

            // The results card in BuildRenderTree reads SearchResults directly, so this re-render
            // is what shows the new matches.
            StateHasChanged();
        }

        /// <summary>
        /// Returns the SecureStorage password when it is non-empty. Otherwise it reads the
        /// Preferences entry and, if that is non-empty, copies it into SecureStorage and removes it
        /// from Preferences before returning it. With neither set it returns the empty string,
        /// which blocks the automatic sign-in.
        /// </summary>
        private static async Task<string> LoadStoredPassword()
        {
            var stored = await Microsoft.Maui.Storage.SecureStorage.Default.GetAsync("password");
            if (!string.IsNullOrEmpty(stored))
                return stored;

            var legacy = Microsoft.Maui.Storage.Preferences.Get("password", "");
            if (!string.IsNullOrEmpty(legacy))
            {
                // The copy is written before the Preferences entry is removed, so the password is
                // held in at least one store at every step.
                await Microsoft.Maui.Storage.SecureStorage.Default.SetAsync("password", legacy);
                Microsoft.Maui.Storage.Preferences.Remove("password");
            }
            return legacy;
        }

        /// <summary>
        /// Removes the Preferences entry in every case. An empty value also removes the
        /// SecureStorage entry; any other value overwrites it.
        /// </summary>
        private static async Task StorePassword(string value)
        {
            Microsoft.Maui.Storage.Preferences.Remove("password");
            if (string.IsNullOrEmpty(value))
                Microsoft.Maui.Storage.SecureStorage.Default.Remove("password");
            else
                await Microsoft.Maui.Storage.SecureStorage.Default.SetAsync("password", value);
        }

        /// <summary>
        /// Bound to the login button. Saves the entered credentials, signs in and, on success,
        /// starts live updates and loads the lists.
        /// </summary>
        private async Task Login()
        {
            // Both values are stored before the sign-in request, so they are kept even when the
            // login fails or throws; the automatic sign-in path then finds them on the next start.
            Microsoft.Maui.Storage.Preferences.Set("username", username);
            await StorePassword(password);
            try
            {
                UserManager.CurrentUser = await SyrizoApi.Login(username, password);
                Console.WriteLine("=== Login completed ===");
                Console.WriteLine($"UserManager hash: {UserManager.GetHashCode()}");
                Console.WriteLine($"CurrentUser: {UserManager.CurrentUser?.UserName ?? "NULL"}");
                // A rejected login keeps the login form, because CurrentUser stays null and
                // BuildRenderTree renders only the form.
                if (UserManager.CurrentUser == null)
                {
                    await DialogService.Alert("Σφάλμα σύνδεσης χρήστη...", "Σφάλμα", options: new AlertOptions() { OkButtonText = "Αποδοχή" });
                    return;
                }
                // Live updates start as on the automatic sign-in; the handler is subscribed once
                // even after a log out and a new sign-in on this page.
                SignalRService.StartAsync();
                SignalRService.OnProjectUpdated -= HandleProjectUpdated;
                SignalRService.OnProjectUpdated += HandleProjectUpdated;

                // Loading after the subscription means an update that arrives during the load is
                // applied to whichever lists are already filled.
                await LoadProjectsForUser();
            }
            catch (Exception ex)
            {
                // Any exception from storage-free steps, the login request, the SignalR start or
                // the list loading ends here as one alert; CurrentUser may already be set at this
                // point.
                await DialogService.Alert("Δεν ήταν δυνατή η σύνδεση: " + ex.Message, "Σφάλμα σύνδεσης", options: new AlertOptions() { OkButtonText = "Αποδοχή" });
            }
        }
        private void FocusLost(FocusEventArgs e)
        {
            var a = e.ToString();
        }

        /// <summary>
        /// Shared by every fieldset on the page; the negative side margins widen the sections past
        /// their container's padding.
        /// </summary>
        private const string FieldsetStyle = "margin-top:10px;margin-left:-15px; margin-right:-15px;";

        /// <summary>
        /// Renders only the login form while no user is signed in. Otherwise it renders the search
        /// box, the results card and then the sections in a fixed order, each shown only when its
        /// list holds projects and the role allows it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (UserManager.CurrentUser == null)
            {
                BuildLoginForm(builder);
                return;
            }

            // Sequence numbers are fixed per call site, which lets the Blazor diff match frames
            // between renders; helpers are wrapped in regions so their own numbering starting at 0
            // does not clash with these.
            builder.OpenComponent<RadzenTextBox>(0);
            // Each input event runs SearchString with the current text, so results update on every
            // keystroke rather than on blur.
            builder.AddComponentParameter(1, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, args => SearchString(args.Value?.ToString())));
            builder.AddComponentParameter(2, "onfocusout", EventCallback.Factory.Create<FocusEventArgs>(this, FocusLost));
            builder.AddComponentParameter(3, "Placeholder", "Αναζήτηση...");
            builder.AddComponentParameter(4, "Style", "width:200px; margin-left:10px; margin-right:10px;");
            // Value, ValueChanged and ValueExpression together form the same two-way binding that
            // @bind-Value would produce in markup.
            builder.AddComponentParameter(5, "Value", SearchTerm);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SearchTerm = value));
            builder.AddComponentParameter(7, "ValueExpression", (Expression<Func<string>>)(() => SearchTerm));
            builder.CloseComponent();

            if (SearchResults != null && SearchResults.Count > 0)
            {
                builder.OpenComponent<RadzenCard>(8);
                // The child content is a lambda that reads SearchResults when the card renders, so
                // the list shown is the one present at that render.
                builder.AddAttribute(9, "ChildContent", (RenderFragment)(cardBuilder =>
                {
                    cardBuilder.OpenComponent<RadzenStack>(0);
                    cardBuilder.AddComponentParameter(1, "Orientation", Radzen.Orientation.Vertical);
                    cardBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(stackBuilder =>
                    {
                        foreach (var project in SearchResults)
                        {
                            BuildSearchResult(stackBuilder, project);
                        }
                    }));
                    cardBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }

            // Autopsy users get their three autopsy sections first; the checks below hide most
            // other sections for this role.
            if (UserManager.CurrentUser.Role.Equals("Autopsy"))
            {
                if (GroupedProjects != null)
                {
                    builder.OpenRegion(10);
                    // The title ends with the ungrouped count, so 12 autopsy projects across three
                    // cities give a title ending in " - 12"; collapsed is true, so every city
                    // group starts folded.
                    BuildGroupedSection(builder, "Αυτοψίες - " + autopsyProjects.Count, GroupedProjects, true, false);
                    builder.CloseRegion();
                }
                if (holdToActivateAutpsyProjects != null && holdToActivateAutpsyProjects.Count > 0)
                {
                    builder.OpenRegion(11);
                    BuildProjectSection(builder, "Αναμονή ολοκλήρωσης αυτοψίας", holdToActivateAutpsyProjects);
                    builder.CloseRegion();
                }
                if (doneAutopsyProjects != null && doneAutopsyProjects.Count > 0)
                {
                    builder.OpenRegion(12);
                    BuildProjectSection(builder, "Έτοιμες αυτοψίες", doneAutopsyProjects);
                    builder.CloseRegion();
                }
            }

            // The construction section is rendered for every signed-in role, with its date picker
            // and refresh button, even when no daily list was loaded.
            builder.OpenRegion(13);
            BuildConstructionSection(builder);
            builder.CloseRegion();

            // Count() enumerates the deferred grouping, which regroups _baladerList; the section
            // is skipped when it yields no groups.
            if (BaladerProjects != null && BaladerProjects.Count() > 0)
            {
                builder.OpenRegion(14);
                BuildGroupedSection(builder, "Μπαλαντέρ", BaladerProjects, false, true);
                builder.CloseRegion();
            }
            // The remaining, photo, check-construction, fault and OTDR sections are hidden for
            // Autopsy users even if their lists held data.
            if (remainingProjects != null && remainingProjects.Count > 0 && !UserManager.CurrentUser.Role.Equals("Autopsy"))
            {
                builder.OpenRegion(15);
                BuildProjectSection(builder, "Εκκρεμότητες", remainingProjects);
                builder.CloseRegion();
            }
            if (remainingPhotosProjects != null && remainingPhotosProjects.Count > 0 && !UserManager.CurrentUser.Role.Equals("Autopsy"))
            {
                builder.OpenRegion(16);
                BuildProjectSection(builder, "Εκκρεμότητες Photo", remainingPhotosProjects);
                builder.CloseRegion();
            }
            if (CheckConstructionProjects != null && CheckConstructionProjects.Count > 0 && !UserManager.CurrentUser.Role.Equals("Autopsy"))
            {
                builder.OpenRegion(17);
                BuildProjectSection(builder, "Έλεγχος κατασκευής", CheckConstructionProjects);
                builder.CloseRegion();
            }
            if (FaultProjects != null && FaultProjects.Count > 0 && !UserManager.CurrentUser.Role.Equals("Autopsy"))
            {
                builder.OpenRegion(18);
                BuildProjectSection(builder, "Βλάβες", FaultProjects);
                builder.CloseRegion();
            }
            // The to-activation section has no role check, since OTDR users receive only this
            // list.
            if (toActivationProjects != null && toActivationProjects.Count > 0)
            {
                builder.OpenRegion(19);
                BuildProjectSection(builder, "Προς ενεργοποίηση", toActivationProjects);
                builder.CloseRegion();
            }
            if (otdrProjects != null && otdrProjects.Count > 0 && !UserManager.CurrentUser.Role.Equals("Autopsy"))
            {
                builder.OpenRegion(20);
                BuildProjectSection(builder, "Μετρήσεις OTDR", otdrProjects);
                builder.CloseRegion();
            }
        }

        /// <summary>
        /// Builds a card with a title row, the username and password fields and a login button; the
        /// two fields are bound to the username and password fields that Login sends.
        /// </summary>
        private void BuildLoginForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenCard>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<RadzenRow>(0);
                cardBuilder.AddComponentParameter(1, "JustifyContent", Radzen.JustifyContent.Center);
                cardBuilder.AddComponentParameter(2, "AlignItems", Radzen.AlignItems.Center);
                cardBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(rowBuilder =>
                {
                    rowBuilder.OpenComponent<RadzenLabel>(0);
                    rowBuilder.AddComponentParameter(1, "Text", "Είσοδος χρήστη");
                    rowBuilder.CloseComponent();
                }));
                cardBuilder.CloseComponent();

                cardBuilder.OpenComponent<RadzenRow>(4);
                cardBuilder.AddComponentParameter(5, "Style", "width:100%");
                cardBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(rowBuilder =>
                {
                    rowBuilder.OpenComponent<RadzenFormField>(0);
                    rowBuilder.AddComponentParameter(1, "Text", "Όνομα χρήστη");
                    rowBuilder.AddComponentParameter(2, "Style", "width:100%");
                    rowBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(fieldBuilder =>
                    {
                        fieldBuilder.OpenComponent<RadzenTextBox>(0);
                        fieldBuilder.AddComponentParameter(1, "Style", "width:100%");
                        fieldBuilder.AddComponentParameter(2, "Value", username);
                        fieldBuilder.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<string>(this, value => username = value));
                        fieldBuilder.AddComponentParameter(4, "ValueExpression", (Expression<Func<string>>)(() => username));
                        fieldBuilder.CloseComponent();
                    }));
                    rowBuilder.CloseComponent();
                }));
                cardBuilder.CloseComponent();

                cardBuilder.OpenComponent<RadzenRow>(7);
                cardBuilder.AddComponentParameter(8, "Style", "width:100%");
                cardBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(rowBuilder =>
                {
                    rowBuilder.OpenComponent<RadzenFormField>(0);
                    rowBuilder.AddComponentParameter(1, "Text", "Κωδικός");
                    rowBuilder.AddComponentParameter(2, "Style", "width:100%");
                    rowBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(fieldBuilder =>
                    {
                        fieldBuilder.OpenComponent<RadzenPassword>(0);
                        fieldBuilder.AddComponentParameter(1, "Style", "width:100%");
                        fieldBuilder.AddComponentParameter(2, "Value", password);
                        fieldBuilder.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<string>(this, value => password = value));
                        fieldBuilder.AddComponentParameter(4, "ValueExpression", (Expression<Func<string>>)(() => password));
                        fieldBuilder.CloseComponent();
                    }));
                    rowBuilder.CloseComponent();
                }));
                cardBuilder.CloseComponent();

                cardBuilder.OpenComponent<RadzenRow>(10);
                cardBuilder.AddComponentParameter(11, "Style", "width:100%;margin-top:10px;");
                cardBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(rowBuilder =>
                {
                    rowBuilder.OpenComponent<RadzenButton>(0);
                    rowBuilder.AddComponentParameter(1, "Text", "Σύνδεση");
                    // The EventCallback runs Login and then re-renders this component, which
                    // switches to the project view once CurrentUser is set.
                    rowBuilder.AddComponentParameter(2, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Login));
                    rowBuilder.AddComponentParameter(3, "Style", "width:100%");
                    rowBuilder.CloseComponent();
                }));
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// One clickable card per search match, showing SR, Building ID, status, customer name,
        /// phone numbers and address.
        /// </summary>
        private void BuildSearchResult(RenderTreeBuilder builder, Project project)
        {
            builder.OpenComponent<RadzenCard>(0);
            // The lambda captures this project, so each card opens its own project through
            // SelectProject.
            builder.AddComponentParameter(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectProject(project)));
            builder.AddComponentParameter(2, "Style", "cursor:pointer");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<RadzenRow>(0);
                cardBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(rowBuilder =>
                {
                    AddText(rowBuilder, 0, "SR: ", project.SR);
                    AddText(rowBuilder, 1, "Building ID: ", project.BuildingID);
                    AddText(rowBuilder, 2, "Status: ", project.Status?.Description);
                    AddText(rowBuilder, 3, " Πελάτης: ", project.Name);
                    // Mobile and phone are joined with a space; with Mobile "690" and no contact
                    // phone the text is "690 ", and with no CustomerContact it is a single space.
                    AddText(rowBuilder, 4, " Τηλέφωνο: ", project.CustomerContact?.Mobile + " " + project.CustomerContact?.Phone);
                    AddText(rowBuilder, 5, " Διεύθυνση: ", project.Address);
                }));
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Writes a caption followed by a value inside one RadzenText; a null value leaves only the
        /// caption.
        /// </summary>
        private static void AddText(RenderTreeBuilder builder, int sequence, string caption, string? value)
        {
            // The region gives each call its own sequence space, so the inner numbers 0 and 1 can
            // repeat across the six calls in BuildSearchResult.
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenText>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(0, caption);
                textBuilder.AddContent(1, value);
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Returns a fragment that captures the title and renders it as an H4 label inside an
        /// inline-flex span, used as the header template of each fieldset.
        /// </summary>
        private static RenderFragment Header(string title) => builder =>
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "d-inline-flex align-items-center align-middle");
            builder.OpenComponent<RadzenLabel>(2);
            builder.AddComponentParameter(3, "Size", "H4");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddContent(0, title)));
            builder.CloseComponent();
            builder.CloseElement();
        };

        /// <summary>
        /// Lays out one ProjectCard per project in a centred, wrapping horizontal stack; every card
        /// receives the same labels and statuses lists.
        /// </summary>
        private void BuildCards(RenderTreeBuilder builder, IEnumerable<Project> cards)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddComponentParameter(1, "JustifyContent", Radzen.JustifyContent.Center);
            builder.AddComponentParameter(2, "Orientation", Radzen.Orientation.Horizontal);
            builder.AddComponentParameter(3, "Wrap", Radzen.FlexWrap.Wrap);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                foreach (var project in cards)
                {
                    stackBuilder.OpenComponent<ProjectCard>(0);
                    stackBuilder.AddComponentParameter(1, "Project", project);
                    stackBuilder.AddComponentParameter(2, "Labels", labels);
                    stackBuilder.AddComponentParameter(3, "Statuses", statuses);
                    stackBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps a list of projects in a collapsible fieldset with the given title; a null list
        /// shows an indeterminate spinner instead of cards.
        /// </summary>
        private void BuildProjectSection(RenderTreeBuilder builder, string title, List<Project>? list)
        {
            builder.OpenComponent<RadzenFieldset>(0);
            builder.AddComponentParameter(1, "Style", FieldsetStyle);
            builder.AddComponentParameter(2, "AllowCollapse", true);
            builder.AddAttribute(3, "HeaderTemplate", Header(title));
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<RadzenRow>(0);
                contentBuilder.AddComponentParameter(1, "Style", "margin-top:5px;");
                contentBuilder.AddComponentParameter(2, "JustifyContent", Radzen.JustifyContent.Center);
                contentBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(rowBuilder =>
                {
                    if (list == null)
                    {
                        rowBuilder.OpenComponent<RadzenProgressBarCircular>(0);
                        rowBuilder.AddComponentParameter(1, "Value", 100d);
                        rowBuilder.AddComponentParameter(2, "ShowValue", false);
                        rowBuilder.AddComponentParameter(3, "Mode", Radzen.ProgressBarMode.Indeterminate);
                        rowBuilder.CloseComponent();
                        return;
                    }
                    // The region keeps BuildCards' numbering apart from the spinner branch, which
                    // uses the same low sequence numbers.
                    rowBuilder.OpenRegion(4);
                    BuildCards(rowBuilder, list);
                    rowBuilder.CloseRegion();
                }));
                contentBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a collapsible fieldset with one nested fieldset per group; collapsed folds each
        /// group at first render, and inStack lays the groups side by side in a wrapping horizontal
        /// stack instead of one under another.
        /// </summary>
        private void BuildGroupedSection(RenderTreeBuilder builder, string title, IEnumerable<IGrouping<string, Project>> groups, bool collapsed, bool inStack)
        {
            builder.OpenComponent<RadzenFieldset>(0);
            builder.AddComponentParameter(1, "Style", FieldsetStyle);
            builder.AddComponentParameter(2, "AllowCollapse", true);
            builder.AddAttribute(3, "HeaderTemplate", Header(title));
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                if (inStack)
                {
                    contentBuilder.OpenComponent<RadzenStack>(0);
                    contentBuilder.AddComponentParameter(1, "JustifyContent", Radzen.JustifyContent.Center);
                    contentBuilder.AddComponentParameter(2, "Orientation", Radzen.Orientation.Horizontal);
                    contentBuilder.AddComponentParameter(3, "Wrap", Radzen.FlexWrap.Wrap);
                    contentBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(stackBuilder => BuildGroups(stackBuilder, groups, collapsed)));
                    contentBuilder.CloseComponent();
                }
                else
                {
                    // Without the stack, the groups are emitted straight into the content inside a
                    // region so their sequence numbers stay separate.
                    contentBuilder.OpenRegion(5);
                    BuildGroups(contentBuilder, groups, collapsed);
                    contentBuilder.CloseRegion();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each group becomes a collapsible fieldset whose cards come from BuildCards.
        /// </summary>
        private void BuildGroups(RenderTreeBuilder builder, IEnumerable<IGrouping<string, Project>> groups, bool collapsed)
        {
            foreach (var grouped in groups)
            {
                builder.OpenComponent<RadzenFieldset>(0);
                builder.AddComponentParameter(1, "Style", FieldsetStyle);
                // The Collapsed parameter is only added when requested, so otherwise the fieldset
                // falls back to its own default state.
                if (collapsed)
                    builder.AddComponentParameter(2, "Collapsed", true);
                builder.AddComponentParameter(3, "AllowCollapse", true);
                // The header shows the group key and its size; a group of 4 projects with key "X"
                // gets "X - 4".
                builder.AddAttribute(4, "HeaderTemplate", Header($"{grouped.Key} - {grouped.Count()}"));
                builder.AddAttribute(5, "ChildContent", (RenderFragment)(contentBuilder => BuildCards(contentBuilder, grouped)));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Renders the date picker, the refresh button and the daily construction cards inside one
        /// collapsible fieldset.
        /// </summary>
        private void BuildConstructionSection(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenFieldset>(0);
            builder.AddComponentParameter(1, "Style", FieldsetStyle);
            builder.AddComponentParameter(2, "AllowCollapse", true);
            builder.AddAttribute(3, "HeaderTemplate", Header("Κατασκευές"));
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<RadzenRow>(0);
                contentBuilder.AddComponentParameter(1, "AlignItems", Radzen.AlignItems.Center);
                contentBuilder.AddComponentParameter(2, "JustifyContent", Radzen.JustifyContent.Center);
                contentBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(rowBuilder =>
                {
                    rowBuilder.OpenComponent<RadzenStack>(0);
                    rowBuilder.AddComponentParameter(1, "Orientation", Radzen.Orientation.Horizontal);
                    rowBuilder.AddComponentParameter(2, "AlignItems", Radzen.AlignItems.Center);
                    rowBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(stackBuilder =>
                    {
                        stackBuilder.OpenComponent<RadzenDatePicker<DateTime>>(0);
                        stackBuilder.AddComponentParameter(1, "DateFormat", "dd/MM/yyyy");
                        // A cleared picker gives null, in which case DateChanged reloads the day
                        // already held in the date field.
                        stackBuilder.AddComponentParameter(2, "Change", EventCallback.Factory.Create<DateTime?>(this, value => DateChanged(value ?? date)));
                        stackBuilder.AddComponentParameter(3, "Value", date);
                        stackBuilder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => date = value));
                        stackBuilder.AddComponentParameter(5, "ValueExpression", (Expression<Func<DateTime>>)(() => date));
                        stackBuilder.CloseComponent();

                        stackBuilder.OpenComponent<RadzenButton>(6);
                        stackBuilder.AddComponentParameter(7, "ButtonStyle", Radzen.ButtonStyle.Secondary);
                        stackBuilder.AddComponentParameter(8, "Icon", "refresh");
                        // Refresh reloads the day currently held in the date field through
                        // RefreshProjects.
                        stackBuilder.AddComponentParameter(9, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshProjects));
                        stackBuilder.CloseComponent();
                    }));
                    rowBuilder.CloseComponent();
                }));
                contentBuilder.CloseComponent();

                contentBuilder.OpenComponent<RadzenRow>(4);
                contentBuilder.AddComponentParameter(5, "Style", "margin-top:5px;");
                contentBuilder.AddComponentParameter(6, "JustifyContent", Radzen.JustifyContent.Center);
                // A null daily list renders as no cards rather than a spinner, since an empty list
                // is passed instead.
                contentBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(rowBuilder => BuildCards(rowBuilder, projects ?? new List<Project>())));
                contentBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

    }
}
