/*
 * Holds the logged-in user and raises UserStateChanged whenever it changes, whether by setting
 * CurrentUser, by Logout, or by a silent login from saved credentials.
 */
using SyrizoCore.Models;

namespace DrariVan.Services;

public class UserManager
{
    private readonly SyrizoApi _api;
    private CustomUser? _currentUser;
    public event EventHandler? UserStateChanged;

    public UserManager(SyrizoApi api)
    {
        _api = api;
    }

    private async Task TryRestoreUserAsync()
    {
        string savedUsername = Preferences.Get("username", "");
        // Both values default to empty, so a login is attempted only when a username and a
        // password were both saved.
        string savedPassword = await SecureStorage.Default.GetAsync("password") ?? "";

        if (!string.IsNullOrEmpty(savedUsername) && !string.IsNullOrEmpty(savedPassword))
        {
            try
            {
                _currentUser = await _api.Login(savedUsername, savedPassword);
                UserStateChanged?.Invoke(this, EventArgs.Empty);
            }
            catch
            {
                // Σιγή — αν αποτύχει, ο χρήστης θα συνδεθεί χειροκίνητα
            }
        }
    }

    public CustomUser? CurrentUser
    {
        get => _currentUser;
        set
        {
            _currentUser = value;
            // The event fires on every assignment, even if the value is the same.
            UserStateChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public void Logout()
    {
        CurrentUser = null;
    }
}
