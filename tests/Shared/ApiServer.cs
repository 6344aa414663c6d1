// Starts the API stand-in (stubs/TimeEntryApi, which stands in for the remote TimeEntry API) on a
// free loopback port with a fresh store in a temp folder, and ends it on Dispose. Shared by the
// test projects (link it with <Compile Include="..\Shared\ApiServer.cs" />); the project must
// reference stubs/TimeEntryApi with ReferenceOutputAssembly="false" so that it is built first.
#nullable enable
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

public sealed class ApiServer : IDisposable
{
    public const string UserName = "<username>", Password = "<password>", BaseAPI = "TimeEntryDB";

    readonly Process process;

    /// <summary>Address to give Consume or TIMEENTRY_API, e.g. http://127.0.0.1:40123</summary>
    public string BaseUrl { get; }

    /// <summary>The stand-in's store and otp-mail.txt live here; removed on Dispose.</summary>
    public string DataDir { get; } = Directory.CreateTempSubdirectory("timeentry-api-").FullName;

    public string MailFile => Path.Combine(DataDir, "otp-mail.txt");

    public ApiServer()
    {
        // The test runs from <test project>/bin/<Configuration>/<tfm>/: take the stand-in of the
        // same configuration.
        var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
        string configuration = output.Parent!.Name;
        var dir = output;
        while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "stubs", "TimeEntryApi"))) dir = dir.Parent;
        string bin = Path.Combine(dir?.FullName ?? throw new InvalidOperationException("stubs/TimeEntryApi not found"),
            "stubs", "TimeEntryApi", "bin", configuration, "net10.0");
        string dll = Path.Combine(bin, "TimeEntryApi.dll");
        if (!File.Exists(dll)) throw new InvalidOperationException($"{dll} is not built");

        var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        {
            WorkingDirectory = bin,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        foreach (var arg in new[] { dll, "--urls", "http://127.0.0.1:0", "--DataDir", DataDir }) start.ArgumentList.Add(arg);
        process = Process.Start(start)!;
        var errors = new StringBuilder();
        process.ErrorDataReceived += (_, e) => { lock (errors) errors.AppendLine(e.Data); };
        process.BeginErrorReadLine();

        // The stand-in prints "TimeEntry API stand-in listening on http://127.0.0.1:PORT" once up.
        var read = Task.Run(() =>
        {
            string? line;
            while ((line = process.StandardOutput.ReadLine()) != null)
                if (Regex.Match(line, @"stand-in listening on (http://\S+)") is { Success: true } m) return m.Groups[1].Value;
            return null;
        });
        if (!read.Wait(TimeSpan.FromSeconds(60)) || read.Result == null)
        {
            Dispose();
            lock (errors) throw new InvalidOperationException("the API stand-in did not start: " + errors);
        }
        BaseUrl = read.Result;
        // Keep draining its output so that it never blocks on a full pipe.
        Task.Run(() => { while (process.StandardOutput.ReadLine() != null) { } });
    }

    public void Dispose()
    {
        try { process.Kill(entireProcessTree: true); process.WaitForExit(10000); } catch (InvalidOperationException) { }
        try { Directory.Delete(DataDir, recursive: true); } catch (IOException) { }
    }
}
