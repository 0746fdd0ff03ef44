/*
 * Holds a status message and raises OnChange whenever SetMessage replaces it.
 */
namespace DrariVan.Services
{
	public class UploadProgressService
	{
		public string Message { get; private set; } = "Παρακαλώ περιμένετε...";
		public event Action OnChange;
		public void SetMessage(string message)
		{
			Message = message;
			OnChange?.Invoke();
		}
	}
}
