/*
 * Component tests for the project page's editing and saving, comments, map and call launching,
 * status changes, live reloads and back navigation. Open signs in a fixed constructor user,
 * renders the page with ID and role parameters and waits for the construction-details heading; the
 * photo tests reuse it. Each test drives the page through its markup, then checks the harness's
 * saved project, request counts, launched URIs, notifications and dialogs. Some tests stop the
 * harness server to force failed saves.
 */
using System.Net.Http.Json;
using Bunit;
using DrariVan.Components.Pages;
using DrariVan.Services;
using Microsoft.AspNetCore.Components;
using SyrizoCore.Models;

namespace DrariVan.Tests;

public class ProjectPageTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    public static async Task<IRenderedComponent<T>> Open<T>(AppHarness app, int projectId) where T : IComponent
    {
        // The current user must be set before rendering.
        app.Service<UserManager>().CurrentUser = new CustomUser { UserName = "tech@alpha", Role = "Constructor" };
        // Rendering through a fragment passes the parameters by name, so this works for any page
        // type that has these parameters.
        var page = app.Context.Render<T>((RenderFragment)(b =>
        {
            b.OpenComponent<T>(0);
            b.AddComponentParameter(1, "ProjectId", projectId);
            b.AddComponentParameter(2, "UserRole", "Constructor");
            b.CloseComponent();
        }));
        // The heading text shows that the project has loaded.
        page.WaitForAssertion(() => Assert.Contains("Στοιχεία κατασκευής", page.Markup), Wait);
        return page;
    }

    [Fact]
    public async Task ShowsTheProject_AndAnEditSavesByItself()
    {
        await using var app = await AppHarness.StartAsync();
        var page = await Open<ProjectPage>(app, 1);
        Assert.Contains("1-100001 - Προς κατασκευή", page.Markup);
        Assert.Contains("Πατησίων 10, Αθήνα", page.Markup);

        // Edits save by themselves, with no save button; the saved user name is the part before
        // the @.
        page.Find("textarea").Change("Σκάλα Β");
        page.Find("input[type=checkbox]").Change(true);
        await AppHarness.EventuallyAsync(async () => (await app.Project(1)) is { Comments: "Σκάλα Β", CompletedByUser: true, CompletedByUserName: "tech" });
        page.WaitForAssertion(() => Assert.Contains("Αποθηκεύτηκε", page.Markup), Wait);

        // The second checkbox is the first job's completion flag.
        page.FindAll("input[type=checkbox]")[1].Change(true);
        await AppHarness.EventuallyAsync(async () => (await app.Project(1)).ProjectJobs[0].Completed);
    }

    [Fact]
    public async Task FailedSave_IsReportedKeptOnScreen_AndBlocksReloads()
    {
        await using var app = await AppHarness.StartAsync();
        var page = await Open<ProjectPage>(app, 1);
        // Stopping the server makes every following save fail.
        await app.Server.StopAsync();

        page.Find("textarea").Change("Δεν φτάνει");
        page.WaitForAssertion(() => Assert.Contains("ΔΕΝ αποθηκεύτηκε", page.Markup), Wait);
        await AppHarness.Eventually(() => app.Notifications().Any(n => n.StartsWith("Η αλλαγή ΔΕΝ αποθηκεύτηκε")));
        // The failed value stays in the field instead of being rolled back.
        Assert.Equal("Δεν φτάνει", page.Find("textarea").GetAttribute("value"));

        // After pending work on the renderer has run, any reload has had its chance to overwrite
        // the edit, yet the model must still hold it.
        await page.InvokeAsync(() => app.Service<SignalRService>().GetType()); // renderer idle
        Assert.Equal("Δεν φτάνει", page.Instance.Project.Comments);
    }

    [Fact]
    public async Task AnEditDuringASave_EarnsOneMorePass()
    {
        await using var app = await AppHarness.StartAsync();
        // Slows only the project's PUT, so the second edit arrives while the first save is still
        // in flight.
        app.Slow = r => r == "PUT /api/projects/1";
        var page = await Open<ProjectPage>(app, 1);

        page.Find("textarea").Change("πρώτο");
        await AppHarness.Eventually(() => app.Count("PUT /api/projects/1") == 1);
        page.Find("textarea").Change("δεύτερο");
        await AppHarness.EventuallyAsync(async () => (await app.Project(1)).Comments == "δεύτερο");
        // The second edit is neither lost nor sent twice: exactly one more PUT follows the first.
        Assert.Equal(2, app.Count("PUT /api/projects/1"));
    }

    [Fact]
    public async Task Comments_PostAndAFailedPostIsTakenBack()
    {
        await using var app = await AppHarness.StartAsync();
        var page = await Open<ProjectPage>(app, 2);
        var box = () => page.Find("input[placeholder='Νέο σχόλιο...']");

        await page.FindAll("button").First(b => b.TextContent.Contains("send")).ClickAsync(new());
        // Sending with an empty box posts nothing.
        Assert.Equal(0, app.Count("POST /api/projects/2/comments"));

        box().Change("Έτοιμο το BEP");
        await page.FindAll("button").First(b => b.TextContent.Contains("send")).ClickAsync(new());
        Assert.Contains("Έτοιμο το BEP", page.Find("#comments-thread").TextContent);
        // The thread shows a two-letter tag taken from the start of the user name.
        Assert.Contains("TE", page.Find("#comments-thread").TextContent);
        Assert.Equal("tech@alpha", (await app.Project(2)).CommentsChat.Single().UserName);

        // With the server stopped, the post fails and the comment must not remain in the thread.
        await app.Server.StopAsync();
        box().Change("Χάνεται");
        await page.FindAll("button").First(b => b.TextContent.Contains("send")).ClickAsync(new());
        page.WaitForAssertion(() => Assert.DoesNotContain("Χάνεται", page.Find("#comments-thread").TextContent), Wait);
        Assert.Contains(app.Notifications(), n => n.StartsWith("Σφάλμα αποθήκευσης σχολίου"));
    }

    /// <summary>
    /// Coordinates in the single field win. Otherwise latitude and longitude are used with comma
    /// decimals turned into points, ordered longitude-first unless the reverse flag is set. If
    /// either half is missing, the page falls back to an address search.
    /// </summary>
    [Theory]
    [InlineData("37.9,23.7", null, null, false, "https://www.google.com/maps/place/37.9,23.7")]
    [InlineData(null, "37,99", "23,73", false, "https://www.google.com/maps/place/23.73,37.99")]
    [InlineData(null, "37,99", "23,73", true, "https://www.google.com/maps/place/37.99,23.73")]
    [InlineData(null, "37.99", null, true, "https://www.google.com/maps/search/?api=1&query=%CE%9F%CE%B4%CF%8C%CF%82%201%2C%CE%91%CE%B8%CE%AE%CE%BD%CE%B1")]
    public async Task MapOfTheAddress(string? cordinates, string? latitude, string? longitude, bool reverse, string uri)
    {
        await using var app = await AppHarness.StartAsync();
        var page = await Open<ProjectPage>(app, 1);
        var project = page.Instance.Project;
        (project.AddressCordinates, project.Latitude, project.Longitude, project.ReverseCordiantes) = (cordinates, latitude, longitude, reverse);
        (project.Address, project.City, project.PostCode) = ("Οδός 1", "Αθήνα", null);

        await page.FindAll("button").First(b => b.TextContent.Contains("Χάρτης")).ClickAsync(new());
        // Both sides go through Uri so they get the same normalisation.
        Assert.Equal(new Uri(uri).ToString(), Assert.Single(app.Launched()));
    }

    /// <summary>
    /// Expected search URL for the cabin address, used in several cases below.
    /// </summary>
    private const string CabinSearch = "https://www.google.com/maps/search/?api=1&query=%CE%9F%CE%BC%CE%AE%CF%81%CE%BF%CF%85%208%20%26%20%CE%A3%CE%AF%CE%BD%CE%B1%2C%20%CE%91%CE%B8%CE%AE%CE%BD%CE%B1";

    /// <summary>
    /// The project's cabinet address wins; otherwise the cabin's own address is searched even when
    /// coordinates exist. Coordinates alone, or nothing at all, produce a notification instead of a
    /// launch.
    /// </summary>
    [Theory]
    [InlineData(false, "Ομήρου 8 & Σίνα, Αθήνα", null, null, null, CabinSearch)]
    [InlineData(false, null, "Ομήρου 8 & Σίνα, Αθήνα", "37.9", "23.7", CabinSearch)]
    [InlineData(false, null, null, "37.9", null, null)]
    [InlineData(false, null, null, null, null, null)]
    [InlineData(true, "Ομήρου 8 & Σίνα, Αθήνα", null, null, null, CabinSearch)]
    [InlineData(true, null, "Ομήρου 8 & Σίνα, Αθήνα", "37.9", "23.7", CabinSearch)]
    public async Task MapOfTheCabin(bool v2, string? cabinetAddress, string? cabinAddress, string? latitude, string? longitude, string? uri)
    {
        await using var app = await AppHarness.StartAsync();
        var page = v2 ? (IRenderedComponent<IComponent>)await Open<ProjectPageV2>(app, 2) : await Open<ProjectPage>(app, 2);
        var project = page.Instance is ProjectPageV2 pageV2 ? pageV2.Project : ((ProjectPage)page.Instance).Project;
        project.CabinetAddress = cabinetAddress;
        project.Cabin = new Syrizo.Models.Cabin { Address = cabinAddress, Latitude = latitude, Longitude = longitude };

        await page.FindAll("button").First(b => b.TextContent.Contains("Καμπίνα")).ClickAsync(new());
        if (uri == null)
            Assert.Contains(app.Notifications(), n => n.Contains("Η καμπίνα δεν έχει διεύθυνση ή συντεταγμένες."));
        else
            Assert.Equal(new Uri(uri).ToString(), Assert.Single(app.Launched()));
        // The no-cabin message is checked only on the first page version.
        if (v2) return;

        project.Cabin = null;
        project.CabinetAddress = null;
        await page.FindAll("button").First(b => b.TextContent.Contains("Καμπίνα")).ClickAsync(new());
        Assert.Contains(app.Notifications(), n => n.Contains("Δεν έχει οριστεί καμπίνα για το έργο."));
    }

    [Fact]
    public async Task CallTheCustomer()
    {
        await using var app = await AppHarness.StartAsync();
        var page = await Open<ProjectPage>(app, 1);
        await page.FindAll("button").First(b => b.TextContent.Contains("call")).ClickAsync(new());
        // The call button launches a tel: URI with the customer's mobile number.
        await AppHarness.Eventually(() => app.Launched().SequenceEqual(["tel:" + page.Instance.Project.CustomerContact.Mobile]));
    }

    /// <summary>
    /// Each button maps to a target status ID; project 1 starts at status 3.
    /// </summary>
    [Theory]
    [InlineData("Μέτρηση OTDR", 10)]
    [InlineData("Αναμονή ολοκλήρωσης αυτοψίας", 4)]
    [InlineData("Ολοκλήρωση κατασκευής", 11)]
    [InlineData("Εκκρεμότητα", 8)]
    [InlineData("Προς ενεργοποίηση", 9)]
    [InlineData("Έτοιμη αυτοψία", 17)]
    public async Task StatusChange_AsksChangesAndGoesHome(string button, int status)
    {
        await using var app = await AppHarness.StartAsync();
        var page = await Open<ProjectPage>(app, 1);
        // Declining the confirmation leaves the status at 3.
        app.Answer = false;
        await page.FindAll("button").Single(b => b.TextContent == button).ClickAsync(new());
        Assert.Equal(3, (await app.Project(1)).Status.ID);

        app.Answer = true;
        await page.FindAll("button").Single(b => b.TextContent == button).ClickAsync(new());
        await AppHarness.EventuallyAsync(async () => (await app.Project(1)).Status.ID == status);
        // On confirmation the page saves the status and then goes to the home page.
        await AppHarness.Eventually(() => app.Service<NavigationManager>().Uri == app.Service<NavigationManager>().BaseUri);
    }

    [Fact]
    public async Task ChangeMadeElsewhere_ReloadsOnceNoFieldIsEdited_OwnChangesIgnored()
    {
        await using var app = await AppHarness.StartAsync();
        // Tells the page whether a text input has focus; the reload is expected to wait while it
        // reports true.
        var focused = app.Context.JSInterop.Setup<bool>("hasFocusedTextInput");
        focused.SetResult(false);
        // The live connection must be started so change notifications reach the page.
        await app.Service<SignalRService>().StartAsync();
        var page = await Open<ProjectPage>(app, 2);

        page.Find("textarea").Change("δικό μου");
        await AppHarness.EventuallyAsync(async () => (await app.Project(2)).Comments == "δικό μου");
        // After a pause the page has still fetched the project only once, so its own save did not
        // trigger a reload.
        await Task.Delay(1000);
        Assert.Equal(1, app.Count("GET /api/projects/2"));

        // While a field is focused, a comment posted by another client must not appear yet.
        app.Context.JSInterop.Setup<bool>("hasFocusedTextInput").SetResult(true);
        await app.OtherClient.PostAsJsonAsync("api/projects/2/comments", new { UserName = "Άλλος", Text = "Από αλλού" });
        await Task.Delay(1500);
        Assert.DoesNotContain("Από αλλού", page.Markup);

        app.Context.JSInterop.Setup<bool>("hasFocusedTextInput").SetResult(false);
        // Once focus clears, the held-back reload runs and shows the comment.
        page.WaitForAssertion(() => Assert.Contains("Από αλλού", page.Markup), TimeSpan.FromSeconds(8));
    }

    [Fact]
    public async Task Back_SavesPendingEditsAndGoesHome()
    {
        await using var app = await AppHarness.StartAsync();
        var page = await Open<ProjectPage>(app, 1);
        // Set on the model directly; the back handler must get it saved before leaving.
        page.Instance.Project.Comments = "στο πίσω";
        await page.InvokeAsync(page.Instance.OnBackPressed);
        Assert.Equal("στο πίσω", (await app.Project(1)).Comments);
        Assert.Equal(app.Service<NavigationManager>().BaseUri, app.Service<NavigationManager>().Uri);
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, true)]
    public async Task Back_AfterAFailedSave_AsksToStayOrLeave(bool leave, bool wentHome)
    {
        await using var app = await AppHarness.StartAsync();
        var page = await Open<ProjectPage>(app, 1);
        var navigation = app.Service<NavigationManager>();
        var before = navigation.Uri;
        await app.Server.StopAsync();
        app.Answer = leave;

        // With the server down, the back handler reports the failure and asks; the dialog answer
        // decides whether the page goes home or stays.
        await page.InvokeAsync(page.Instance.OnBackPressed);
        Assert.Contains("Αποτυχία αποθήκευσης", app.Dialogs);
        Assert.Equal(wentHome ? navigation.BaseUri : before, navigation.Uri);
    }
}
