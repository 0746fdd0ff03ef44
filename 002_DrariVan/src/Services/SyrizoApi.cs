using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using Syrizo.Models;
using Syrizo.Services;
using SyrizoCore.Models;

namespace DrariVan.Services;

/// <summary>
/// Client of the company's server. The base address comes from SYRIZO_SERVER. Every request
/// carries ClientId, so the server can name this app instance as the sender of a change. Update
/// calls throw on a failed response; the pages show the message.
/// </summary>
public class SyrizoApi
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
    {
        ReferenceHandler = ReferenceHandler.IgnoreCycles
    };

    private readonly HttpClient _http;

    public string ClientId { get; } = Guid.NewGuid().ToString("N");

    /// <summary>The server's address, without a trailing slash; the production one by default.</summary>
    public static string Server =>
        (Environment.GetEnvironmentVariable("SYRIZO_SERVER") ?? "https://www.app-server.example").TrimEnd('/');

    public SyrizoApi()
    {
        _http = new HttpClient { BaseAddress = new Uri(Server + "/") };
        _http.DefaultRequestHeaders.Add("X-Client-Id", ClientId);
    }

    /// <summary>Null when the server rejects the credentials; throws when it cannot be reached.</summary>
    public async Task<CustomUser?> Login(string username, string password)
    {
        var response = await _http.PostAsJsonAsync("api/account/login", new { UserName = username, Password = password }, Json);
        if (response.StatusCode == HttpStatusCode.Unauthorized) return null;
        return await Read<CustomUser>(response);
    }

    public Task<List<Project>> GetProjects(DateTime date, CustomUser user) =>
        Get<List<Project>>($"api/projects/daily?date={date:yyyy-MM-dd}&user={Uri.EscapeDataString(user.UserName)}");
    public Task<List<Project>> GetAutopsyProjects(CustomUser user) => GetList("autopsy", user);
    public Task<List<Project>> GetHoldToActivateAutopsyProjects(CustomUser user) => GetList("hold-autopsy", user);
    public Task<List<Project>> GetDoneAutopsyProjects(CustomUser user) => GetList("done-autopsy", user);
    public Task<List<Project>> GetToActivationProjects(CustomUser user) => GetList("to-activation", user);
    public Task<List<Project>> GetRemainingProjects(CustomUser user) => GetList("remaining", user);
    public Task<List<Project>> GetRemainingPhotosProjects(CustomUser user) => GetList("remaining-photos", user);
    public Task<List<Project>> GetOTDRProjects(CustomUser user) => GetList("otdr", user);
    public Task<List<Project>> GetFaultProjects(CustomUser user) => GetList("faults", user);
    public Task<List<Project>> GetCheckConstructionProjects(CustomUser user) => GetList("check-construction", user);
    public Task<List<Project>> GetBalanderProjects(CustomUser user) => GetList("balader", user);

    public Task<Project> GetProjectById(int id) => Get<Project>($"api/projects/{id}");
    public Task<List<Status>> GetStatuses() => Get<List<Status>>("api/statuses");
    public Task<List<Label>> GetLabels() => Get<List<Label>>("api/labels");
    public Task<List<Floor>> GetFloors() => Get<List<Floor>>("api/floors");

    /// <summary>False when the comment was not stored, whatever the reason.</summary>
    public async Task<bool> AddComment(int projectId, string userName, string text)
    {
        try
        {
            var response = await _http.PostAsJsonAsync($"api/projects/{projectId}/comments", new { UserName = userName, Text = text }, Json);
            return response.IsSuccessStatusCode;
        }
        catch (HttpRequestException)
        {
            return false;
        }
    }

    public async Task UpdateProject(Project project) =>
        await Send(await _http.PutAsJsonAsync($"api/projects/{project.ID}", project, Json));
    public async Task UpdateJobs(Project project) =>
        await Send(await _http.PutAsJsonAsync($"api/projects/{project.ID}/jobs", project.ProjectJobs, Json));
    public async Task UpdateProjectStatus(int projectId) =>
        await Send(await _http.PostAsync($"api/projects/{projectId}/status/otdr", null));
    public async Task UpdateProjectStatusTo(int projectId, int statusId, string userName) =>
        await Send(await _http.PostAsync($"api/projects/{projectId}/status/{statusId}?user={Uri.EscapeDataString(userName)}", null));
    public async Task UpdateProjectLabels(List<Label> labels, int projectId) =>
        await Send(await _http.PutAsJsonAsync($"api/projects/{projectId}/labels", labels, Json));

    /// <summary>False when the server refuses the workbook.</summary>
    public async Task<bool> PostFloorsExcel(UploadExcelFloorsFileType upload) =>
        (await _http.PostAsJsonAsync("api/floors/excel", upload, Json)).IsSuccessStatusCode;

    /// <summary>Sends the photo as the multipart form that UploadFileType binds; false when the server refuses it.</summary>
    public async Task<bool> PostImage(UploadImageFileType image)
    {
        using var form = new MultipartFormDataContent
        {
            { new StringContent(image.SrProject ?? ""), nameof(UploadFileType.SrProject) },
            { new StringContent(image.Type.ToString()), nameof(UploadFileType.Type) },
            { new ByteArrayContent(image.File), nameof(UploadFileType.File), image.FileName }
        };
        return (await _http.PostAsync("api/images", form)).IsSuccessStatusCode;
    }

    public async Task DeleteImage(string sr, int imageId) =>
        await Send(await _http.DeleteAsync($"api/images/{Uri.EscapeDataString(sr)}/{imageId}"));
    public async Task DeleteImagesByProjectImageType(string sr, int type) =>
        await Send(await _http.DeleteAsync($"api/images/{Uri.EscapeDataString(sr)}/type/{type}"));
    public async Task MarkImageAsFiberProofSent(int imageId) =>
        await Send(await _http.PostAsync($"api/images/{imageId}/fiberproof", null));

    /// <summary>The newest app version the server offers, or null when it offers none.</summary>
    public async Task<AppUpdateInfo?> GetLatestAppVersion()
    {
        var response = await _http.GetAsync("api/app/latest");
        if (response.StatusCode == HttpStatusCode.NotFound) return null;
        return await Read<AppUpdateInfo>(response);
    }

    /// <summary>The package's response, opened as soon as its headers arrive.</summary>
    public async Task<HttpResponseMessage> DownloadAppPackage() =>
        await Send(await _http.GetAsync("api/app/package", HttpCompletionOption.ResponseHeadersRead));

    private Task<List<Project>> GetList(string list, CustomUser user) =>
        Get<List<Project>>($"api/projects/list/{list}?user={Uri.EscapeDataString(user.UserName)}");

    private async Task<T> Get<T>(string url) => await Read<T>(await _http.GetAsync(url));

    private static async Task<T> Read<T>(HttpResponseMessage response) =>
        (await (await Send(response)).Content.ReadFromJsonAsync<T>(Json))!;

    private static async Task<HttpResponseMessage> Send(HttpResponseMessage response)
    {
        if (!response.IsSuccessStatusCode)
        {
            var body = await response.Content.ReadAsStringAsync();
            throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}: {body}", null, response.StatusCode);
        }
        return response;
    }
}
