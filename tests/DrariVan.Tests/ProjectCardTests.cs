/*
 * Component tests for the project card. The card is rendered either against the running app
 * harness, which loads a project by ID, or in a bare test context with a project built in memory.
 * Both paths go through one helper that wraps the card in a div and passes only the parameters the
 * caller set. The tests check loaded content, hover and tap behaviour, the day counter's colour
 * rules and which source badge appears.
 */
using Bunit;
using DrariVan.Components.Pages;
using DrariVan.Services;
using Microsoft.AspNetCore.Components;
using Syrizo.Models;
using SyrizoCore.Models;

namespace DrariVan.Tests;

public class ProjectCardTests
{
    /// <summary>Inside a div, as on the home page: the card's own head markup would otherwise swallow it.</summary>
    private static IRenderedComponent<IComponent> RenderCard(BunitContext ctx, Action<ProjectCard> set) =>
        (IRenderedComponent<IComponent>)ctx.Render(b =>
        {
            b.OpenElement(0, "div");
            b.OpenComponent<ProjectCard>(1);
            // This throwaway instance only collects the caller's choices; the card that gets
            // rendered is a separate instance built from the parameters added below.
            var card = new ProjectCard();
            set(card);
            // Project is passed only when set, so an ID-only render makes the card load its own
            // project; ProjectId is always passed and is 0 when unset.
            if (card.Project != null) b.AddComponentParameter(2, nameof(ProjectCard.Project), card.Project);
            b.AddComponentParameter(3, nameof(ProjectCard.ProjectId), card.ProjectId);
            b.CloseComponent();
            b.CloseElement();
        });

    private static IRenderedComponent<IComponent> RenderCard(BunitContext ctx, int statusId, int daysAgo, string? sourceStatus = null, int lastDrops = 0)
    {
        // Registers the app's services on the bare context so the card can resolve its
        // dependencies.
        ctx.Services.AddDrariVan();
        return RenderCard(ctx, c => c.Project = new Project
        {
            ID = 1, SR = "1-1", Address = "Οδός 1", Status = new Status { ID = statusId, ColorString = "(12,34,56)" },
            ReceivedDate = DateTime.Today.AddDays(-daysAgo), SourceStatus = sourceStatus,
            LastDrop = Enumerable.Repeat("LD", lastDrops).ToList()
        });
    }

    [Fact]
    public async Task RouteOpensOneProjectsCard_AndATapOpensTheProject()
    {
        await using var app = await AppHarness.StartAsync();
        app.Service<UserManager>().CurrentUser = new CustomUser { UserName = "tech@alpha", Role = "Constructor" };
        var card = RenderCard(app.Context, c => c.ProjectId = 1);
        // Loading is asynchronous, so the test waits for the address to appear before checking the
        // rest.
        card.WaitForAssertion(() => Assert.Contains("Πατησίων 10", card.Markup), TimeSpan.FromSeconds(10));
        Assert.Contains("1-100001", card.Markup);
        Assert.Contains("Επείγον", card.Markup);
        Assert.Contains("images/noimageimage.png", card.Markup);
        Assert.Contains("Ο πελάτης θέλει απόγευμα", card.Markup);
        Assert.DoesNotContain("Εντάξει", card.Markup);

        // The acknowledgement text appears only after the pointer enters the card's positioned
        // wrapper.
        card.Find("div[style^='position:relative']").MouseEnter();
        Assert.Contains("Εντάξει", card.Markup);

        // Tapping the text goes to the edit route for project 1, with the user's role at the end.
        await card.Find("p").ClickAsync(new());
        Assert.EndsWith("/project/edit/1/Constructor", app.Service<NavigationManager>().Uri);
    }

    /// <summary>
    /// Status 3 turns red past 10 days and stays green at exactly 10; status 8 gets the plain
    /// styling at 30 days.
    /// </summary>
    [Theory]
    [InlineData(3, 11, "background-color:red")]
    [InlineData(3, 10, "background-color:greenyellow")]
    [InlineData(8, 30, "font-size:14px;margin-right:2px;")]
    public async Task DayCounterColours(int status, int days, string style)
    {
        await using var ctx = new BunitContext();
        var card = RenderCard(ctx, status, days);
        var counter = card.FindAll("a").Single(a => a.TextContent.StartsWith("Ημέρες"));
        Assert.Contains(style, counter.GetAttribute("style"));
        Assert.Equal($"Ημέρες {days}", counter.TextContent);
    }

    /// <summary>
    /// With a source status set, the badge shows even when there are no drops; without one, the
    /// badge appears only if there are drops.
    /// </summary>
    [Theory]
    [InlineData("Προς κατασκευή", 0, true)]
    [InlineData("Προς κατασκευή", 2, true)]
    [InlineData(null, 2, true)]
    [InlineData(null, 0, false)]
    public async Task SourceStatusTakesPriorityOverLastDrop(string? sourceStatus, int lastDrops, bool badge)
    {
        await using var ctx = new BunitContext();
        var card = RenderCard(ctx, 8, 1, sourceStatus, lastDrops);
        Assert.Equal(badge ? 1 : 0, card.FindAll("b").Count(b => b.TextContent == "LastDrop"));
        // The original-status text appears exactly when a source status is set.
        Assert.Equal(sourceStatus != null, card.Markup.Contains("Αρχικό status: " + sourceStatus));
    }
}
