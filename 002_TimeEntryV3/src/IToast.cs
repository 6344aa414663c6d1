namespace TimeEntryV3;

/// <summary>
/// A short message shown by the platform; each platform registers its own with DependencyService.
/// </summary>
public interface IToast
{
	void Show(string message);
}
