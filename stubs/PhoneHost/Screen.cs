// Stands in for the phone's screen and touch: prints the app's current page as text, one element a line,
// and applies the commands (tap, type, pick, ...) to the page's elements as a finger would. No job logic.
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.Maui.Controls.Internals;

namespace PhoneHost;

static class Screen
{
	/// <summary>What a command can reach: an element, its x:Name and text; Row >= 0 is a row of the list El.</summary>
	record Item(Element El, string Name, string Text, int Row = -1);

	static List<Item> items = new();
	static List<string> lines = new();
	static int unnamed;
	static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> rowViews = new();

	public static void EnablePages(Element e)
	{
		if (e is Page p) p.IsPlatformEnabled = true;
		foreach (var c in ((IElementController)e).LogicalChildren) EnablePages(c);
	}

	public static void Print(Window w)
	{
		Build(w);
		foreach (var l in lines) Console.WriteLine(l);
	}

	/// <summary>The shown pages: the top modal (else the window's page), then down through flyout detail, navigation top and tab.</summary>
	static List<Page> Chain(Window w)
	{
		var chain = new List<Page>();
		for (Page p = w.Navigation.ModalStack.LastOrDefault() ?? w.Page; p != null;
			p = p switch { FlyoutPage f => f.Detail, NavigationPage n => n.CurrentPage, TabbedPage t => t.CurrentPage, Shell s => s.CurrentPage, _ => null })
			chain.Add(p);
		return chain;
	}

	static void Build(Window w)
	{
		items = new(); lines = new(); unnamed = 0;
		var chain = Chain(w);
		var page = chain.Last();
		var path = chain.SkipLast(1).Select(p => p is NavigationPage n ? $"navigation {n.Navigation.NavigationStack.Count} deep" : p.GetType().Name).ToList();
		if (w.Navigation.ModalStack.Count > 0) path.Insert(0, "modal");
		lines.Add($"── {page.GetType().Name} {Q(page.Title)}" + (path.Count > 0 ? $"  ({string.Join(" › ", path)})" : ""));
		foreach (var t in chain.SelectMany(p => p.ToolbarItems))
		{
			string name = t.StyleId ?? $"#{++unnamed}";
			Add(t, t.Text, $"  toolbar {name} {Q(t.Text)}" + (t.IsEnabled ? "" : " (disabled)"), name: name);
		}
		foreach (var t in chain.OfType<TabbedPage>())
			Add(t, null, "  tabs " + (t.StyleId ?? "tabs") + ": " + string.Join(" | ", t.Children.Select((c, i) => $"{i} {c.Title}" + (c == t.CurrentPage ? "*" : ""))), name: t.StyleId ?? "tabs");
		Walk(page, "  ", false, null);
		foreach (var f in chain.OfType<FlyoutPage>())
		{
			var menu = Descendants(f.Flyout).FirstOrDefault(e => e is ListView or ItemsView);
			lines.Add($"  ≡ flyout {f.Flyout.GetType().Name}" + (f.IsPresented ? " (open)" : "") + (menu != null ? "  (pick menu N)" : ""));
			Walk(f.Flyout, "    ", false, null);
			if (menu != null) Add(menu, null, null, name: "menu");
		}
		switch (AlertCatcher.Open)
		{
			case AlertArguments a: lines.Add($"  ! alert {Q(a.Title)}: {Q(a.Message)}  " + Buttons(a.Accept, a.Cancel)); break;
			case ActionSheetArguments s: lines.Add($"  ! action sheet {Q(s.Title)}: " + Buttons(s.Buttons.Append(s.Destruction).Append(s.Cancel).ToArray())); break;
			case PromptArguments p: lines.Add($"  ! prompt {Q(p.Title)}: {Q(p.Message)}  (answer TEXT)  " + Buttons(p.Accept, p.Cancel)); break;
		}
	}

