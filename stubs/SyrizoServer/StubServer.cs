// Stand-in for the company's server: the endpoints the app's SyrizoApi calls and no others, data
// in memory seeded from seed.json beside it, the SignalR hub /hubs/project, photos under
// /SyrizoFiles/ and the app-update details of app-update.json. Not the real server.
using System.Text.Json;
using System.Text.Json.Serialization;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.FileProviders;
using Syrizo.Models;
using SyrizoCore.Helpers;
using SyrizoCore.Models;

namespace SyrizoServer;

public class ProjectHub : Hub { }

public record LoginRequest(string UserName, string Password);
public record CommentRequest(string UserName, string Text);
public record AppUpdate(string VersionName, bool IsMandatory, string? ReleaseNotes, string Package);

public class SeedUser
{
    public string UserName { get; set; }
    public string Password { get; set; }
    public string Role { get; set; }
    public int? ConstructorID { get; set; }
}

/// <summary>A seeded project; dates are given relative to the day the server starts.</summary>
public class SeedProject : Project
{
    public int ReceivedDaysAgo { get; set; }
    public int? ConstructionInDays { get; set; }
    public int? AutopsyInDays { get; set; }
}

public class Seed
{
    public List<Status> Statuses { get; set; } = [];
    public List<Label> Labels { get; set; } = [];
    public List<Floor> Floors { get; set; } = [];
    public List<Job> Jobs { get; set; } = [];
    public List<Constructor> Constructors { get; set; } = [];
    public List<SeedUser> Users { get; set; } = [];
    public List<SeedProject> Projects { get; set; } = [];
}

public static class StubServer
{
    public const int OtdrStatusId = 10;

