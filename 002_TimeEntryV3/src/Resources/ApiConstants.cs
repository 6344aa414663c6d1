/*
 * Holds fixed values shared across the app: connection settings for a remote API, dialog titles,
 * message texts and UI labels. Callers read the static fields directly; none of them is computed
 * except BaseURL, which takes an environment variable when set and a built-in default otherwise.
 */
namespace  TimeEntryV3.Resources
{
  public static class ApiConstants
    {
    /// <summary>
    /// Resolved once, when the class is first used, so changing the environment variable later does
    /// not change the running value.
    /// </summary>
    public static readonly string BaseURL =  System.Environment.GetEnvironmentVariable("TIMEENTRY_API") ?? "https://timeentry-api.example";
    public static readonly string Scheme = "Basic";
    public static readonly string BaseAPI = "TimeEntryDB";
    public static readonly string UserName = "<username>";
    public static readonly string Password = "<password>";
  }

    public static class MessageTitle
    {
        public static string Notification = "Notification";
        public static string Information = "Information";
        public static string Warning = "Warning";
        public static string Error = "Error";
    }

     public static class MessageText
    {
     
        public static string ServerDown = "Unable to reach the Server";      
        public static string NoEmployee = "No Employee selected";
    }

   
  
     public static class UIConstants
    {
        public static string CopyRights = "Copyright @ 2018 All rights reserved.";     
    
        public static string RegisterTitle = "REGISTER FOR AN ACCOUNT";
    }
}
