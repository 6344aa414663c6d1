using Android.App;
using Android.Runtime;

namespace TimeEntryV3;

/// <summary>
/// Android creates this application object before any activity runs.
/// </summary>
[Application]
public class MainApplication : MauiApplication
{
	/// <summary>
	/// The runtime calls this constructor with a native handle, so it must stay and pass both
	/// arguments on to the base.
	/// </summary>
	public MainApplication(IntPtr handle, JniHandleOwnership ownership)
		: base(handle, ownership)
	{
	}

	/// <summary>
	/// Android starts the app through this class; the MAUI app itself is built by MauiProgram.
	/// The pages' toasts are Android's own.
	/// </summary>
	protected override MauiApp CreateMauiApp()
	{
		DependencyService.Register<IToast, AndroidToast>();
		return MauiProgram.CreateMauiApp();
	}
}
