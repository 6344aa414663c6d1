// Stands in for the phone: this console program does what the MAUI platform and the Android head would
// do for the app (a UI thread with its dispatcher, Preferences kept in a file, Connectivity, named font
// sizes, toasts, alerts, the app's window and its lifecycle) and reads touches as commands on standard
// input. It holds no job logic: every page, rule and call is the app's own. Screen.cs prints the page.
using System.Collections.Concurrent;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using TimeEntryV3;

namespace PhoneHost;

static class Program
{
	internal static UiLoop Ui;
	internal static Window Window;

	static int Main()
	{
		Console.OutputEncoding = System.Text.Encoding.UTF8;
		AppDomain.CurrentDomain.UnhandledException += (_, e) => Fault(e.ExceptionObject as Exception, "crash");
		TaskScheduler.UnobservedTaskException += (_, e) => { Fault(e.Exception, "unobserved task fault"); e.SetObserved(); };

		// The platform's part, in place before the app is built.
		Ui = new UiLoop();
		using var http = new HttpWatch();
		SynchronizationContext.SetSynchronizationContext(Ui);
		DispatcherProvider.SetCurrent(Ui);
		// The app keeps its database in MyDocuments; on Linux that folder reads as "" until it exists.
		string docs = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify);
		Directory.CreateDirectory(docs);
		CallInternal(typeof(Preferences), "SetDefault", new FilePreferences(Path.Combine(docs, "TimeEntry.preferences.json")));
		CallInternal(typeof(Connectivity), "SetCurrent", new InternetConnectivity());
		DependencyService.RegisterSingleton<IFontNamedSizeService>(new NamedSizes());
		DependencyService.Register<IToast, ConsoleToast>();

		// The start, as the Android head does it.
		Run(() =>
		{
			var mauiApp = MauiProgram.CreateMauiApp();
			var context = new MauiContext(mauiApp.Services);
			var app = (Application)mauiApp.Services.GetRequiredService<IApplication>();
			var handler = new AppHandler();
			handler.SetMauiContext(context);
			app.Handler = handler; // animations (ScaleTo, FadeTo) look for a MauiContext here
			app.DescendantAdded += (_, e) => { if (e.Element is Page p) p.IsPlatformEnabled = true; };
			app.PageAppearing += (_, p) => p.IsPlatformEnabled = true;
			Window = (Window)((IApplication)app).CreateWindow(new ActivationState(context));
			Window.DescendantAdded += (_, e) => { if (e.Element is Page p) p.IsPlatformEnabled = true; };
			var alerts = typeof(Window).GetProperty("AlertManager", BindingFlags.NonPublic | BindingFlags.Instance);
			alerts.GetValue(Window);
			alerts.SetValue(Window, DispatchProxy.Create(alerts.PropertyType, typeof(AlertCatcher)));
			Screen.EnablePages(Window.Page);
			((IWindow)Window).Created(); // OnStart
		});
		if (Window == null) return 1;

