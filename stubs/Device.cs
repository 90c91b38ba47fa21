// Stand-in for the phone's system services that the app calls: message dialogs (Windows.UI.Popups),
// Live Tiles (Windows.UI.StartScreen, pinned into tiles.json), the display and status bar, the
// hardware back button, the launcher, network information and the package's identity
// (../shared/PLATFORM.md). Namespaces that the app names in a `using` but takes nothing from hold
// one internal marker type each, since an empty namespace is not seen from another assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using Windows.UI.Xaml;

namespace Windows.UI.Popups
{
    public delegate void UICommandInvokedHandler(IUICommand command);

    public interface IUICommand
    {
        string Label { get; }
        UICommandInvokedHandler Invoked { get; }
    }

    public sealed class UICommand : IUICommand
    {
        public UICommand(string label) { Label = label; }
        public UICommand(string label, UICommandInvokedHandler action) { Label = label; Invoked = action; }
        public string Label { get; set; }
        public UICommandInvokedHandler Invoked { get; set; }
    }

    public sealed class MessageDialog
    {
        static readonly IUICommand Close = new UICommand("Close");
        TaskCompletionSource<IUICommand> _answer;

        public MessageDialog(string content, string title) { Content = content; Title = title; }

        public string Content { get; set; }
        public string Title { get; set; }
        public IList<IUICommand> Commands { get; } = new List<IUICommand>();
        public uint DefaultCommandIndex { get; set; }
        public uint CancelCommandIndex { get; set; } = uint.MaxValue;

        /// <summary>The commands, or one Close when none was added.</summary>
        internal IList<IUICommand> ShownCommands => Commands.Count > 0 ? Commands : new[] { Close };

        /// <summary>Opens the dialog on the phone; ends with the command that closes it.</summary>
        public Task<IUICommand> ShowAsync()
        {
            _answer = new TaskCompletionSource<IUICommand>(TaskCreationOptions.RunContinuationsAsynchronously);
            StandInPhone.Open(this);
            return _answer.Task;
        }

        /// <summary>Closes the dialog, runs the command's Invoked handler and returns the command.</summary>
        internal void Answer(IUICommand command)
        {
            StandInPhone.Close(this);
            command?.Invoked?.Invoke(command);
            _answer.SetResult(command);
        }
    }
}

namespace Windows.UI.StartScreen
{
    public enum TileSize { Square150x150 = 3 }

    public sealed class SecondaryTileVisualElements
    {
        public bool ShowNameOnSquare150x150Logo { get; set; }
        public Uri Square150x150Logo { get; set; }
    }

    public sealed class SecondaryTile
    {
        record Saved(string Id, string Name, string Arguments, string Logo);

        static string TilesFile => StandInPhone.File("tiles.json");

        public SecondaryTile(string tileId, string displayName, string arguments, Uri square150x150Logo, TileSize desiredSize)
        {
            TileId = tileId;
            DisplayName = displayName;
            Arguments = arguments;
            VisualElements.Square150x150Logo = square150x150Logo;
        }

        public string TileId { get; set; }
        public string DisplayName { get; set; }
        public string Arguments { get; set; }
        public SecondaryTileVisualElements VisualElements { get; } = new SecondaryTileVisualElements();

        /// <summary>Pins the tile into tiles.json.</summary>
        public Task<bool> RequestCreateAsync()
        {
            // The tile is pinned at once and the result is always true, while on the phone the
            // system first asks the user to confirm the pin.
            var tiles = Pinned();
            tiles.Add(this);
            File.WriteAllText(TilesFile, JsonSerializer.Serialize(tiles.Select(t => new Saved(t.TileId, t.DisplayName, t.Arguments, t.VisualElements.Square150x150Logo.ToString()))));
            Console.WriteLine("phone: pinned tile \"" + DisplayName + "\"");
            return Task.FromResult(true);
        }

        public static Task<IReadOnlyList<SecondaryTile>> FindAllAsync() => Task.FromResult<IReadOnlyList<SecondaryTile>>(Pinned());

        internal static List<SecondaryTile> Pinned() => !File.Exists(TilesFile) ? new List<SecondaryTile>()
            : JsonSerializer.Deserialize<List<Saved>>(File.ReadAllText(TilesFile)).Select(t => new SecondaryTile(t.Id, t.Name, t.Arguments, new Uri(t.Logo), TileSize.Square150x150)).ToList();
    }
}

namespace Windows.Graphics.Display
{
    [Flags]
    public enum DisplayOrientations { Landscape = 1, Portrait = 2 }

