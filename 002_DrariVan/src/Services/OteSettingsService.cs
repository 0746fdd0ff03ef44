namespace DrariVan.Services;

/// <summary>The FiberProof credentials, kept in the phone's SecureStorage.</summary>
public class OteSettingsService
{
    private const string UsernameKey = "ote_username";
    private const string PasswordKey = "ote_password";

    public async Task<(string username, string password)> LoadAsync() =>
        (await SecureStorage.Default.GetAsync(UsernameKey) ?? "", await SecureStorage.Default.GetAsync(PasswordKey) ?? "");

    public async Task SaveAsync(string username, string password)
    {
        await SecureStorage.Default.SetAsync(UsernameKey, username ?? "");
        await SecureStorage.Default.SetAsync(PasswordKey, password ?? "");
    }
}