		var lines = new BlockingCollection<string>();
		new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
		bool echo = Console.IsInputRedirected;
		while (true)
		{
			Settle();
			Screen.Print(Window);
			if (!echo) Console.Write("> ");
			string line;
			while (!lines.TryTake(out line, 0))
			{
				if (lines.IsCompleted) { line = "quit"; break; }
				Ui.RunOne(TimeSpan.FromMilliseconds(50));
			}
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith('#')) continue;
			if (echo) Console.WriteLine($"> {line}");
			if (line == "quit")
			{
				Run(() => ((IWindow)Window).Stopped()); // OnSleep
				Settle();
				return 0;
			}
			Run(() => Command(line));
		}
	}

	/// <summary>Runs one command line on the UI thread (the caller is the UI thread).</summary>
	static void Command(string line)
	{
		try { Apply(line); }
		catch (FormatException) { Console.WriteLine("  (could not read that command's number, date or time)"); }
	}

	static void Apply(string line)
	{
		string verb = line.Split(' ')[0], rest = line[verb.Length..].Trim();
		string Last() => rest.Contains(' ') ? rest[(rest.LastIndexOf(' ') + 1)..] : "";
		string AllButLast() => rest.Contains(' ') ? rest[..rest.LastIndexOf(' ')].Trim() : rest;
		switch (verb)
		{
			case "tap": Screen.Tap(rest); break;
			case "type":
				int sp = rest.IndexOf(' ');
				Screen.Type(sp < 0 ? rest : rest[..sp], sp < 0 ? "" : rest[(sp + 1)..]);
				break;
			case "done": Screen.Done(rest); break;
			case "pick": Screen.Pick(AllButLast(), int.Parse(Last())); break;
			case "toggle": if (int.TryParse(Last(), out int nth)) Screen.Toggle(AllButLast(), nth); else Screen.Toggle(rest); break;
			case "date": Screen.SetDate(AllButLast(), DateTime.ParseExact(Last(), "yyyy-MM-dd", CultureInfo.InvariantCulture)); break;
			case "time": Screen.SetTime(AllButLast(), TimeSpan.ParseExact(Last(), @"h\:mm", CultureInfo.InvariantCulture)); break;
			case "answer": AlertCatcher.Answer(rest); break;
			case "back": Back(); break;
			case "wait":
				var end = DateTime.UtcNow + TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture));
				while (DateTime.UtcNow < end) Ui.RunOne(end - DateTime.UtcNow);
				break;
			case "sleep":
				((IWindow)Window).Stopped(); // OnSleep
				Settle();
				Console.WriteLine("  (asleep; resuming)");
				((IWindow)Window).Resumed(); // OnResume
				break;
			default:
				Console.WriteLine("  ? commands: tap NAME|TEXT · type NAME TEXT · done NAME · pick NAME INDEX · toggle NAME [N] · " +
					"date NAME yyyy-MM-dd · time NAME HH:mm · answer TEXT · back · wait SECONDS · sleep · quit");
				break;
		}
	}

	/// <summary>The hardware back button: closes an open dialog, else goes to the window, else pops a modal.</summary>
	static void Back()
	{
		if (AlertCatcher.Cancel()) return;
		var modal = Window.Navigation.ModalStack.LastOrDefault();
		if (modal != null) { if (!modal.SendBackButtonPressed()) _ = Window.Navigation.PopModalAsync(); return; }
		if (!((IWindow)Window).BackButtonClicked()) Console.WriteLine("  (back not handled: the phone would close the app)");
	}

	/// <summary>
	/// Pumps the UI loop until the app's work has settled: nothing queued or due within a second, no HTTP
	/// request in flight, and no async void method of the app (an event handler, OnAppearing) still running,
	/// unless it awaits an open alert or has been idle for a second (e.g. a Task.Delay: `wait` lets it pass).
	/// </summary>
	internal static void Settle()
	{
		DateTime start = DateTime.UtcNow, active = start, quiet = start;
		while (true)
		{
			if (Ui.RunOne(TimeSpan.FromMilliseconds(20))) { active = quiet = DateTime.UtcNow; continue; }
			var now = DateTime.UtcNow;
			bool busy = Ui.NextDue < TimeSpan.FromSeconds(1) || HttpWatch.InFlight > 0
				|| (Ui.Operations > 0 && AlertCatcher.Open == null && now - active < TimeSpan.FromSeconds(1));
			if (busy) quiet = now;
			else if (now - quiet > TimeSpan.FromMilliseconds(150)) return;
			if (now - start > TimeSpan.FromSeconds(60))
			{
				Console.WriteLine($"  (still busy after 60 s: {HttpWatch.InFlight} request(s), {Ui.Operations} handler(s) running)");
				return;
			}
		}
	}

	static void Run(Action action)
	{
		try { action(); }
		catch (Exception e) { Fault(e, "fault"); }
	}

	internal static void Fault(Exception e, string what)
	{
		if (e is TargetInvocationException { InnerException: not null } t) e = t.InnerException;
		var lines = e.ToString().Split('\n').Select(l => l.TrimEnd()).ToList();
		var shown = lines.Take(1).Concat(lines.Skip(1).Where(l => (l.Contains(" in /") && !l.Contains(" PhoneHost.")) || l.Contains("---> ")).Take(8));
		Console.WriteLine($"  !! {what}: " + string.Join("\n     ", shown));
	}

	static void CallInternal(Type type, string method, object arg) =>
		type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { arg });
}