    public sealed class DisplayInformation
    {
        static DisplayOrientations _autoRotationPreferences;

        public static DisplayInformation GetForCurrentView() => new DisplayInformation();

        /// <summary>The stand-in phone's screen is 1080x1920 pixels for 450x800 view pixels.</summary>
        public double RawPixelsPerViewPixel => 2.4;

        /// <summary>Landscape turns the screen to 800x450; a change re-sizes the page shown.</summary>
        public static DisplayOrientations AutoRotationPreferences
        {
            get => _autoRotationPreferences;
            set { _autoRotationPreferences = value; StandInPhone.Resize(); }
        }
    }
}

namespace Windows.UI.ViewManagement
{
    public enum ApplicationViewBoundsMode { UseCoreWindow = 1 }

    public sealed class StatusBar
    {
        public static StatusBar GetForCurrentView() => new StatusBar();

        public Task HideAsync()
        {
            StandInPhone.StatusBarHidden = true;
            return Task.CompletedTask;
        }
    }

    public sealed class ApplicationView
    {
        static readonly ApplicationView View = new ApplicationView();
        ApplicationViewBoundsMode _boundsMode;

        public static ApplicationView GetForCurrentView() => View;

        public bool SuppressSystemOverlays { get; set; }

        public bool SetDesiredBoundsMode(ApplicationViewBoundsMode boundsMode)
        {
            _boundsMode = boundsMode;
            return true;
        }
    }
}

namespace Windows.System.Display
{
    /// <summary>Keeps the screen awake while a request is active; the phone's header shows it.</summary>
    public sealed class DisplayRequest
    {
        /// <summary>
        /// Only a counter is kept, so a release without an active request takes it below zero,
        /// where UWP's RequestRelease throws.
        /// </summary>
        public void RequestActive() => StandInPhone.AwakeRequests++;
        public void RequestRelease() => StandInPhone.AwakeRequests--;
    }
}

namespace Windows.Phone.UI.Input
{
    public sealed class BackPressedEventArgs
    {
        public bool Handled { get; set; }
    }

    public static class HardwareButtons
    {
        public static event EventHandler<BackPressedEventArgs> BackPressed;
        internal static void RaiseBackPressed(BackPressedEventArgs args) => BackPressed?.Invoke(null, args);
    }
}

namespace Windows.System
{
    public static class Launcher
    {
        public static Task<bool> LaunchUriAsync(Uri uri)
        {
            // The URI is only printed and success is reported, while UWP hands it to the app
            // registered for its scheme.
            Console.WriteLine("phone: open " + uri);
            return Task.FromResult(true);
        }
    }
}

namespace Windows.Networking.Connectivity
{
    public enum NetworkConnectivityLevel { InternetAccess = 3 }

    public static class NetworkInformation
    {
        /// <summary>A profile while this machine has a network, else null.</summary>
        public static ConnectionProfile GetInternetConnectionProfile() =>
            global::System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? new ConnectionProfile() : null;
    }

    public sealed class ConnectionProfile
    {
        /// <summary>
        /// Any profile reports InternetAccess, while UWP reports the connection's measured level.
        /// </summary>
        public NetworkConnectivityLevel GetNetworkConnectivityLevel() => NetworkConnectivityLevel.InternetAccess;
    }
}

namespace Windows.ApplicationModel
{
    public record struct PackageVersion(ushort Major, ushort Minor, ushort Build, ushort Revision);

    public sealed class PackageId
    {
        internal PackageId(PackageVersion version) { Version = version; }
        public PackageVersion Version { get; }
    }

    public sealed class Package
    {
        public static Package Current { get; } = new Package();

        /// <summary>The Identity of Package.appxmanifest in the app's folder.</summary>
        public PackageId Id { get; } = new PackageId(ReadVersion());

        static PackageVersion ReadVersion()
        {
            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Package.appxmanifest"));
            var version = Version.Parse((string)manifest.Root.Elements().First(e => e.Name.LocalName == "Identity").Attribute("Version"));
            return new PackageVersion((ushort)version.Major, (ushort)version.Minor, (ushort)version.Build, (ushort)version.Revision);
        }
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime { static class NamespaceMarker { } }
namespace Windows.Media.Capture { static class NamespaceMarker { } }
namespace Windows.UI.Xaml.Data { static class NamespaceMarker { } }
namespace Windows.UI.Xaml.Input { static class NamespaceMarker { } }
