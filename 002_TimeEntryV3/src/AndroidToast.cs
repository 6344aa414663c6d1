using Android.Widget;

namespace TimeEntryV3;

/// <summary>
/// Android's own short toast, registered by the Android head (MainApplication).
/// </summary>
public class AndroidToast : IToast
{
	public void Show(string message)
	{
		Toast.MakeText(Android.App.Application.Context, message, ToastLength.Short)?.Show();
	}
}
