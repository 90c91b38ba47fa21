/*
 * Checks MainPage's commands: About and its buttons, the confirmed cache reset, and the update
 * check with no connection or an unreachable server. It also checks how an exception that escapes
 * the app is reported before the app ends.
 */
namespace Program.Tests;

public class MainPageCommandTests
{
    [Fact]
    public void AboutShowsTheManifestVersionOpensTheLinkAndTheFirstRunGuide()
    {
        // In About, [1] opens the link, whose phone line ends screens[2], and [2] opens the
        // first-run guide.
        var screens = new Phone().Start("tap 1\ntap 1\ntap 1\ntap 2\n");
        Assert.StartsWith("== dialog About XashWP", screens[2]);
        Assert.Matches("TextBlock \"Version information:\\\\nXashWP \\(BETA\\) \\w+ build 0, Xash3D v0.20.0. Full version number: 0.20.0.0\"", screens[2]);
        Assert.EndsWith("phone: open https://solnedor.example/xashwp", screens[2]);
        Assert.StartsWith("== FirstRun", screens[4]);
        Assert.Contains("TextBlock titleText \"Welcome!\"", screens[4]);
    }

    [Fact]
    public void ResetCacheAsksThenDeletesOnlyTheCaches()
    {
        var phone = new Phone();
        string[] caches = ["local/xashfs_cache.txt", "local/xashfs_prefetch.txt", "Pictures/xash/valve/shadercache/a.bin", "Pictures/xash/mod/shadercache/b.bin"];
        string[] kept = ["local/settings.cfg", "Pictures/xash/valve/config.cfg"];
        foreach (var file in caches.Concat(kept))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(phone.PathOf(file))!);
            File.WriteAllText(phone.PathOf(file), "x");
        }
        // Reset at [7] and answer No, then reset again and press back to cancel; neither removes a
        // file.
        var screens = phone.Start("tap 1\ntap 7\ntap 2\ntap 7\nback\n");
        Assert.Contains("Are you sure you want to reset cache?\n[1] Button \"Yes\"\n[2] Button \"No\"", screens[2]);
        Assert.All(caches.Concat(kept), file => Assert.True(File.Exists(phone.PathOf(file))));

        // Yes deletes both xashfs lists and each game folder's shadercache folder, and it reports
        // Cache reset even when nothing is left.
        screens = phone.Start("tap 7\ntap 1\ntap 1\ntap 7\ntap 1\n");
        Assert.Contains("\nCache reset\n", screens[2]);
        Assert.All(caches, file => Assert.False(File.Exists(phone.PathOf(file))));
        Assert.False(Directory.Exists(phone.PathOf("Pictures/xash/valve/shadercache")));
        Assert.All(kept, file => Assert.True(File.Exists(phone.PathOf(file))));
        Assert.Contains("\nCache reset\n", screens[5]);
    }

    [Fact]
    public void UpdateCheckRunsWhenTickedAndOnceAtStart()
    {
        var phone = new Phone();
        // Ticking [5] first shows a notice, and dismissing it runs the check, which finds no
        // connection.
        var screens = phone.Start("tap 1\ntap 5\ntap 1\ntap 1\n", "", Phone.Offline);
        Assert.Contains("only checks for updates, not downloads or installs them.", screens[2]);
        Assert.Contains("\nNo internet connection. Update check was not performed\n", screens[3]);
        Assert.StartsWith("== MainPage", screens[4]);

        // The box stays ticked, so this start checks at once and fails. The failure does not
        // return after About, the guide and MainPage, and [5] then unticks the box.
        screens = phone.Start("tap 1\ntap 1\ntap 2\ntap 1\ntap 5\n", "", Phone.Unreachable);
        Assert.Matches("^== dialog XashWPᴮᴱᵀᴬ · portrait 450x800 ==\nFailed to check for updates: .+\n", screens[0]);
        Assert.All(screens.Skip(1), screen => Assert.DoesNotContain("== dialog XashWPᴮᴱᵀᴬ", screen));
        Assert.Contains("[5] CheckBox checkForUpdatesCheck [ ]", screens[^1]);
    }

    [Fact]
    public void FaultThatEscapesTheAppIsReportedThenEndsTheApp()
    {
        var phone = new Phone();
        // 0.5 is not whole, so renderSize is read back as a double and the cast to int fails. The
        // crash report is already on the first screen, and tap 1 ends the app through the engine's
        // CrashExit with exit code 1.
        File.WriteAllText(phone.PathOf("settings.json"), "{\"firstRun\": false, \"renderSize\": 0.5}");
        var screens = phone.Start("tap 1\nquit\n");
        Assert.Contains("\nXashWP has crashed: Unable to cast object of type 'System.Double' to type 'System.Int32'.\nThe app will now close.\n", screens[0]);
        Assert.EndsWith("engine: crash exit\n", phone.Output);
        Assert.Equal(1, phone.ExitCode);
    }
}
