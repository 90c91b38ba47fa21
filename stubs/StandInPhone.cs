// Stand-in for the phone's system (../shared/PLATFORM.md): starts the app with the launch arguments,
// runs its one UI thread, prints the screen after each command read from standard input, and answers
// taps, typing, the back button, dialogs, the file picker and pinned Live Tiles.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Windows.ApplicationModel.Activation;
using Windows.Graphics.Display;
using Windows.Phone.UI.Input;
using Windows.Storage;
using Windows.UI.Popups;
using Windows.UI.StartScreen;
using Windows.UI.Text;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media.Imaging;

namespace Windows.UI.Xaml
{
    static class StandInPhone
    {
        static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
        static readonly List<object> Dialogs = new List<object>();
        static readonly List<object> Actionable = new List<object>();
        static int _operations;
        static FrameworkElement _shown;

        internal static bool PickerOpen, StatusBarHidden;
        internal static int AwakeRequests;

        /// <summary>The phone's state folder: PHONE_DIR, else "phone" in the current folder.</summary>
        static string Dir => Directory.CreateDirectory(Environment.GetEnvironmentVariable("PHONE_DIR") is { Length: > 0 } dir ? dir : "phone").FullName;
        internal static string File(string name) => Path.Combine(Dir, name);
        internal static string Folder(string name) => Directory.CreateDirectory(File(name)).FullName;

        /// <summary>
        /// Orientation here follows only the app's AutoRotationPreferences, and only an exact
        /// Landscape counts, whereas a phone turns with how it is held, within the preferred
        /// orientations.
        /// </summary>
        internal static bool Landscape => DisplayInformation.AutoRotationPreferences == DisplayOrientations.Landscape;

        sealed class UiThread : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Work.Add(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override void OperationStarted() => Interlocked.Increment(ref _operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref _operations);
            public override SynchronizationContext CreateCopy() => this;
        }

        internal static void Post(Action work) => Work.Add(work);

        internal static void Run(ApplicationInitializationCallback callback)
        {
            SynchronizationContext.SetSynchronizationContext(new UiThread());
            callback(new ApplicationInitializationCallbackParams());
            Launch(string.Join(" ", Environment.GetCommandLineArgs().Skip(1)));
            // Commands are read one at a time on this single thread, and queued work and
            // continuations run only in Settle between commands, whereas a phone's UI thread keeps
            // running on its own.
            for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
            {
                Guard(() => Command(line.Trim()));
                Settle();
            }
        }

        static void Launch(string arguments)
        {
            Guard(() => Application.Current.OnLaunched(new LaunchActivatedEventArgs(arguments)));
            Settle();
        }

