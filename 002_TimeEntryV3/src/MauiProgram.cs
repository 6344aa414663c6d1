/*
 * Builds the MAUI app around App, registering no further services.
 */
namespace TimeEntryV3;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder.UseMauiApp<App>();
		return builder.Build();
	}
}
