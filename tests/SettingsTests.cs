/*
 * Drives the built app through Phone with scripted commands, then checks the screens it prints and
 * the settings.json it writes in its PHONE_DIR. Screen 0 is printed before any command, so
 * screens[i] is the screen after the i-th command line.
 */
using System.Text.Json;

namespace Program.Tests;

public class SettingsTests
{
    [Fact]
    public void SettingsAreKeptAcrossStarts()
    {
        var phone = new Phone();
        // Slider values are shown divided by 100: the starting 70 reads "0.7", and after sliding
        // to 40 it reads "0.4".
        var screens = phone.Start("tap 1\ntype 3 -game cstrike\ntap 5\ntap 1\ntap 1\ntap 6\nslide 8 40\nchoose 9 3\nslide 10 90\nslide 11 20\n", "", Phone.Offline);
        Assert.Contains("TextBlock renderSizeText \"0.7\"", screens[1]);
        Assert.Contains("[8] Slider renderSizeSlider 70", screens[1]);
        Assert.Contains("TextBlock renderSizeText \"0.4\"", screens[7]);
        Assert.Contains("TextBlock moveText \"0.9\"", screens[9]);
        Assert.Contains("TextBlock lookText \"0.2\"", screens[10]);

        // The file keeps the raw slider integers (40, 90, 20), not the shown fractions.
        var settings = JsonDocument.Parse(File.ReadAllText(phone.PathOf("settings.json"))).RootElement;
        Assert.Equal("-game cstrike", settings.GetProperty("args").GetString());
        Assert.True(settings.GetProperty("checkForUpdates").GetBoolean());
        Assert.True(settings.GetProperty("enableImmersiveMode").GetBoolean());
        Assert.Equal(40, settings.GetProperty("renderSize").GetInt32());
        Assert.Equal(90, settings.GetProperty("moveSensitivity").GetInt32());
        Assert.Equal(20, settings.GetProperty("lookSensitivity").GetInt32());
        Assert.Equal("RGB332", settings.GetProperty("pixelFormat").GetString());

        // A second start on the same Dir must show every saved value, and sliding to 5 shows
        // "0.1".
        var main = phone.Start("tap 1\nslide 8 100\nslide 8 5\n", "", Phone.Offline);
        foreach (var kept in new[] { "[3] TextBox argsBox \"-game cstrike\"", "[5] CheckBox checkForUpdatesCheck [x]", "[6] CheckBox enableImmersiveModeCheck [x]",
            "[8] Slider renderSizeSlider 40", "[9] ComboBox pixelFormatList \"RGB332\"", "[10] Slider moveSlider 90", "[11] Slider lookSlider 20" })
            Assert.Contains(kept, main[1]);
        Assert.Contains("TextBlock renderSizeText \"1.0\"", main[2]);
        Assert.Contains("TextBlock renderSizeText \"0.1\"", main[3]);
    }

    [Fact]
    public void DeveloperWarningFollowsTheDevArgument()
    {
        // Per these cases, -dev alone or with a nonzero value warns, while "-dev 0" and
        // "-developer" do not.
        var cases = new (string Arguments, bool Warns)[] { ("-dev", true), ("-dev 2", true), ("-log -dev -game x", true), ("-dev 0", false), ("-developer", false), ("-log", false), ("", false) };
        // Every case retypes box 3 in one run, so case i's screen is screens[i + 2].
        var screens = new Phone().Start("tap 1\n" + string.Concat(cases.Select(c => "type 3 " + c.Arguments + "\n")));
        for (int i = 0; i < cases.Length; i++)
            Assert.True(screens[i + 2].Contains("TextBlock devWarningText \"Developer mode is enabled\"") == cases[i].Warns, cases[i].Arguments);
    }
}
