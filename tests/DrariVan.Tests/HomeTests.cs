using System.Net.Http.Json;
using Bunit;
using DrariVan.Components.Layout;
using DrariVan.Components.Pages;
using DrariVan.Services;
using Microsoft.AspNetCore.Components;
using Radzen.Blazor;

namespace DrariVan.Tests;

public class HomeTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    private static async Task SignIn(IRenderedComponent<Home> home, string user, string password)
    {
        var inputs = home.FindAll("input");
        // The second input is looked up again because the first change re-renders the form.
        inputs[0].Change(user);
        home.FindAll("input")[1].Change(password);
        await home.FindAll("button").Single(b => b.TextContent.Contains("Σύνδεση")).ClickAsync(new());
    }

    [Fact]
    public async Task SignInWithTheForm_LoadsTheRolesLists_WrongOrEmptyCredentialsAlert()
    {
        await using var app = await AppHarness.StartAsync();
        app.Answer = null; // the alerts are dismissed
        var home = app.Context.Render<Home>();

        // A wrong password gives a dialog and no current user; empty fields then give a second
        // dialog, so the count reaches two.
        await SignIn(home, "tech@alpha", "wrong");
        await AppHarness.Eventually(() => app.Dialogs.Contains("Σφάλμα"));
        Assert.Null(app.Service<UserManager>().CurrentUser);
        await SignIn(home, "", "");
        await AppHarness.Eventually(() => app.Dialogs.Count == 2);

        // The right password shows the lists and keeps the user name in Preferences and the
        // password in SecureStorage.
        await SignIn(home, "tech@alpha", "tech");
        home.WaitForAssertion(() => Assert.Contains("Εκκρεμότητες", home.Markup), Wait);
        Assert.Equal("tech@alpha", Preferences.Get("username", ""));
        Assert.Equal("tech", await SecureStorage.Default.GetAsync("password"));
    }

    [Fact]
    public async Task StoredCredentials_SignInAtStart_MovePasswordToSecureStorage_StartLiveUpdates()
    {
        await using var app = await AppHarness.StartAsync();
        // A plain password left in Preferences must be used to sign in, moved to SecureStorage and
        // blanked in Preferences, and the live connection must open.
        Preferences.Set("username", "tech@alpha");
        Preferences.Set("password", "tech");

        var home = app.Context.Render<Home>();
        home.WaitForAssertion(() => Assert.Contains("Εκκρεμότητες", home.Markup), Wait);
        Assert.Equal("tech", await SecureStorage.Default.GetAsync("password"));
        Assert.Equal("", Preferences.Get("password", ""));
        await AppHarness.Eventually(() => app.Service<SignalRService>().IsConnected);
    }

    [Fact]
    public async Task RejectedStoredCredentials_AreClearedWithAnAlert()
    {
        await using var app = await AppHarness.StartAsync();
        await app.StoreCredentials("tech@alpha", "old");

        var home = app.Context.Render<Home>();
        // The alert stays open because Answer is not set, so it is awaited by polling; both stored
        // values must then be cleared and the sign-in form shown.
        await AppHarness.Eventually(() => app.Dialogs.Contains("Σφάλμα σύνδεσης χρήστη."));
        Assert.Equal("", Preferences.Get("username", ""));
        Assert.Null(await SecureStorage.Default.GetAsync("password"));
        Assert.Contains("Είσοδος χρήστη", home.Markup);
    }

    [Theory]
    [InlineData("autopsy", new[] { "Αυτοψίες - 2", "Αθήνα - 1", "Πειραιάς - 1", "Αναμονή ολοκλήρωσης αυτοψίας", "Έτοιμες αυτοψίες" }, new[] { "Εκκρεμότητες", "Μπαλαντέρ" })]
    [InlineData("otdr", new[] { "Προς ενεργοποίηση", "Βασ. Σοφίας 102" }, new[] { "Εκκρεμότητες", "Μετρήσεις OTDR", "Αυτοψίες" })]
    [InlineData("tech@alpha", new[] { "Εκκρεμότητες", "Εκκρεμότητες Photo", "Έλεγχος κατασκευής", "Βλάβες", "Προς ενεργοποίηση", "Μετρήσεις OTDR", "Μπαλαντέρ", "Νέα Σμύρνη - 1" }, new[] { "Θησέως 200", "Αυτοψίες" })]
    [InlineData("beta", new[] { "Θησέως 200", "Ομήρου 17" }, new[] { "Νέα Σμύρνη - 1", "Ακτή Μιαούλη 3" })]
    public async Task HomeShowsTheListsOfEachRole(string user, string[] shown, string[] hidden)
    {
        await using var app = await AppHarness.StartAsync();
        // The password is the user name for each of these users except tech@alpha, whose password
        // is tech.
        await app.StoreCredentials(user, user switch { "tech@alpha" => "tech", _ => user });

        var home = app.Context.Render<Home>();
        home.WaitForAssertion(() => Assert.All(shown, text => Assert.Contains(text, home.Markup)), Wait);
        // Hidden texts are checked only after every shown text is present, so a list still loading
        // cannot pass by being empty.
        Assert.All(hidden, text => Assert.DoesNotContain(text, home.Markup));
    }

    [Fact]
    public async Task DailyConstructions_PickADateAndRefresh()
    {
        await using var app = await AppHarness.StartAsync();
        var home = app.Context.Render<Home>();
        await SignIn(home, "tech@alpha", "tech");
        home.WaitForAssertion(() => Assert.Contains("Πατησίων 10", home.Markup), Wait);
        Assert.Single(home.FindAll("p"), p => p.TextContent.Contains("Ηρώων Πολυτεχνείου 8")); // the photos list

        var picker = home.FindComponent<RadzenDatePicker<DateTime>>();
        // ValueChanged sets the bound value and Change runs the page's handler; both are raised
        // with tomorrow inside the dispatcher.
        await home.InvokeAsync(() => picker.Instance.ValueChanged.InvokeAsync(DateTime.Today.AddDays(1)));
        await home.InvokeAsync(() => picker.Instance.Change.InvokeAsync(DateTime.Today.AddDays(1)));
        home.WaitForAssertion(() => Assert.DoesNotContain("Πατησίων 10", home.Markup), Wait);
        // With tomorrow picked the address appears twice: in the day's constructions and in the
        // photos list, where it was already shown once.
        Assert.Equal(2, home.FindAll("p").Count(p => p.TextContent.Contains("Ηρώων Πολυτεχνείου 8")));

        app.Slow = request => request == "GET /api/projects/4"; // the live update's fetch answers after the refresh
        // The comment makes the server push an update for project 4, whose fetch is slowed by 800
        // ms, so the refresh lands first. The comment must then show exactly once, and tomorrow's
        // list must stay selected.
        await app.OtherClient.PostAsJsonAsync("api/projects/4/comments", new { UserName = "Νίκος", Text = "Αύριο 9:00" });
        await home.FindAll("button").First(b => b.TextContent.Contains("refresh")).ClickAsync(new());
        home.WaitForAssertion(() => Assert.Contains("Αύριο 9:00", home.Markup), Wait);
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(home.Markup, "Αύριο 9:00"));
        Assert.DoesNotContain("Πατησίων 10", home.Markup);
    }

    [Fact]
    public async Task Refresh_WithTheServerDown_AlertsAndKeepsTheList()
    {
        await using var app = await AppHarness.StartAsync();
        app.Answer = null;
        var home = app.Context.Render<Home>();
        await SignIn(home, "tech@alpha", "tech");
        home.WaitForAssertion(() => Assert.Contains("Πατησίων 10", home.Markup), Wait);

        // Stopping the server makes the refresh fail; the alert closes by itself through Answer,
        // and the list already shown must remain.
        await app.Server.StopAsync();
        await home.FindAll("button").First(b => b.TextContent.Contains("refresh")).ClickAsync(new());
        await AppHarness.Eventually(() => app.Dialogs.Contains("Σφάλμα σύνδεσης"));
        Assert.Contains("Πατησίων 10", home.Markup);
    }

    [Fact]
    public async Task Search_FindsAcrossTheLists_AndTapOpensTheProject()
    {
        await using var app = await AppHarness.StartAsync();
        await app.StoreCredentials("tech@alpha", "tech");
        var home = app.Context.Render<Home>();
        home.WaitForAssertion(() => Assert.Contains("Εκκρεμότητες", home.Markup), Wait);

        // Search filters on each input event: two nested cards match Αθήνα and eight match
        // 1-10000.
        home.Find("input").Input("Αθήνα");
        Assert.Equal(2, home.FindAll(".rz-card .rz-card").Count);
        home.Find("input").Input("76-3507");
        Assert.Contains("Λαζαράκη 30", home.Find(".rz-card").TextContent);
        home.Find("input").Input("1-10000");
        Assert.Equal(8, home.FindAll(".rz-card .rz-card").Count);

        // The longer text 1-100003 leaves project 3 as the first nested card, and tapping it opens
        // /project/edit/3/Constructor.
        home.Find("input").Input("1-100003");
        await home.Find(".rz-card .rz-card").ClickAsync(new());
        Assert.EndsWith("/project/edit/3/Constructor", app.Service<NavigationManager>().Uri);
    }

    [Fact]
    public async Task ChangeMadeElsewhere_ReplacesTheProjectInTheLists()
    {
        await using var app = await AppHarness.StartAsync();
        await app.StoreCredentials("tech@alpha", "tech");
        var home = app.Context.Render<Home>();
        // The comment is posted only once the hub connection is up, so the pushed change can reach
        // the page.
        await AppHarness.Eventually(() => app.Service<SignalRService>().IsConnected);

        await app.OtherClient.PostAsJsonAsync("api/projects/7/comments", new { UserName = "Νίκος Βλάχος", Text = "Ήρθε το υλικό" });
        home.WaitForAssertion(() => Assert.Contains("Ήρθε το υλικό", home.Markup), Wait);
    }

    [Fact]
    public async Task FormSignIn_StartsLiveUpdates_OnceAfterALogOutAndAnotherSignIn()
    {
        await using var app = await AppHarness.StartAsync();
        var home = app.Context.Render<Home>();
        await SignIn(home, "tech@alpha", "tech");
        await AppHarness.Eventually(() => app.Service<SignalRService>().IsConnected);
        await app.OtherClient.PostAsJsonAsync("api/projects/7/comments", new { UserName = "Νίκος Βλάχος", Text = "Ήρθε το υλικό" });
        home.WaitForAssertion(() => Assert.Contains("Ήρθε το υλικό", home.Markup), Wait);

        await home.InvokeAsync(app.Service<UserManager>().Logout);
        await SignIn(home, "tech@alpha", "tech");
        home.WaitForAssertion(() => Assert.Contains("Λαζαράκη 30", home.Markup), Wait);
        // After the second sign-in, one comment must cost exactly one more fetch of project 7,
        // since live updates started twice would fetch it twice. The half-second wait gives a late
        // duplicate fetch time to arrive.
        var fetched = app.Count("GET /api/projects/7");
        await app.OtherClient.PostAsJsonAsync("api/projects/7/comments", new { UserName = "Νίκος Βλάχος", Text = "Τελείωσε" });
        home.WaitForAssertion(() => Assert.Contains("Τελείωσε", home.Markup), Wait);
        await Task.Delay(500);
        Assert.Equal(fetched + 1, app.Count("GET /api/projects/7"));
    }

    [Fact]
    public async Task LogOutAndSignInAsAnotherRole_ShowsNoneOfTheFirstUsersProjects()
    {
        await using var app = await AppHarness.StartAsync();
        var home = app.Context.Render<Home>();
        await SignIn(home, "tech@alpha", "tech");
        home.WaitForAssertion(() => Assert.Contains("Νέα Σμύρνη - 1", home.Markup), Wait);

        await home.InvokeAsync(app.Service<UserManager>().Logout);
        await SignIn(home, "autopsy", "autopsy");
        home.WaitForAssertion(() => Assert.Contains("Αυτοψίες - 2", home.Markup), Wait);
        // After switching to the autopsy user, none of the first user's texts may remain.
        Assert.All(new[] { "Πατησίων 10", "Μπαλαντέρ", "Προς ενεργοποίηση", "Βασ. Σοφίας 102" }, text => Assert.DoesNotContain(text, home.Markup));
    }

    [Fact]
    public async Task LogOut_ReturnsToTheSignInForm()
    {
        await using var app = await AppHarness.StartAsync();
        await app.StoreCredentials("otdr", "otdr");
        // Home is the layout's body, so the log-out button and the returning sign-in form are seen
        // in one render.
        var layout = app.Context.Render<MainLayout>(p => p.Add(l => l.Body, b => { b.OpenComponent<Home>(0); b.CloseComponent(); }));
        layout.WaitForAssertion(() => Assert.Contains("Προς ενεργοποίηση", layout.Markup), Wait);

        await layout.FindAll("button").Single(b => b.TextContent.Contains("Αποσύνδεση")).ClickAsync(new());
        layout.WaitForAssertion(() => Assert.Contains("Είσοδος χρήστη", layout.Markup), Wait);
        Assert.DoesNotContain("Αποσύνδεση", layout.Markup);
    }
}
