/*
 * End-to-end component tests for the project page's floors, labels and photo sections, and for the
 * image viewer and its send feature. Most tests start the app harness, open a page through
 * ProjectPageTests.Open, act on the markup and then poll the harness's saved copy of the project
 * until the change lands, because saves run asynchronously. The harness also supplies device
 * behaviour: a directory for camera output and settings files, a canned dialog answer, and lists
 * of launched URIs and notifications. A few tests render a gallery, label dialog or viewer on its
 * own in a bare context.
 */
using System.Text.Json;
using Bunit;
using ClosedXML.Excel;
using DrariVan.Components.Dialogs;
using DrariVan.Components.Pages;
using DrariVan.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Syrizo.Models;

namespace DrariVan.Tests;

public class ProjectPageFloorsPhotosTests
{
    /// <summary>
    /// Upper bound for each render wait in this class.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Clicks the first button whose text contains the fragment, so the fragment must be specific
    /// enough to pick the intended button.
    /// </summary>
    private static Task Click(IRenderedComponent<ProjectPage> page, string text) =>
        page.FindAll("button").First(b => b.TextContent.Contains(text)).ClickAsync(new());

    [Fact]
    public async Task Floors_AddNextFloor_Edit_Remove()
    {
        await using var app = await AppHarness.StartAsync();
        var page = await ProjectPageTests.Open<ProjectPage>(app, 8);
        // Project 8 already has floors, so the Excel import option is expected to be hidden.
        Assert.DoesNotContain("Εισαγωγή από Excel", page.Markup);

        await Click(page, "Προσθήκη ορόφου");
        // Adding appends the floor after the last one, turning floor IDs 3, 4 into 3, 4, 5.
        await AppHarness.EventuallyAsync(async () => (await app.Project(8)).ProjectFloors.Select(f => f.Floor.ID).SequenceEqual([3, 4, 5]));

        // The test relies on the fifth numeric input being the apartment count of the third floor,
        // ProjectFloors[2].
        page.FindAll(".rz-numeric input")[4].Change("6");
        await AppHarness.EventuallyAsync(async () => (await app.Project(8)).ProjectFloors[2].AppartmentCount == 6);

        // The first delete button removes the first floor, leaving 4 and 5.
        await page.InvokeAsync(() => page.FindAll("button").Where(b => b.TextContent.Contains("delete")).First().Click());
        await AppHarness.EventuallyAsync(async () => (await app.Project(8)).ProjectFloors.Select(f => f.Floor.ID).SequenceEqual([4, 5]));
    }