/// <summary>The phone's UI thread: one loop that runs dispatched work, posted continuations and timers.</summary>
sealed class UiLoop : SynchronizationContext, IDispatcherProvider, IDispatcher
{
	readonly Thread thread = Thread.CurrentThread;
	readonly List<(DateTime Due, long Seq, Action Act)> queue = new();
	long seq;
	int operations;

	/// <summary>Async void methods (the app's event handlers) that started here and have not finished.</summary>
	public int Operations => Volatile.Read(ref operations);
	public override void OperationStarted() => Interlocked.Increment(ref operations);
	public override void OperationCompleted() => Interlocked.Decrement(ref operations);
	public override SynchronizationContext CreateCopy() => this;
	public override void Post(SendOrPostCallback d, object state) => Enqueue(TimeSpan.Zero, () => d(state));
	public override void Send(SendOrPostCallback d, object state)
	{
		if (!IsDispatchRequired) { d(state); return; }
		using var done = new ManualResetEventSlim();
		Enqueue(TimeSpan.Zero, () => { try { d(state); } finally { done.Set(); } });
		done.Wait();
	}

	public IDispatcher GetForCurrentThread() => this;
	public bool IsDispatchRequired => Thread.CurrentThread != thread;
	public bool Dispatch(Action action) { Enqueue(TimeSpan.Zero, action); return true; }
	public bool DispatchDelayed(TimeSpan delay, Action action) { Enqueue(delay, action); return true; }
	public IDispatcherTimer CreateTimer() => new UiTimer(this);

	void Enqueue(TimeSpan delay, Action action)
	{
		lock (queue) { queue.Add((DateTime.UtcNow + delay, seq++, action)); Monitor.PulseAll(queue); }
	}

	/// <summary>Time until the next queued item is due (null: nothing queued).</summary>
	public TimeSpan? NextDue { get { lock (queue) return queue.Count == 0 ? null : queue.Min(i => i.Due) - DateTime.UtcNow; } }

	/// <summary>Runs the first due item, or waits at most <paramref name="max"/> for one; true if it ran one.</summary>
	public bool RunOne(TimeSpan max)
	{
		Action action;
		lock (queue)
		{
			var now = DateTime.UtcNow;
			int best = -1;
			for (int i = 0; i < queue.Count; i++)
				if (queue[i].Due <= now && (best < 0 || (queue[i].Due, queue[i].Seq).CompareTo((queue[best].Due, queue[best].Seq)) < 0)) best = i;
			if (best < 0)
			{
				var wait = queue.Count == 0 ? max : queue.Min(i => i.Due) - now;
				Monitor.Wait(queue, wait < max ? wait : max);
				return false;
			}
			action = queue[best].Act;
			queue.RemoveAt(best);
		}
		try { action(); }
		catch (Exception e) { Program.Fault(e, "fault"); }
		return true;
	}
}

/// <summary>Counts the HTTP requests in flight (the runtime's System.Net.Http events).</summary>
sealed class HttpWatch : EventListener
{
	static int inFlight;
	public static int InFlight => Volatile.Read(ref inFlight);
	protected override void OnEventSourceCreated(EventSource source)
	{
		if (source.Name == "System.Net.Http") EnableEvents(source, EventLevel.Informational);
	}
	protected override void OnEventWritten(EventWrittenEventArgs e)
	{
		if (e.EventName == "RequestStart") Interlocked.Increment(ref inFlight);
		else if (e.EventName == "RequestStop") Interlocked.Decrement(ref inFlight);
	}
}

sealed class UiTimer(UiLoop loop) : IDispatcherTimer
{
	int generation;
	public TimeSpan Interval { get; set; }
	public bool IsRepeating { get; set; } = true;
	public bool IsRunning { get; private set; }
	public event EventHandler Tick;
	public void Start() { if (!IsRunning) { IsRunning = true; Schedule(++generation); } }
	public void Stop() { IsRunning = false; generation++; }
	void Schedule(int g) => loop.DispatchDelayed(Interval, () =>
	{
		if (g != generation || !IsRunning) return;
		if (!IsRepeating) IsRunning = false;
		Tick?.Invoke(this, EventArgs.Empty);
		if (IsRunning && g == generation) Schedule(g);
	});
}