    /// <summary>The statuses of each home list.</summary>
    private static readonly Dictionary<string, int[]> Lists = new()
    {
        ["autopsy"] = [1], ["hold-autopsy"] = [4], ["done-autopsy"] = [17], ["to-activation"] = [9],
        ["remaining"] = [8], ["remaining-photos"] = [12], ["otdr"] = [OtdrStatusId], ["faults"] = [13],
        ["check-construction"] = [11]
    };

    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web) { ReferenceHandler = ReferenceHandler.IgnoreCycles };

    /// <summary>Options: --Seed (json), --Files (photo folder), --AppUpdate (json), --urls.</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.Services.AddSignalR();
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.ReferenceHandler = ReferenceHandler.IgnoreCycles);
        var config = builder.Configuration;
        var seedPath = config["Seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
        var filesDir = Directory.CreateDirectory(config["Files"] ?? Path.Combine(Path.GetTempPath(), "syrizo-stub-files", Guid.NewGuid().ToString("N"))).FullName;
        var updatePath = config["AppUpdate"] ?? Path.Combine(AppContext.BaseDirectory, "app-update.json");

        var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), Json)!;
        var projects = Resolve(seed);
        var gate = new object();
        var nextId = 1000;

        var app = builder.Build();
        app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(filesDir), RequestPath = "/SyrizoFiles" });
        app.MapHub<ProjectHub>("/hubs/project");

        var hub = app.Services.GetRequiredService<IHubContext<ProjectHub>>();
        async Task<IResult> Changed(HttpContext http, int id)
        {
            var sender = http.Request.Headers["X-Client-Id"].ToString();
            await hub.Clients.All.SendAsync("ProjectUpdated", id);
            await hub.Clients.All.SendAsync("ProjectUpdatedBy", id, sender);
            return Results.Ok();
        }
        SeedUser? UserOf(string? name) => seed.Users.FirstOrDefault(u => u.UserName == name);
        IEnumerable<Project> Visible(string? user)
        {
            var constructor = UserOf(user)?.ConstructorID;
            return projects.Where(p => constructor == null || p.Constructor?.ID == constructor);
        }
        Project? Find(int id) => projects.FirstOrDefault(p => p.ID == id);
        Project? BySr(string sr) => projects.FirstOrDefault(p => p.SR == sr);

        app.MapPost("/api/account/login", (LoginRequest login) =>
        {
            var user = seed.Users.FirstOrDefault(u => u.UserName == login.UserName && u.Password == login.Password);
            if (user == null) return Results.Unauthorized();
            return Results.Ok(new CustomUser
            {
                Id = user.UserName, UserName = user.UserName, Email = user.UserName, Role = user.Role,
                Constructor = seed.Constructors.FirstOrDefault(c => c.ID == user.ConstructorID)
            });
        });

        app.MapGet("/api/statuses", () => seed.Statuses);
        app.MapGet("/api/labels", () => seed.Labels);
        app.MapGet("/api/floors", () => seed.Floors);

        app.MapGet("/api/projects/daily", (DateTime date, string user) =>
        {
            lock (gate) return Visible(user).Where(p => p.ConstructionDate?.Date == date.Date).ToList();
        });
        app.MapGet("/api/projects/list/{list}", (string list, string user) =>
        {
            lock (gate)
            {
                if (list == "balader") return Results.Ok(projects.Where(p => p.IsBalander).ToList());
                if (!Lists.TryGetValue(list, out var statuses)) return Results.NotFound();
                return Results.Ok(Visible(user).Where(p => statuses.Contains(p.Status.ID)).ToList());
            }
        });
        app.MapGet("/api/projects/{id:int}", (int id) =>
        {
            lock (gate) return Find(id) is { } p ? Results.Ok(p) : Results.NotFound();
        });

        app.MapPost("/api/projects/{id:int}/comments", async (HttpContext http, int id, CommentRequest request) =>
        {
            lock (gate)
            {
                var project = Find(id);
                if (project == null) return Results.NotFound();
                project.CommentsChat.Add(new Comment
                {
                    ID = Interlocked.Increment(ref nextId), ProjectId = id, UserName = request.UserName,
                    Text = request.Text, CreatedAt = DateTime.UtcNow.FromUtc()
                });
            }
            return await Changed(http, id);
        });

        app.MapPut("/api/projects/{id:int}", async (HttpContext http, int id, Project incoming) =>
        {
            lock (gate)
            {
                var project = Find(id);
                if (project == null) return Results.NotFound();
                project.Comments = incoming.Comments;
                project.BepFloor = incoming.BepFloor;
                project.Floor = seed.Floors.FirstOrDefault(f => f.ID == incoming.Floor?.ID);
                project.CompletedByUser = incoming.CompletedByUser;
                project.CompletedByUserName = incoming.CompletedByUserName;
                project.ProjectFloors = incoming.ProjectFloors.Select(f =>
                {
                    f.ID = f.ID == 0 ? Interlocked.Increment(ref nextId) : f.ID;
                    f.Floor = seed.Floors.FirstOrDefault(s => s.ID == f.Floor?.ID);
                    f.Project = project;
                    return f;
                }).ToList();
            }
            return await Changed(http, id);
        });

        app.MapPut("/api/projects/{id:int}/jobs", async (HttpContext http, int id, List<ProjectJob> jobs) =>
        {
            lock (gate)
            {
                var project = Find(id);
                if (project == null) return Results.NotFound();
                foreach (var job in jobs)
                    if (project.ProjectJobs.FirstOrDefault(j => j.ID == job.ID) is { } stored)
                    {
                        stored.Completed = job.Completed;
                        stored.Comments = job.Comments;
                    }
            }
            return await Changed(http, id);
        });

        app.MapPost("/api/projects/{id:int}/status/otdr", (HttpContext http, int id) => SetStatus(http, id, OtdrStatusId));
        app.MapPost("/api/projects/{id:int}/status/{statusId:int}", (HttpContext http, int id, int statusId) => SetStatus(http, id, statusId));
        async Task<IResult> SetStatus(HttpContext http, int id, int statusId)
        {
            lock (gate)
            {
                var project = Find(id);
                var status = seed.Statuses.FirstOrDefault(s => s.ID == statusId);
                if (project == null || status == null) return Results.NotFound();
                project.Status = status;
            }
            return await Changed(http, id);
        }

        app.MapPut("/api/projects/{id:int}/labels", async (HttpContext http, int id, List<Label> labels) =>
        {
            lock (gate)
            {
                var project = Find(id);
                if (project == null) return Results.NotFound();
                project.Labels = labels
                    .Select(l => seed.Labels.FirstOrDefault(s => s.ID == l.ID))
                    .Where(l => l != null)
                    .Select(l => new ProjectLabel { ID = Interlocked.Increment(ref nextId), Label = l })
                    .ToList();
            }
            return await Changed(http, id);
        });

        // First sheet: floor code (-02, -01, +00, +ΗΜ, +01 ...), apartments, stores; a header row is skipped.
        app.MapPost("/api/floors/excel", async (HttpContext http, UploadExcelFloorsFileType upload) =>
        {
            Project project;
            lock (gate)
            {
                project = BySr(upload.SrProject);
                if (project == null) return Results.NotFound("Δεν βρέθηκε το έργο " + upload.SrProject);
                if (project.ProjectFloors.Count > 0) return Results.Conflict("Το έργο έχει ήδη ορόφους.");
                using var workbook = new XLWorkbook(new MemoryStream(upload.File));
                foreach (var row in workbook.Worksheet(1).RowsUsed())
                {
                    var floor = FloorByCode(seed.Floors, row.Cell(1).GetString().Trim());
                    if (floor == null) continue;
                    project.ProjectFloors.Add(new ProjectFloor
                    {
                        ID = Interlocked.Increment(ref nextId), Floor = floor, Project = project,
                        AppartmentCount = row.Cell(2).TryGetValue<int>(out var a) ? a : 0,
                        StoresCount = row.Cell(3).TryGetValue<int>(out var s) ? s : 0
                    });
                }
            }
            return await Changed(http, project.ID);
        });

        app.MapPost("/api/images", async (HttpContext http, [FromForm] UploadFileType upload) =>
        {
            var project = BySr(upload.SrProject);
            if (project == null || upload.File == null) return Results.BadRequest("Δεν βρέθηκε το έργο ή το αρχείο.");
            var name = $"{Guid.NewGuid():N}_{Path.GetFileName(upload.File.FileName)}";
            Directory.CreateDirectory(Path.Combine(filesDir, project.SR));
            await using (var target = File.Create(Path.Combine(filesDir, project.SR, name)))
                await upload.File.CopyToAsync(target);
            lock (gate)
            {
                project.ProjectImages.Add(new ProjectImage
                {
                    ID = Interlocked.Increment(ref nextId), FileName = upload.File.FileName, ContentType = upload.File.ContentType,
                    Path = project.SR + "\\" + name, Type = upload.Type, UploadedAt = DateTime.Now,
                    IsCover = !project.ProjectImages.Any(i => i.IsCover)
                });
            }
            return await Changed(http, project.ID);
        }).DisableAntiforgery();

        app.MapDelete("/api/images/{sr}/{imageId:int}", (HttpContext http, string sr, int imageId) =>
            DeleteImages(http, sr, i => i.ID == imageId));
        app.MapDelete("/api/images/{sr}/type/{type:int}", (HttpContext http, string sr, int type) =>
            DeleteImages(http, sr, i => (int)i.Type == type));
        async Task<IResult> DeleteImages(HttpContext http, string sr, Func<ProjectImage, bool> match)
        {
            Project project;
            lock (gate)
            {
                project = BySr(sr);
                if (project == null) return Results.NotFound();
                foreach (var image in project.ProjectImages.Where(match).ToList())
                {
                    project.ProjectImages.Remove(image);
                    File.Delete(Path.Combine(filesDir, image.Path.Replace('\\', Path.DirectorySeparatorChar)));
                }
            }
            return await Changed(http, project.ID);
        }

        app.MapPost("/api/images/{imageId:int}/fiberproof", async (HttpContext http, int imageId) =>
        {
            Project project;
            lock (gate)
            {
                project = projects.FirstOrDefault(p => p.ProjectImages.Any(i => i.ID == imageId));
                if (project == null) return Results.NotFound();
                var image = project.ProjectImages.First(i => i.ID == imageId);
                image.IsSentToFiberProof = true;
                image.FiberProofSentAt = DateTime.Now;
            }
            return await Changed(http, project.ID);
        });

        AppUpdate? LatestApp() => File.Exists(updatePath)
            ? JsonSerializer.Deserialize<AppUpdate>(File.ReadAllText(updatePath), Json) : null;
        app.MapGet("/api/app/latest", () => LatestApp() is { } update ? Results.Ok(update) : Results.NotFound());
        app.MapGet("/api/app/package", () => LatestApp() is { } update
            ? Results.File(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(updatePath))!, update.Package), "application/vnd.android.package-archive")
            : Results.NotFound());

        return app;
    }

    /// <summary>Floor codes of the import sheet: -02, -01, +00, +ΗΜ, and +NN for the NNth floor.</summary>
    private static Floor? FloorByCode(List<Floor> floors, string code)
    {
        var name = code switch
        {
            "-02" => "2ο υπόγειο",
            "-01" => "Υπόγειο",
            "+00" => "Ισόγειο",
            "+ΗΜ" => "Ημιόροφος",
            _ => code.Replace("+", "").TrimStart('0') + "ος"
        };
        return floors.FirstOrDefault(f => f.FloorName == name);
    }

    /// <summary>Points the seeded references at the seeded statuses, floors, labels and jobs.</summary>
    private static List<Project> Resolve(Seed seed)
    {
        var today = DateTime.Today;
        foreach (var p in seed.Projects)
        {
            p.ReceivedDate = today.AddDays(-p.ReceivedDaysAgo);
            if (p.ConstructionInDays is { } c) p.ConstructionDate = today.AddDays(c).AddHours(9);
            if (p.AutopsyInDays is { } a) p.AutopsyAppointmentDate = today.AddDays(a);
            p.Status = seed.Statuses.First(s => s.ID == p.Status.ID);
            p.Constructor = seed.Constructors.FirstOrDefault(c => c.ID == p.Constructor?.ID);
            p.Floor = seed.Floors.FirstOrDefault(f => f.ID == p.Floor?.ID);
            foreach (var l in p.Labels) l.Label = seed.Labels.First(s => s.ID == l.Label.ID);
            foreach (var j in p.ProjectJobs) { j.Job = seed.Jobs.First(s => s.ID == j.Job.ID); j.Project = p; }
            foreach (var f in p.ProjectFloors) { f.Floor = seed.Floors.First(s => s.ID == f.Floor.ID); f.Project = p; }
            foreach (var m in p.CommentsChat) { m.ProjectId = p.ID; m.CreatedAt = DateTime.UtcNow.FromUtc().AddHours(-m.ID * 5); }
        }
        return seed.Projects.Cast<Project>().ToList();
    }
}
