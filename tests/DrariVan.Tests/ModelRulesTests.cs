/*
 * Unit tests for computed properties and change notifications on the plain model classes and
 * helper extensions, with no server or rendering. Each test builds objects in memory, sets
 * properties and asserts the derived values. These cover import readiness counts, mail and failure
 * flags and labels, events raised only on real value changes, colour packing, file URL building,
 * enum attribute lookup and local-to-UTC conversion. One test sets a process-wide environment
 * variable; otherwise the tests share no state.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using Syrizo.Models;
using SyrizoCore.Helpers;

namespace DrariVan.Tests;

public class ModelRulesTests
{
    [Fact]
    public void ExcelPreview_CanImport_NeedsProjectNoErrorsAndOneUsableRow()
    {
        // Three articles and three products: one found in the database, one carrying a code that
        // marks it for creation, and one empty row that belongs to neither group. That is why each
        // of the four counts is expected to be 1.
        var preview = new ExcelImportFilePreview
        {
            ProjectFound = true,
            Articles = [new() { FoundInDb = true }, new() { SapCode = "SKK1" }, new()],
            Products = [new() { KAY = "K1" }, new() { FoundInDb = true }, new()]
        };
        Assert.True(preview.CanImport);
        Assert.Equal((1, 1, 1, 1), (preview.ArticlesFoundCount, preview.ArticlesCreateCount, preview.ProductsFoundCount, preview.ProductsCreateCount));

        // A single parse error blocks import even though the project and rows are still usable.
        preview.ParseErrors.Add("row 3");
        Assert.False(preview.CanImport);
        // If the project is not found, a usable row does not help.
        Assert.False(new ExcelImportFilePreview { ProjectFound = false, Articles = [new() { FoundInDb = true }] }.CanImport);
        // An empty article and a product with only a description give no usable row, so import is
        // refused.
        Assert.False(new ExcelImportFilePreview { ProjectFound = true, Articles = [new()], Products = [new() { Description = "x" }] }.CanImport);
    }

    [Fact]
    public void FailureMail_NeedsAttentionAndKindLabel()
    {
        // Only an unhandled mail of the Initial kind needs attention; marking it handled, or using
        // any of the other kinds listed, clears the flag.
        Assert.True(new FailureMail { Kind = FailureMailKind.Initial }.NeedsAttention);
        Assert.False(new FailureMail { Kind = FailureMailKind.Initial, IsHandled = true }.NeedsAttention);
        foreach (var kind in new[] { FailureMailKind.Reminder, FailureMailKind.Ignored, FailureMailKind.Info })
            Assert.False(new FailureMail { Kind = kind }.NeedsAttention);

        Assert.Equal("Νέα βλάβη", new FailureMail { Kind = FailureMailKind.Initial }.KindLabel);
        Assert.Equal("Εκκρεμεί το RESOLVED", new FailureMail { Kind = FailureMailKind.ClosurePending }.KindLabel);
        Assert.Equal("Χωρίς ενέργεια", new FailureMail { Kind = FailureMailKind.Info }.KindLabel);
    }

    [Fact]
    public void ProjectFailure_IsOpenAndCategoryLabel()
    {
        // A failure is open only while it is accepted and not completed; once completed, being
        // resolved elsewhere makes no difference, and a rejected failure is not open.
        Assert.True(new ProjectFailure { ReviewState = FailureReviewState.Accepted }.IsOpen);
        Assert.False(new ProjectFailure { ReviewState = FailureReviewState.Accepted, IsCompleted = true }.IsOpen);
        Assert.False(new ProjectFailure { ReviewState = FailureReviewState.Accepted, IsResolvedByOte = true, IsCompleted = true }.IsOpen);
        Assert.False(new ProjectFailure { ReviewState = FailureReviewState.Rejected }.IsOpen);

        Assert.Equal("Βλάβη VPU", new ProjectFailure { Category = "vpu_fault" }.CategoryLabel);
        // Category lookup is case-sensitive: the upper-case key and a missing category both fall
        // back to the generic label.
        Assert.Equal("Άλλο", new ProjectFailure { Category = "VPU_FAULT" }.CategoryLabel);
        Assert.Equal("Άλλο", new ProjectFailure().CategoryLabel);
    }

    [Fact]
    public void ProjectFloor_RaisesOnRealChangesOnly()
    {
        var floor = new ProjectFloor { FloorBoxType = FloorBoxType.FloorBoxType8, Comments = "a", AppartmentCount = 2 };
        var raised = 0;
        floor.ProjectFloorChanged += (_, _) => raised++;

        // Assigning each property its current value must raise nothing.
        floor.Comments = "a";
        floor.AppartmentCount = 2;
        floor.FloorBoxType = FloorBoxType.FloorBoxType8;
        Assert.Equal(0, raised);

        // Changing the floor type raises twice by the expected count, and the box type also
        // switches from 8 to 4 as a side effect.
        floor.FloorType = FloorType.FbOut;
        Assert.Equal(2, raised);
        Assert.Equal(FloorBoxType.FloorBoxType4, floor.FloorBoxType);

        // A negative store count still counts as a real change and raises once more; no range
        // check is expected.
        floor.StoresCount = -1;
        Assert.Equal(3, raised);
    }

    [Fact]
    public void ProjectJob_RaisesOnRealChangesOnly()
    {
        var job = new ProjectJob();
        var names = new List<string>();
        job.PropertyChanged += (_, e) => names.Add(e.PropertyName);
        // Completed starts false and Comments starts null, so only the first change to each
        // differs from the start, and exactly two names are recorded in order.
        job.Completed = false;
        job.Comments = null;
        job.Completed = true;
        job.Comments = "ok";
        job.Comments = "ok";
        Assert.Equal(["Completed", "Comments"], names);
    }

    [Fact]
    public void Project_RaisesPropertyChangedForEditedFields()
    {
        var floor = new Floor { ID = 3 };
        var project = new Project { Comments = "x", Floor = floor };
        var names = new List<string>();
        project.PropertyChanged += (_, e) => names.Add(e.PropertyName);

        // Reassigning the same comment and the same Floor instance raises nothing; a new Floor
        // object with another ID does raise.
        project.Comments = "x";
        project.Floor = floor;
        project.Comments = "y";
        project.Floor = new Floor { ID = 4 };
        project.CompletedByUser = true;
        project.BepFloor = "Ισόγειο";
        Assert.Equal(["Comments", "Floor", "CompletedByUser", "BepFloor"], names);
    }

    [Fact]
    public void Project_DaysPassedAndThumbnail()
    {
        // The 15 added hours must not change the count: 12 is expected whatever the time of day
        // the test runs.
        var project = new Project { ReceivedDate = DateTime.Today.AddDays(-12).AddHours(15) };
        Assert.Equal(12, project.DaysPassed);
        Assert.Null(project.Thumbnail);
        // With no images the thumbnail is null; with images, the one marked as cover wins even
        // though it is not first.
        project.ProjectImages = [new ProjectImage { ID = 1 }, new ProjectImage { ID = 2, IsCover = true }];
        Assert.Equal(2, project.Thumbnail.ID);
    }

    [Fact]
    public void Status_DelayColorRoundTripsThroughSignedArgb()
    {
        // Opaque red packs to ARGB 0xFFFF0000, which as a signed 32-bit int is -65536; assigning
        // the int back must give the same ARGB value.
        var status = new Status { DelayColor = Color.FromArgb(255, 255, 0, 0) };
        Assert.Equal(-65536, status.DelayColorInt);
        Assert.Equal(Color.Red.ToArgb(), new Status { DelayColorInt = -65536 }.DelayColor.ToArgb());
    }

    [Fact]
    public void FilePaths_UseForwardSlashesUnderSyrizoFiles()
    {
        // Backslashes in stored paths become forward slashes under the files root; the property
        // name is used as spelled.
        Assert.Equal("/SyrizoFiles/a/b.pdf", new ProjectFile { Path = "a\\b.pdf" }.DonwloadPath);
        var image = new ProjectImage { ID = 7, Path = "SR1\\p.jpg" };
        Assert.Equal("/SyrizoFiles/SR1/p.jpg", image.GetPath);
        // Sets a process-wide variable that becomes the base of the image URL; the image ID is
        // appended as a version query.
        Environment.SetEnvironmentVariable("SYRIZO_SERVER", "http://127.0.0.1:5080/");
        Assert.Equal("http://127.0.0.1:5080/SyrizoFiles/SR1/p.jpg?v=7", image.GetImageUrl);
        // An image with no path throws instead of returning an empty path.
        Assert.Throws<NullReferenceException>(() => new ProjectImage().GetPath);
    }

    [Fact]
    public void GetAttribute_NamedMemberOrThrows()
    {
        // Returns the member's attribute, null when the member has none, and throws for a value
        // that names no member, here 99 cast to the enum.
        Assert.Equal("Καμπίνα", ProjectImageType.Cabin.GetAttribute<DisplayAttribute>().Name);
        Assert.Null(FloorType.FbOut.GetAttribute<DisplayAttribute>());
        Assert.Throws<InvalidOperationException>(() => ((ProjectImageType)99).GetAttribute<DisplayAttribute>());
    }

    [Fact]
    public void GreekTime_ConvertsBothWaysAcrossDaylightSaving()
    {
        // A winter time is two hours ahead of UTC and a summer time three, so the same clock hour
        // converts by different offsets; both the extension form and the static form are
        // exercised.
        Assert.Equal(new DateTime(2026, 1, 15, 10, 0, 0), new DateTime(2026, 1, 15, 12, 0, 0).ToUtc());
        Assert.Equal(new DateTime(2026, 7, 15, 9, 0, 0), GreekTime.ToUtc(new DateTime(2026, 7, 15, 12, 0, 0)));
        Assert.Equal(new DateTime(2026, 7, 15, 12, 0, 0), new DateTime(2026, 7, 15, 9, 0, 0).FromUtc());
        // A value already marked as UTC comes back unchanged instead of being shifted again.
        var utc = new DateTime(2026, 7, 15, 9, 0, 0, DateTimeKind.Utc);
        Assert.Equal(utc, utc.ToUtc());
    }
}
