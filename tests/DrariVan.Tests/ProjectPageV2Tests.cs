/*
 * Tests drive the ProjectPageV2 component through bUnit against a harness that runs the app with a
 * server, a second client and a device folder, and each test starts and disposes its own harness.
 * They check how page edits reach the server: project and floor edits go to the project endpoint,
 * and job edits go to the jobs endpoint. They also cover the page reloading on a SignalR update,
 * the back button saving floors added only locally, edits still saving after a photo capture, a
 * failed delete showing a notification, and the debug notice reading a settings file from the
 * device folder.
 */
using System.Net.Http.Json;
using Bunit;
using DrariVan.Components.Pages;
using DrariVan.Services;
using Microsoft.AspNetCore.Components;

namespace DrariVan.Tests;

public class ProjectPageV2Tests
{
    [Fact]
    public async Task ProjectAndFloorChanges_SaveAtOnce_JobChangesSaveTheJobs()
    {
        await using var app = await AppHarness.StartAsync();
        var page = await ProjectPageTests.Open<ProjectPageV2>(app, 8);

        page.Find("textarea").Change("V2 σχόλιο");
        await AppHarness.EventuallyAsync(async () => (await app.Project(8)).Comments == "V2 σχόλιο");
        // Exactly one PUT to the project endpoint shows the comment change was saved once, by
        // itself, before any other edit.
        Assert.Equal(1, app.Count("PUT /api/projects/8"));

        // The first numeric input is tied to the first floor's apartment count by the assertion
        // that follows.
        page.FindAll(".rz-numeric input")[0].Change("7");
        await AppHarness.EventuallyAsync(async () => (await app.Project(8)).ProjectFloors[0].AppartmentCount == 7);

        page.FindAll("input[type=checkbox]")[1].Change(true);
        await AppHarness.EventuallyAsync(async () => (await app.Project(8)).ProjectJobs[0].Completed);
        // The job checkbox saves through the separate jobs endpoint, once, and not through the
        // project PUT.
        Assert.Equal(1, app.Count("PUT /api/projects/8/jobs"));
    }

    [Fact]
    public async Task EveryProjectUpdated_ReloadsThePage()
    {
        await using var app = await AppHarness.StartAsync();
        // The SignalR service is started before the page opens so the page can receive the update
        // sent after another client posts a comment.
        await app.Service<SignalRService>().StartAsync();
        var page = await ProjectPageTests.Open<ProjectPageV2>(app, 2);

        await app.OtherClient.PostAsJsonAsync("api/projects/2/comments", new { UserName = "Άλλος", Text = "Από αλλού" });
        // The reload is asynchronous, so the markup is polled for up to ten seconds.
        page.WaitForAssertion(() => Assert.Contains("Από αλλού", page.Markup), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task Back_SavesTheAddedFloorsAndGoesHome()
    {
        await using var app = await AppHarness.StartAsync();
        var page = await ProjectPageTests.Open<ProjectPageV2>(app, 2);
        await page.FindAll("button").First(b => b.TextContent.Contains("Προσθήκη ορόφου")).ClickAsync(new());
        // Adding a floor only changes the page; the server still has no floors until back is
        // pressed.
        Assert.Empty((await app.Project(2)).ProjectFloors);

        await page.InvokeAsync(page.Instance.OnBackPressed);
        Assert.Equal("Ισόγειο", (await app.Project(2)).ProjectFloors.Single().Floor.FloorName);
        Assert.Equal(app.Service<NavigationManager>().BaseUri, app.Service<NavigationManager>().Uri);
    }

    [Fact]
    public async Task AfterAPhoto_EditsAreStillSaved_AndAFailedDeleteIsReported()
    {
        await using var app = await AppHarness.StartAsync();
        // The JavaScript confirm dialog is stubbed to return true so "delete all" goes ahead.
        app.Context.JSInterop.Setup<bool>("confirm", _ => true).SetResult(true);
        var page = await ProjectPageTests.Open<ProjectPageV2>(app, 2);
        Directory.CreateDirectory(Path.Combine(app.DeviceDir, "camera"));
        // A small file is placed in the device camera folder for the capture button to pick up.
        await File.WriteAllBytesAsync(Path.Combine(app.DeviceDir, "camera", "IMG_1.jpg"), [1, 2, 3]);
        var cabin = page.FindComponents<MobileImageGallerySection>().Single(g => g.Instance.ImageType == Syrizo.Models.ProjectImageType.Cabin);
        await cabin.FindAll("button").First(b => b.TextContent.Contains("Λήψη")).ClickAsync(new());
        page.WaitForAssertion(() => Assert.Contains("IMG_1.jpg", cabin.Markup), TimeSpan.FromSeconds(10));

        page.Find("textarea").Change("μετά τη φωτογραφία");
        await AppHarness.EventuallyAsync(async () => (await app.Project(2)).Comments == "μετά τη φωτογραφία");

        // Stopping the server makes the following delete request fail, which should produce an
        // error notification.
        await app.Server.StopAsync();
        await cabin.FindAll("button").First(b => b.TextContent.Contains("Διαγραφή όλων")).ClickAsync(new());
        await AppHarness.Eventually(() => app.Notifications().Any(n => n.StartsWith("Σφάλμα: ")));
    }

    [Fact]
    public async Task DebugNotice_ListsTheEnabledAccessibilityServices()
    {
        await using var app = await AppHarness.StartAsync();
        var page = await ProjectPageTests.Open<ProjectPageV2>(app, 2);
        await page.FindAll("button").First(b => b.TextContent.Contains("Debug")).ClickAsync(new());
        // With no settings file present, the notice reports a fixed placeholder value.
        Assert.Contains("Enabled Services: ΚΕΝΟ", app.Notifications());

        Directory.CreateDirectory(Path.Combine(app.DeviceDir, "settings"));
        // Once the file exists, the next click reports its contents as the enabled services.
        await File.WriteAllTextAsync(Path.Combine(app.DeviceDir, "settings", "enabled_accessibility_services"), "a/b.Service");
        await page.FindAll("button").First(b => b.TextContent.Contains("Debug")).ClickAsync(new());
        Assert.Contains("Enabled Services: a/b.Service", app.Notifications());
    }
}
