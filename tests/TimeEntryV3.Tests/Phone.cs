// Runs the app in the phone stand-in (stubs/PhoneHost) as its own process, with a phone of its own
// (HOME, where the app keeps TimeEntry.db and its preferences) and TIMEENTRY_API pointed at the
// API stand-in; commands go in on standard input, the screens come back on standard output.
#nullable enable
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

public sealed class Phone : IDisposable
{
    readonly Process process;
    readonly StringBuilder output = new StringBuilder();
    int read;

    /// <summary>The phone's storage; a copy of another phone's starts where that one stopped.</summary>
    public string Home { get; }

    public Phone(ApiServer api, string? copyOf = null)
    {
        Home = Directory.CreateTempSubdirectory("timeentry-phone-").FullName;
        if (copyOf != null)
            foreach (var file in Directory.GetFiles(copyOf, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(Home, Path.GetRelativePath(copyOf, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target)!);
                File.Copy(file, target);
            }
        string bin = Path.Combine(Path.GetDirectoryName(api.GetType().Assembly.Location)!
            .Replace(Path.Combine("tests", "TimeEntryV3.Tests"), Path.Combine("stubs", "PhoneHost")));
        var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        {
            WorkingDirectory = Home,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.ArgumentList.Add(Path.Combine(bin, "PhoneHost.dll"));
        start.Environment["HOME"] = Home;
        start.Environment["TIMEENTRY_API"] = api.BaseUrl;
        process = Process.Start(start)!;
        process.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        process.ErrorDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    /// <summary>Sends commands, then returns what the phone printed up to the screen that has the text.</summary>
    public string Until(string text, params string[] commands)
    {
        foreach (var command in commands) process.StandardInput.WriteLine(command);
        process.StandardInput.Flush();
        var deadline = DateTime.Now.AddSeconds(90);
        while (DateTime.Now < deadline)
        {
            lock (output)
            {
                string all = output.ToString();
                int at = all.IndexOf(text, read, StringComparison.Ordinal);
                if (at >= 0)
                {
                    // The rest of that screen: up to the next command's echo or the end so far.
                    int end = all.IndexOf("\n> ", at, StringComparison.Ordinal);
                    end = end < 0 ? all.Length : end;
                    string seen = all.Substring(read, end - read);
                    read = end;
                    return seen;
                }
            }
            if (process.HasExited) break;
            Thread.Sleep(50);
        }
        Assert.Fail($"\"{text}\" was not shown:\n{Rest()}");
        return "";
    }

    /// <summary>Sends commands and quit; returns all that the phone printed since the last read.</summary>
    public string Quit(params string[] commands)
    {
        foreach (var command in commands.Append("quit")) process.StandardInput.WriteLine(command);
        process.StandardInput.Close();
        if (!process.WaitForExit(120_000)) process.Kill(true);
        process.WaitForExit();
        return Rest();
    }

    string Rest()
    {
        lock (output)
        {
            string seen = output.ToString().Substring(read);
            read = output.Length;
            return seen;
        }
    }

    /// <summary>The newest one-time code that the API stand-in mailed.</summary>
    public static string LastCode(ApiServer api) =>
        Regex.Matches(File.ReadAllText(api.MailFile), @"one-time code is (\d+)").Last().Groups[1].Value;

    public void Dispose()
    {
        if (!process.HasExited) process.Kill(true);
        process.Dispose();
        try { Directory.Delete(Home, true); } catch (IOException) { }
    }
}