	static string Buttons(params string[] b) => string.Join(" ", b.Where(x => !string.IsNullOrEmpty(x)).Select(x => $"[{x}]"));
	static string Q(string s) => string.IsNullOrEmpty(s) ? "" : "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "⏎") + "\"";
	static string OnOff(bool b) => b ? "on" : "off";
	static string Off(VisualElement v) => v.IsEnabled ? "" : " (disabled)";
	static void Add(Element el, string text, string line, int row = -1, string name = null)
	{
		items.Add(new Item(el, name ?? el.StyleId, text, row));
		if (line != null) lines.Add(Regex.Replace(line, @"""(?:[^""\\]|\\.)*""|(?<=\S)  +(?=\S)", m => m.Value.StartsWith('"') ? m.Value : " ").TrimEnd());
	}

	static IEnumerable<Element> Children(Element e) => e switch
	{
		ViewCell c => c.View == null ? [] : [c.View],
		ListView or ItemsView => [],
		_ => ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>(),
	};

	static bool Tappable(Element e) => e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

	/// <summary>Lists the visible elements under e; inside a list row (row != null) it collects short parts instead of lines.</summary>
	static void Walk(Element e, string indent, bool underTap, List<string> row)
	{
		if (e is VisualElement { IsVisible: false }) return;
		bool tap = Tappable(e);
		// Elements one can act on but that have no x:Name are numbered on the page: #1, #2, ...
		string name = e.StyleId ?? (row == null && (tap || e is InputView or Button or ImageButton or Picker or Switch or CheckBox
			or RadioButton or DatePicker or TimePicker or ListView or ItemsView) ? $"#{++unnamed}" : null), line = null, part = null, text = null;
		switch (e)
		{
			case Label l:
				text = l.Text ?? l.FormattedText?.ToString();
				part = string.IsNullOrWhiteSpace(text) ? null : text;
				if (name != null || (!underTap && part != null) || tap) line = $"label {name} {Q(text)}";
				break;
			case Entry or Editor or SearchBar:
				var input = (InputView)e;
				text = input.Text;
				string kind = e is Entry ? "entry" : e is Editor ? "editor" : "search";
				string hint = string.IsNullOrEmpty(input.Text) && !string.IsNullOrEmpty(input.Placeholder) ? $" (hint {Q(input.Placeholder)})" : "";
				bool secret = e is Entry { IsPassword: true };
				line = $"{kind} {name} = {Q(secret ? new string('•', input.Text?.Length ?? 0) : input.Text)}{hint}" + (secret ? " (password)" : "") + (input.IsReadOnly ? " (read-only)" : "") + Off(input);
				part = $"{kind} {Q(secret ? "•••" : input.Text)}";
				break;
			case Button b:
				string icon = string.IsNullOrEmpty(b.Text) && b.ImageSource is FileImageSource fi ? $"[{fi.File}]" : "";
				text = icon == "" ? b.Text : icon.Trim('[', ']');
				line = $"button {name} {Q(b.Text)}{icon}" + Off(b);
				part = $"[{b.Text}{icon}]";
				break;
			case ImageButton ib:
				text = (ib.Source as FileImageSource)?.File;
				line = $"button {name} [{(ib.Source as FileImageSource)?.File}]" + Off(ib);
				part = $"[{(ib.Source as FileImageSource)?.File}]";
				break;
			case Picker p:
				text = p.SelectedItem == null ? null : p.ItemDisplayBinding == null ? p.SelectedItem.ToString() : p.Items.ElementAtOrDefault(p.SelectedIndex);
				var options = p.Items.Take(12).Select((x, i) => $"{i} {x}").Append(p.Items.Count > 12 ? $"…{p.Items.Count} items" : null).Where(x => x != null);
				line = $"picker {name} {Q(p.Title)} = " + (p.SelectedIndex < 0 ? "(none)" : $"{p.SelectedIndex} {Q(text)}") + $"  [{string.Join(" | ", options)}]" + Off(p);
				part = $"picker {Q(text)}";
				break;
			case Switch s: line = $"switch {name} {OnOff(s.IsToggled)}" + Off(s); part = $"switch {OnOff(s.IsToggled)}"; break;
			case CheckBox c: line = $"checkbox {name} {OnOff(c.IsChecked)}" + Off(c); part = $"checkbox {OnOff(c.IsChecked)}"; break;
			case RadioButton r: text = r.Content?.ToString(); line = $"radio {name} {Q(text)} {OnOff(r.IsChecked)}"; part = $"radio {OnOff(r.IsChecked)}"; break;
			case DatePicker d: line = $"date {name} {d.Date:yyyy-MM-dd}" + Off(d); part = $"{d.Date:yyyy-MM-dd}"; break;
			case TimePicker t: line = $"time {name} {t.Time:hh\\:mm}" + Off(t); part = $"{t.Time:hh\\:mm}"; break;
			case ActivityIndicator a: if (a.IsRunning) line = $"busy {name} (running)"; break;
			case Image img: if (name != null || tap) line = $"image {name} [{(img.Source as FileImageSource)?.File}]"; break;
			case ListView or ItemsView:
				var rows = Rows(e).ToList();
				line = $"list {name} ({rows.Count} rows)";
				break;
			default:
				if (tap) { var texts = new List<string>(); foreach (var c in Children(e)) Walk(c, "", true, texts); text = string.Join(" · ", texts); line = $"{e.GetType().Name.ToLowerInvariant()} {name} {Q(text)}"; }
				break;
		}
		if (tap) { line = "tap " + line; part = part == null ? "(tap)" : part + " (tap)"; }
		if (row != null) { if (part != null) row.Add(part); Add(e, text, null); }
		else if (line != null) Add(e, text, indent + line, name: name);
		else if (name != null || text != null) Add(e, text, null);

		if (e is ListView or ItemsView)
		{
			object selected = e is ListView lv ? lv.SelectedItem : (e as SelectableItemsView)?.SelectedItem;
			foreach (var (i, item, root) in Rows(e))
			{
				var parts = new List<string>();
				Walk(root, "", false, parts);
				if (parts.Count == 0 && item != null) parts.Add(item.ToString());
				Add(e, null, $"{indent}  [{i}]{(item != null && Equals(item, selected) ? "*" : "")} {string.Join(" · ", parts)}", i, name);
			}
		}
		else if (row != null || !tap || line == null || e is Label)
			foreach (var c in Children(e)) Walk(c, indent, underTap || tap, row);
		else
			foreach (var c in Children(e)) Walk(c, indent + "  ", true, null);
	}

	/// <summary>A list's rows: ListView cells from its templated items, CollectionView rows made from the item template.</summary>
	static IEnumerable<(int, object, Element)> Rows(Element list)
	{
		if (list is ListView lv)
		{
			var cells = lv.TemplatedItems;
			for (int i = 0; i < cells.Count; i++) { var cell = cells[i]; yield return (i, cell.BindingContext, cell); }
		}
		else if (list is ItemsView iv && iv.ItemsSource != null)
		{
			var views = rowViews.GetOrCreateValue(iv);
			int i = 0;
			foreach (var item in iv.ItemsSource)
			{
				if (item == null || !views.TryGetValue(item, out var v))
				{
					var template = iv.ItemTemplate is DataTemplateSelector sel ? sel.SelectTemplate(item, iv) : iv.ItemTemplate;
					v = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
					v.BindingContext = item;
					v.Parent = iv;
					if (item != null) views[item] = v;
				}
				yield return (i++, item, v);
			}
		}
	}

	/// <summary>Finds a command's target: NAME[ROW], x:Name or #N, else shown text (whole, then part; what fits the command first).</summary>
	static Item Find(string target, Func<Element, bool> fits)
	{
		Build(Program.Window);
		var m = Regex.Match(target, @"^(.+)\[(\d+)\]$");
		bool Whole(Item i) => string.Equals(i.Text?.Trim(), target, StringComparison.OrdinalIgnoreCase);
		bool Part(Item i) => i.Text?.Contains(target, StringComparison.OrdinalIgnoreCase) == true;
		var shown = items.Where(i => i.Row < 0).ToList();
		Item found = m.Success
			? items.FirstOrDefault(i => i.Row == int.Parse(m.Groups[2].Value) && i.Name == m.Groups[1].Value)
			: shown.FirstOrDefault(i => i.Name == target)
			  ?? shown.FirstOrDefault(i => string.Equals(i.Name, target, StringComparison.OrdinalIgnoreCase))
			  ?? shown.FirstOrDefault(i => Whole(i) && fits(i.El)) ?? shown.FirstOrDefault(i => Part(i) && fits(i.El))
			  ?? shown.FirstOrDefault(Whole) ?? shown.FirstOrDefault(Part);
		if (found == null) Console.WriteLine($"  (nothing called \"{target}\" on the screen)");
		return found;
	}

	/// <summary>In a list row, the nth element (1 the first) the command can act on.</summary>
	static Element InRow(Item it, Func<Element, bool> fits, int nth = 1)
	{
		var (_, _, root) = Rows(it.El).ElementAt(it.Row);
		return Descendants(root).Where(fits).ElementAtOrDefault(nth - 1);
	}

	static IEnumerable<Element> Descendants(Element e) =>
		new[] { e }.Concat(Children(e).Where(c => c is not VisualElement { IsVisible: false }).SelectMany(Descendants));

	static void Act(string target, Func<Element, bool> fits, Action<Element> act, string what, int nth = 1)
	{
		var it = Find(target, fits);
		if (it == null) return;
		var el = it.Row >= 0 ? InRow(it, fits, nth) : it.El;
		if (el == null || !fits(el)) { Console.WriteLine($"  (\"{target}\" cannot {what})"); return; }
		if (el is VisualElement { IsEnabled: false } && el is not Label) { Console.WriteLine($"  (\"{target}\" is disabled)"); return; }
		act(el);
	}

	static readonly MethodInfo sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance);

	public static void Tap(string target)
	{
		static bool Fits(Element e) => e is Button or ImageButton or ToolbarItem || Tappable(e);
		static Element Up(Element e) { while (e != null && !Fits(e) && e is not Page) e = e.Parent; return e; } // a label in a tappable tile
		var it = Find(target, e => Fits(Up(e)));
		if (it == null) return;
		if (it.Row >= 0 && InRow(it, Fits) == null) { Pick(target[..target.LastIndexOf('[')], it.Row); return; }
		var el = Up(it.Row >= 0 ? InRow(it, Fits) : it.El);
		if (el is VisualElement { IsEnabled: false } || el is MenuItem { IsEnabled: false }) { Console.WriteLine($"  (\"{target}\" is disabled)"); return; }
		switch (el)
		{
			case Button b: b.SendClicked(); break;
			case ImageButton ib: ib.SendClicked(); break;
			case ToolbarItem t: ((IMenuItemController)t).Activate(); break;
			case View v when Tappable(v):
				// Every TapGestureRecognizer on the view fires once, whatever its
				// NumberOfTapsRequired, and with no position, so GetPosition on the event gives
				// null. A finger on a device fires only the recognizers whose tap count it
				// matches, and reports where it touched.
				foreach (var g in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) sendTapped.Invoke(g, new object[] { v, null });
				break;
			default: Console.WriteLine($"  (\"{target}\" is not tappable)"); break;
		}
	}

	/// <summary>
	/// The whole text is set in one assignment, so TextChanged fires once and no Focused or
	/// Unfocused event is raised. Typing on a device focuses the input and changes its text one
	/// character at a time.
	/// </summary>
	public static void Type(string target, string text) =>
		Act(target, e => e is InputView, e => ((InputView)e).Text = text, "take text");

	public static void Done(string target) => Act(target, e => e is Entry or Editor or SearchBar, e =>
	{
		if (e is Entry en) en.SendCompleted();
		else if (e is Editor ed) ed.SendCompleted();
		else ((SearchBar)e).OnSearchButtonPressed();
	}, "be completed");

	public static void Toggle(string target, int nth = 1) => Act(target, e => e is Switch or CheckBox or RadioButton, e =>
	{
		if (e is Switch s) s.IsToggled = !s.IsToggled;
		else if (e is CheckBox c) c.IsChecked = !c.IsChecked;
		else ((RadioButton)e).IsChecked = true;
	}, "be toggled", nth);

	public static void SetDate(string target, DateTime date) => Act(target, e => e is DatePicker, e => ((DatePicker)e).Date = date, "take a date");
	public static void SetTime(string target, TimeSpan time) => Act(target, e => e is TimePicker, e => ((TimePicker)e).Time = time, "take a time");

	public static void Pick(string target, int index)
	{
		var it = Find(target, e => e is Picker or TabbedPage or ListView or ItemsView);
		if (it == null) return;
		var el = it.El;
		int count = el switch { Picker p => p.Items.Count, TabbedPage t => t.Children.Count, ListView or ItemsView => Rows(el).Count(), _ => -1 };
		if (count < 0) { Console.WriteLine($"  (\"{target}\" is not a picker, list or tabs)"); return; }
		if (index < 0 || index >= count) { Console.WriteLine($"  (\"{target}\" has no item {index}; it has {count})"); return; }
		switch (el)
		{
			case Picker p: p.SelectedIndex = index; break;
			case TabbedPage t: t.CurrentPage = t.Children[index]; break;
			case ListView lv:
				// A flyout's row is tapped with the flyout open: a person opens it first.
				for (Element e = lv; e?.Parent != null; e = e.Parent)
					if (e.Parent is FlyoutPage f && f.Flyout == e) f.IsPresented = true;
				lv.NotifyRowTapped(index, null);
				break;
			case SelectableItemsView sv:
				var item = Rows(sv).ElementAt(index).Item2;
				if (sv.SelectionMode == SelectionMode.Multiple) { if (!sv.SelectedItems.Remove(item)) sv.SelectedItems.Add(item); }
				else sv.SelectedItem = item;
				break;
			default: Console.WriteLine($"  (\"{target}\" rows cannot be selected)"); break;
		}
	}
}