    [Fact]
    public async Task Floors_ImportFromExcel_WhileTheProjectHasNone()
    {
        await using var app = await AppHarness.StartAsync();
        // Project 2 starts with no floors, which is what makes the import input available.
        var page = await ProjectPageTests.Open<ProjectPage>(app, 2);
        using var workbook = new XLWorkbook();
        var sheet = workbook.AddWorksheet("Όροφοι");
        // Row 1 is a header; each data row holds a floor code, an apartment count and, optionally,
        // a store count in column 3. The expected names below show how each code maps.
        sheet.Cell(1, 1).Value = "Όροφος";
        (sheet.Cell(2, 1).Value, sheet.Cell(2, 2).Value, sheet.Cell(2, 3).Value) = ("+00", 0, 2);
        (sheet.Cell(3, 1).Value, sheet.Cell(3, 2).Value) = ("+01", 4);
        (sheet.Cell(4, 1).Value, sheet.Cell(4, 2).Value) = ("+ΗΜ", 1);
        using var file = new MemoryStream();
        workbook.SaveAs(file);

        page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(file.ToArray(), "floors.xlsx"));
        // Waits on the page's own model first, then reads the saved copy back from the harness.
        page.WaitForAssertion(() => Assert.Equal(3, page.Instance.Project.ProjectFloors.Count), Wait);
        var floors = (await app.Project(2)).ProjectFloors;
        Assert.Equal(["Ισόγειο", "1ος", "Ημιόροφος"], floors.Select(f => f.Floor.FloorName));
        Assert.Equal([0, 4, 1], floors.Select(f => f.AppartmentCount));
        // Only the first row supplied a store count.
        Assert.Equal(2, floors[0].StoresCount);
        // After the import the option disappears, because the project now has floors.
        Assert.DoesNotContain("Εισαγωγή από Excel", page.Markup);
    }

    [Fact]
    public async Task Labels_ChosenAreSaved_CancelChangesNothing()
    {
        await using var app = await AppHarness.StartAsync();
        var page = await ProjectPageTests.Open<ProjectPage>(app, 1);
        // A null dialog answer acts as a cancelled choice; the short delay gives any save time to
        // happen before the test asserts that nothing changed.
        app.Answer = null;
        await Click(page, "Επιλογή ετικετών");
        await Task.Delay(300);
        Assert.Equal(["Επείγον"], (await app.Project(1)).Labels.Select(l => l.Label.Name));

        // The answer replaces the whole set: the original label is dropped and the two chosen
        // labels are kept.
        app.Answer = new List<Label> { page.Instance.Labels[1], page.Instance.Labels[2] };
        await Click(page, "Επιλογή ετικετών");
        await AppHarness.EventuallyAsync(async () => (await app.Project(1)).Labels.Select(l => l.Label.Name).SequenceEqual(["VIP", "Χωρίς πρόσβαση"]));
        page.WaitForAssertion(() => Assert.Contains("Χωρίς πρόσβαση", page.Markup), Wait);
    }

    [Fact]
    public async Task LabelDialog_SavesTheChoiceOrCancelsWithNull()
    {
        await using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddDrariVan();
        // The dialog host must be rendered so DialogService has somewhere to show the dialog.
        var host = ctx.Render<Radzen.Blazor.RadzenDialog>();
        var dialogs = ctx.Services.GetRequiredService<DialogService>();
        var labels = new List<Label> { new() { ID = 1, Name = "Α" }, new() { ID = 2, Name = "Β" } };
        // Opens the dialog with the first label preselected, waits for the button, clicks it and
        // returns whatever the dialog closed with.
        async Task<dynamic> Choose(string button)
        {
            var result = host.InvokeAsync(() => dialogs.OpenAsync<LabelSelectPage>("", new() { { "Labels", labels }, { "SelectedLabels", labels.Take(1) } }));
            host.WaitForAssertion(() => Assert.Contains(button, host.Markup));
            await host.FindAll("button").First(b => b.TextContent.Contains(button)).ClickAsync(new());
            return await result;
        }

        // Saving without changes returns the preselected label; cancelling returns null.
        List<Label> chosen = await Choose("Αποθήκευση");
        Assert.Equal("Α", chosen.Single().Name);
        Assert.Null(await Choose("Ακύρωση"));
    }

    [Fact]
    public async Task Photos_TakeUploadDeleteOneAndAllOfAType()
    {
        await using var app = await AppHarness.StartAsync();
        // Every confirm prompt answers yes, so the delete-all step goes through.
        app.Context.JSInterop.Setup<bool>("confirm", _ => true).SetResult(true);
        var page = await ProjectPageTests.Open<ProjectPage>(app, 2);
        // The file placed in the harness camera directory is what the take-photo button picks up.
        Directory.CreateDirectory(Path.Combine(app.DeviceDir, "camera"));
        await File.WriteAllBytesAsync(Path.Combine(app.DeviceDir, "camera", "IMG_1.jpg"), [1, 2, 3]);

        var cabin = page.FindComponents<MobileImageGallerySection>().Single(g => g.Instance.ImageType == ProjectImageType.Cabin);
        Assert.Equal("Καμπίνα", cabin.Instance.Title);
        await cabin.FindAll("button").First(b => b.TextContent.Contains("Λήψη")).ClickAsync(new());
        await AppHarness.EventuallyAsync(async () => (await app.Project(2)).ProjectImages.Any(i => i.FileName == "IMG_1.jpg" && i.Type == ProjectImageType.Cabin));
        page.WaitForAssertion(() => Assert.Contains("IMG_1.jpg", cabin.Markup), Wait);

        var messages = new List<string>();
        // Records each progress message; three files must give three messages counting up to the
        // total.
        app.Service<UploadProgressService>().OnChange += () => messages.Add(app.Service<UploadProgressService>().Message);
        cabin.FindComponent<InputFile>().UploadFiles(
            InputFileContent.CreateFromBinary([4], "a.jpg"), InputFileContent.CreateFromBinary([5], "b.jpg"), InputFileContent.CreateFromBinary([6, 7], "c.jpg"));
        // Four images: the captured one plus the three uploads.
        await AppHarness.EventuallyAsync(async () => (await app.Project(2)).ProjectImages.Count == 4);
        Assert.Equal(["Ανέβασμα φωτογραφιών 1/3", "Ανέβασμα φωτογραφιών 2/3", "Ανέβασμα φωτογραφιών 3/3"], messages);
        Assert.Contains("Ανέβασμα φωτογραφιών", app.Dialogs);
        // Fetches the uploaded bytes through a second client, using the image URL's path and
        // query, to check that the stored content matches what was uploaded.
        var photo = await app.OtherClient.GetByteArrayAsync(new Uri((await app.Project(2)).ProjectImages.Single(i => i.FileName == "c.jpg").GetImageUrl).PathAndQuery);
        Assert.Equal([6, 7], photo);

        // A true dialog answer confirms the single delete chosen from the context menu.
        app.Answer = true;
        // The context menu host is rendered so the right-click menu has somewhere to appear.
        var menu = app.Context.Render<Radzen.Blazor.RadzenContextMenu>();
        page.WaitForAssertion(() => Assert.Equal(4, cabin.FindAll("img.carousel-img").Count), Wait);
        cabin.Find("img.carousel-img[alt='a.jpg']").ContextMenu();
        menu.WaitForAssertion(() => Assert.Contains("Διαγραφή", menu.Markup), Wait);
        await menu.Find("li").ClickAsync(new());
        // Ordinal ordering puts the upper-case IMG name before the lower-case ones.
        await AppHarness.EventuallyAsync(async () => (await app.Project(2)).ProjectImages.Select(i => i.FileName).Order(StringComparer.Ordinal).SequenceEqual(["IMG_1.jpg", "b.jpg", "c.jpg"]));

        // Delete-all for the cabin type empties the project, since every image here is a cabin
        // photo.
        await cabin.FindAll("button").First(b => b.TextContent.Contains("Διαγραφή όλων")).ClickAsync(new());
        await AppHarness.EventuallyAsync(async () => (await app.Project(2)).ProjectImages.Count == 0);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task Photos_ACancelledCameraAndAPhotoOverTheLimit_CloseTheirDialog(bool v2)
    {
        await using var app = await AppHarness.StartAsync();
        var page = v2 ? (IRenderedComponent<IComponent>)await ProjectPageTests.Open<ProjectPageV2>(app, 2) : await ProjectPageTests.Open<ProjectPage>(app, 2);
        var dialogs = app.Context.Render<Radzen.Blazor.RadzenDialog>();
        var cabin = page.FindComponents<MobileImageGallerySection>().Single(g => g.Instance.ImageType == ProjectImageType.Cabin);

        // No camera file exists this time, so the capture is cancelled; the click is not awaited,
        // and the test only checks that the waiting dialog opens and then closes.
        _ = cabin.FindAll("button").First(b => b.TextContent.Contains("Λήψη")).ClickAsync(new());
        await AppHarness.Eventually(() => app.Dialogs.Contains("Παρακαλώ περιμένετε"));
        dialogs.WaitForAssertion(() => Assert.Empty(dialogs.FindAll(".rz-dialog")), Wait);

        var input = cabin.FindComponent<InputFile>();
        // The second file is one byte over 10 MB; the upload runs on another thread so the test
        // can wait for the error notification meanwhile.
        _ = Task.Run(() => input.UploadFiles(InputFileContent.CreateFromBinary([1], "a.jpg"), InputFileContent.CreateFromBinary(new byte[10 * 1024 * 1024 + 1], "big.jpg")));
        await AppHarness.Eventually(() => app.Notifications().Any(n => n.StartsWith("Σφάλμα: ")));
        dialogs.WaitForAssertion(() => Assert.Empty(dialogs.FindAll(".rz-dialog")), Wait);
        // The small file sent before the oversized one is still saved, so exactly one image
        // remains.
        Assert.Equal("a.jpg", Assert.Single((await app.Project(2)).ProjectImages).FileName);
    }

    /// <summary>
    /// Builds images numbered from 1 with matching names and backslash paths.
    /// </summary>
    private static List<ProjectImage> Images(int count) =>
        Enumerable.Range(1, count).Select(i => new ProjectImage { ID = i, FileName = $"{i}.jpg", Path = $"S\\{i}.jpg" }).ToList();

    [Theory]
    [InlineData(5, "1 – 3 / 5", 3, "2 – 4 / 5")]
    [InlineData(2, "1 – 2 / 2", 1, "1 – 2 / 2")]
    public async Task Gallery_PagesByStartPosition(int count, string counter, int dots, string afterNext)
    {
        await using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddDrariVan();
        var gallery = ctx.Render<MobileImageGallerySection>(p => p.Add(g => g.Images, Images(count)));
        Assert.Equal(counter, gallery.Find(".carousel-counter").TextContent);
        Assert.Equal(dots, gallery.FindAll(".dot").Count);
        // The left arrow starts disabled at the first position.
        Assert.NotNull(gallery.Find(".carousel-arrow.left").GetAttribute("disabled"));
        gallery.Find(".carousel-arrow.right").Click();
        Assert.Equal(afterNext, gallery.Find(".carousel-counter").TextContent);
    }

    [Fact]
    public async Task Viewer_WrapsAround_AndSendsOnlyWithTheServiceOnAndAUsername()
    {
        await using var app = await AppHarness.StartAsync();
        var sent = new List<ProjectImage>();
        var images = Images(3);
        // Builds a viewer over the three images, starting at the first, with the given username
        // and a callback that records sent images.
        IRenderedComponent<ImageCarouselDialog> Viewer(string user) => app.Context.Render<ImageCarouselDialog>(p => p
            .Add(d => d.Images, images).Add(d => d.CurrentIndex, 0).Add(d => d.OteUsername, user).Add(d => d.OtePassword, "pw")
            .Add(d => d.Sr, "1-100002").Add(d => d.OteContractor, "Alpha Fiber").Add(d => d.OnFiberProofSent, image => sent.Add(image)));

        var viewer = Viewer("ote");
        // There is no send button until the accessibility settings file lists the service.
        Assert.Empty(viewer.FindAll(".fiberproof-btn"));
        // Previous from the first image wraps to the last, and next from the last wraps back to
        // the first.
        viewer.Find(".prev-btn").Click();
        Assert.StartsWith("3 / 3", viewer.Find(".lightbox-counter").TextContent);
        viewer.Find(".next-btn").Click();
        Assert.StartsWith("1 / 3", viewer.Find(".lightbox-counter").TextContent);

        Directory.CreateDirectory(Path.Combine(app.DeviceDir, "settings"));
        // The settings file is a colon-separated list; the service only has to be one of its
        // entries.
        await File.WriteAllTextAsync(Path.Combine(app.DeviceDir, "settings", "enabled_accessibility_services"),
            "com.other/x.Service:gr.syrizo.drarivan/syrizo.platforms.android.OteAccessibilityService");
        // An empty username hides the button even with the service enabled; a fresh viewer is
        // rendered to see the service setting take effect.
        Assert.Empty(Viewer("").FindAll(".fiberproof-btn"));
        viewer = Viewer("ote");
        Assert.Single(viewer.FindAll(".fiberproof-btn"));
    }

    [Fact]
    public async Task FiberProof_SettingsStored_ThenTheViewersSendStartsTheAutomationAndMarksThePhoto()
    {
        await using var app = await AppHarness.StartAsync();
        app.Context.JSInterop.Mode = JSRuntimeMode.Loose;
        var host = app.Context.Render<Radzen.Blazor.RadzenDialog>();
        // Opens the settings dialog, which is expected to have two inputs: username, then
        // password.
        var saved = host.InvokeAsync(() => app.Service<DialogService>().OpenAsync<OteSettingsDialog>("Ρυθμίσεις FiberProof"));
        host.WaitForAssertion(() => Assert.Equal(2, host.FindAll("input").Count));
        host.FindAll("input")[0].Change("ote-user");
        host.FindAll("input")[1].Change("ote-pass");
        await host.FindAll("button").First(b => b.TextContent.Contains("Αποθήκευση")).ClickAsync(new());
        // The dialog closes with true on save, and the credentials load back as a pair.
        Assert.Equal(true, await saved);
        Assert.Equal(("ote-user", "ote-pass"), await app.Service<OteSettingsService>().LoadAsync());

        Directory.CreateDirectory(Path.Combine(app.DeviceDir, "settings"));
        await File.WriteAllTextAsync(Path.Combine(app.DeviceDir, "settings", "enabled_accessibility_services"),
            "gr.syrizo.drarivan/syrizo.platforms.android.OteAccessibilityService");
        // Uploads a photo through the API as another client would, so project 2 has exactly one
        // image before the page opens.
        using var form = new MultipartFormDataContent { { new StringContent("1-100002"), "SrProject" }, { new StringContent("Cabin"), "Type" }, { new ByteArrayContent([9, 8]), "File", "p.jpg" } };
        await app.OtherClient.PostAsync("api/images", form);
        var page = await ProjectPageTests.Open<ProjectPage>(app, 2);
        var image = page.Instance.Project.ProjectImages.Single();
        var gallery = page.FindComponents<MobileImageGallerySection>().Single(g => g.Instance.ImageType == ProjectImageType.Cabin);
        Assert.Equal("ote-user", gallery.Instance.OteUsername);

        // The viewer takes its settings and callback from the gallery, so this also checks that
        // the gallery passes them through.
        var viewer = app.Context.Render<ImageCarouselDialog>(p => p
            .Add(d => d.Images, [image]).Add(d => d.OteUsername, gallery.Instance.OteUsername).Add(d => d.OtePassword, gallery.Instance.OtePassword)
            .Add(d => d.Sr, gallery.Instance.Sr).Add(d => d.OteContractor, gallery.Instance.OteContractor).Add(d => d.OnFiberProofSent, gallery.Instance.OnFiberProofSent));
        await viewer.Find(".fiberproof-btn").ClickAsync(new());

        // Sending launches the automation URI and stores a JSON job in secure storage; the job
        // starts at the login step and holds a file path to the photo's bytes.
        Assert.Contains("fiberproof://open/", app.Launched());
        var job = JsonDocument.Parse((await SecureStorage.Default.GetAsync("ote_automation_job"))!).RootElement;
        Assert.Equal(("1-100002", "Alpha Fiber", "Login"), (job.GetProperty("Sr").GetString(), job.GetProperty("Contractor").GetString(), job.GetProperty("Step").GetString()));
        Assert.Equal([9, 8], await File.ReadAllBytesAsync(job.GetProperty("File").GetString()!));
        // Through the callback the photo is marked as sent on the server, and the viewer then
        // shows a badge.
        await AppHarness.EventuallyAsync(async () => (await app.Project(2)).ProjectImages.Single().IsSentToFiberProof);
        viewer.WaitForAssertion(() => Assert.Contains("sent-badge", viewer.Markup), Wait);
    }
}