/// <summary>Preferences kept in a JSON file beside the app's database, as a phone keeps them across starts.</summary>
sealed class FilePreferences : IPreferences
{
	readonly string path;
	readonly Dictionary<string, string> values;
	public FilePreferences(string path)
	{
		this.path = path;
		values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new();
	}
	static string Key(string key, string shared) => shared == null ? key : shared + "/" + key;
	public bool ContainsKey(string key, string sharedName) { lock (values) return values.ContainsKey(Key(key, sharedName)); }
	public void Remove(string key, string sharedName) { lock (values) { values.Remove(Key(key, sharedName)); Save(); } }
	public void Clear(string sharedName)
	{
		lock (values)
		{
			foreach (var k in values.Keys.Where(k => sharedName == null ? !k.Contains('/') : k.StartsWith(sharedName + "/")).ToList()) values.Remove(k);
			Save();
		}
	}
	public void Set<T>(string key, T value, string sharedName)
	{
		lock (values)
		{
			if (value == null) values.Remove(Key(key, sharedName));
			else values[Key(key, sharedName)] = value switch
			{
				DateTime d => d.ToString("O"),
				DateTimeOffset o => o.ToString("O"),
				IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
				_ => value.ToString(),
			};
			Save();
		}
	}
	public T Get<T>(string key, T defaultValue, string sharedName)
	{
		string v;
		lock (values) if (!values.TryGetValue(Key(key, sharedName), out v)) return defaultValue;
		try
		{
			var t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			return (T)(t == typeof(DateTime) ? DateTime.Parse(v, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
				: t == typeof(DateTimeOffset) ? DateTimeOffset.Parse(v, CultureInfo.InvariantCulture)
				: Convert.ChangeType(v, t, CultureInfo.InvariantCulture));
		}
		catch (FormatException) { return defaultValue; }
	}
	void Save() => File.WriteAllText(path, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
}

sealed class InternetConnectivity : IConnectivity
{
	public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };
	public NetworkAccess NetworkAccess => NetworkAccess.Internet;
	public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
}

/// <summary>Android's sizes for the named font sizes.</summary>
sealed class NamedSizes : IFontNamedSizeService
{
	public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
	{
		NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
		NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Title => 24,
		NamedSize.Subtitle => 16, _ => 14,
	};
}

sealed class ConsoleToast : IToast
{
	public void Show(string message) => Console.WriteLine($"  (toast) {message}");
}

/// <summary>The Application's handler: no native view, only the MauiContext that animations need.</summary>
sealed class AppHandler() : ElementHandler<IApplication, object>(new PropertyMapper<IApplication, AppHandler>())
{
	protected override object CreatePlatformElement() => new object();
}

/// <summary>Stands in for the Window's alert manager: keeps each alert, action sheet or prompt until answered.</summary>
public class AlertCatcher : DispatchProxy
{
	static readonly List<object> open = new();
	public static object Open { get { lock (open) return open.FirstOrDefault(); } }

	protected override object Invoke(MethodInfo method, object[] args)
	{
		if (method.Name is "RequestAlert" or "RequestActionSheet" or "RequestPrompt") lock (open) open.Add(args[1]);
		return null;
	}

	public static void Answer(string text)
	{
		bool Is(string button) => button != null && string.Equals(button.Trim(), text, StringComparison.OrdinalIgnoreCase);
		switch (Open)
		{
			case null: Console.WriteLine("  (no alert is open)"); return;
			case AlertArguments a when Is(a.Accept) || Is(a.Cancel): Close(); a.SetResult(Is(a.Accept)); return;
			case ActionSheetArguments s when new[] { s.Cancel, s.Destruction }.Concat(s.Buttons ?? []).FirstOrDefault(Is) is string b:
				Close(); s.SetResult(b); return;
			case PromptArguments p: Close(); p.SetResult(text); return;
			default: Console.WriteLine($"  (the alert has no button \"{text}\")"); return;
		}
	}

	/// <summary>Dismisses the open alert as the back button does; false if none is open.</summary>
	public static bool Cancel()
	{
		var a = Open;
		if (a == null) return false;
		Close();
		if (a is AlertArguments x) x.SetResult(false);
		if (a is ActionSheetArguments s) s.SetResult(s.Cancel);
		if (a is PromptArguments p) p.SetResult(null);
		return true;
	}

	static void Close() { lock (open) open.RemoveAt(0); }
}