        /// <summary>An exception that escapes app code raises UnhandledException; unhandled, it ends the app.</summary>
        static void Guard(Action work)
        {
            try { work(); }
            catch (Exception e) when (Application.Current.Handle(e)) { }
            catch (Exception e)
            {
                Console.WriteLine("phone: the app ended on an unhandled exception: " + e.Message);
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Runs queued work until none is left and every running async void method has ended or
        /// waits on an open dialog or picker; then prints the screen.
        /// </summary>
        static void Settle()
        {
            // Work.Take blocks only while more operations are outstanding than open dialogs plus
            // the picker, each of which is counted as holding one waiting async method. Example:
            // with one MessageDialog open and one async void awaiting it, 1 > 1 is false, so the
            // loop stops and the screen prints.
            while (true)
            {
                if (Work.TryTake(out var work))
                    Guard(work);
                else if (Volatile.Read(ref _operations) > Dialogs.Count + (PickerOpen ? 1 : 0))
                    Guard(Work.Take());
                else
                    break;
            }
            Print();
        }

        /// <summary>Shows the page that the window holds: Unloaded of the old, Loaded of the new, then its size.</summary>
        internal static void Show()
        {
            var content = Window.Current.Content;
            var page = content is Frame frame ? frame.Content as FrameworkElement : content as FrameworkElement;
            if (page == _shown)
                return;
            var old = _shown;
            _shown = page;
            if (old != null)
                Post(() => old.RaiseLoaded(false));
            if (page != null)
                Post(() => page.RaiseLoaded(true));
            Post(Resize);
        }

        internal static void Resize()
        {
            var bounds = Window.Current.Bounds;
            _shown?.Resize(bounds.Width, bounds.Height);
            ((_shown as UserControl)?.Content as FrameworkElement)?.Resize(bounds.Width, bounds.Height);
        }

        internal static void Open(object dialog) => Dialogs.Add(dialog);
        internal static bool Close(object dialog) => Dialogs.Remove(dialog);

        static void Print()
        {
            Actionable.Clear();
            var dialog = Dialogs.LastOrDefault();
            var bounds = Window.Current.Bounds;
            var title = dialog switch
            {
                MessageDialog message => "dialog " + message.Title,
                ContentDialog content => "dialog " + content.Title,
                _ => _shown?.GetType().Name
            };
            Console.WriteLine("== " + title + " · " + (Landscape ? "landscape " : "portrait ") + bounds.Width + "x" + bounds.Height
                + (StatusBarHidden ? " · status bar hidden" : "") + (AwakeRequests > 0 ? " · kept awake" : "") + " ==");
            if (dialog is MessageDialog messageDialog)
            {
                Console.WriteLine(messageDialog.Content);
                foreach (var command in messageDialog.ShownCommands)
                    Line(0, command, "Button", null, Quote(command.Label));
            }
            else if (dialog is ContentDialog contentDialog)
            {
                Element(contentDialog.Content, 0);
                if (contentDialog.PrimaryButtonText != "")
                    Line(0, ContentDialogResult.Primary, "Button", null, Quote(contentDialog.PrimaryButtonText));
                if (contentDialog.SecondaryButtonText != "")
                    Line(0, ContentDialogResult.Secondary, "Button", null, Quote(contentDialog.SecondaryButtonText));
            }
            else
                Element((_shown as UserControl)?.Content, 0);
        }

        static void Element(object item, int depth)
        {
            if (item is string text)
                Line(depth, null, "", null, Quote(text));
            if (item is not UIElement element || element.Visibility == Visibility.Collapsed)
                return;
            bool acts = element is ButtonBase || element is TextBox || element is RangeBase || element is ComboBox;
            Line(depth, acts ? element : null, element.GetType().Name, (element as FrameworkElement)?.Name, State(element));
            IEnumerable<object> children = element switch
            {
                Panel panel => panel.Children,
                ItemsControl items => items.Items,
                ContentControl control when control.Content is UIElement => new[] { control.Content },
                UserControl control => new object[] { control.Content },
                _ => Array.Empty<object>()
            };
            foreach (var child in children)
                Element(child, depth + 1);
        }

        static void Line(int depth, object actionable, string type, string name, string state)
        {
            if (actionable != null)
                Actionable.Add(actionable);
            var number = actionable != null ? "[" + Actionable.Count + "]" : "";
            Console.WriteLine(new string(' ', depth * 2) + string.Join(" ", new[] { number, type, name, state }.Where(part => !string.IsNullOrEmpty(part))));
        }

        static string Quote(string text) => "\"" + (text ?? "").Replace("\r", "").Replace("\n", "\\n") + "\"";

        static string State(UIElement element) => element switch
        {
            TextBlock block => Quote(block.Inlines.Count == 0 ? block.Text
                : string.Concat(block.Inlines.OfType<Run>().Select(run => run.FontWeight == FontWeights.Bold ? "*" + run.Text + "*" : run.Text))),
            TextBox box => box.Text == "" && box.PlaceholderText != "" ? "[" + box.PlaceholderText + "]" : Quote(box.Text),
            ToggleButton toggle => (toggle.IsChecked == true ? "[x]" : "[ ]") + (toggle.Content is string label ? " " + Quote(label) : ""),
            RangeBase range => range.Value.ToString(CultureInfo.InvariantCulture),
            ComboBox combo => (combo.SelectedItem as ContentControl)?.Content is string selected ? Quote(selected) : "",
            Image image => (image.Source as BitmapImage)?.UriSource?.ToString() ?? "",
            ContentControl control when control.Content is string content => Quote(content),
            _ => ""
        };

        static void Command(string line)
        {
            var words = line.Split(' ', 3);
            var n = words.Length > 1 && int.TryParse(words[1], out var number) ? number : 0;
            var target = n >= 1 && n <= Actionable.Count ? Actionable[n - 1] : null;
            var rest = words.Length > 2 ? words[2] : "";
            var tiles = words[0].StartsWith("tile") ? SecondaryTile.Pinned() : null;
            switch (words[0])
            {
                case "tap" when target is ToggleButton toggle:
                    toggle.IsChecked = toggle.IsChecked != true;
                    toggle.RaiseClick();
                    break;
                case "tap" when target is ButtonBase button:
                    button.RaiseClick();
                    break;
                case "tap" when target is IUICommand command:
                    ((MessageDialog)Dialogs.Last()).Answer(command);
                    break;
                case "tap" when target is ContentDialogResult result:
                    ((ContentDialog)Dialogs.Last()).Close(result);
                    break;
                // Typing sets the whole text in one assignment, not one character at a time as a
                // phone keyboard does.
                case "type" when target is TextBox box:
                    box.Text = rest;
                    break;
                case "slide" when target is RangeBase range && double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var value):
                    range.Value = value;
                    break;
                case "choose" when target is ComboBox combo && int.TryParse(rest, out var k) && k >= 1 && k <= combo.Items.Count:
                    combo.SelectedItem = combo.Items[k - 1];
                    break;
                case "back":
                    Back();
                    break;
                case "pick" when PickerOpen:
                    PickerOpen = false;
                    var picked = new List<StorageFile>();
                    if (line.Length > 5)
                        picked.Add(new StorageFile(Path.Combine(KnownFolders.PicturesLibrary.Path, line.Substring(5))));
                    Application.Current.OnActivated(new FileOpenPickerContinuationEventArgs(picked));
                    break;
                case "tiles":
                    for (int i = 0; i < tiles.Count; i++)
                        Console.WriteLine("phone: tile " + (i + 1) + " " + Quote(tiles[i].DisplayName) + " " + tiles[i].Arguments + " " + tiles[i].VisualElements.Square150x150Logo);
                    if (tiles.Count == 0)
                        Console.WriteLine("phone: no pinned tiles");
                    break;
                case "tile" when n >= 1 && n <= tiles.Count:
                    Application.Current.OnLaunched(new LaunchActivatedEventArgs(tiles[n - 1].Arguments));
                    break;
                default:
                    Console.WriteLine("phone: cannot do \"" + line + "\" here");
                    break;
            }
        }

        /// <summary>The hardware back button: cancels an open dialog, else goes to the app, which closes unless handled.</summary>
        static void Back()
        {
            switch (Dialogs.LastOrDefault())
            {
                case MessageDialog message:
                    message.Answer(message.CancelCommandIndex < message.Commands.Count ? message.Commands[(int)message.CancelCommandIndex] : null);
                    return;
                case ContentDialog content:
                    content.Close(ContentDialogResult.None);
                    return;
            }
            var args = new BackPressedEventArgs();
            HardwareButtons.RaiseBackPressed(args);
            if (!args.Handled)
            {
                Console.WriteLine("phone: app closed");
                Environment.Exit(0);
            }
        }
    }
}
