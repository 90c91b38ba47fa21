/*
 * Checks that a launch needs Pictures/xash/valve, that the engine starts once per launch with the
 * values set on MainPage, and what the back button does on GamePage and on MainPage.
 */
namespace Program.Tests;

public class GamePageTests
{
    [Fact]
    public void LaunchNeedsTheGameFolderThenStartsTheEngineOnceWithTheSettings()
    {
        var phone = new Phone();
        var screens = phone.Start("tap 1\ntap 2\ntap 1\n");
        Assert.Contains("The game folder was not found", screens[2]);
        Assert.StartsWith("== MainPage · portrait 450x800 ==", screens[3]);
        Assert.DoesNotContain("engine:", phone.Output);

        Directory.CreateDirectory(phone.PathOf("Pictures/xash/valve"));
        phone.Start("tap 2\n");
        Assert.Contains("engine: started \"\" · render scale 0.7 · look 1 · move 1 · 32 bits per pixel · panel 800x450\n== GamePage · landscape 800x450 ==\n", phone.Output);

        // With slider 8 at 50, render scale is 0.5. Slider 11 at 10 gives look 0.2, slider 10 at
        // 100 gives move 2, and combo item 2 gives 16 bits. Output holds only this Start's lines,
        // so it shows a single engine start.
        phone.Start("type 3 -log -game x\ntap 6\nslide 8 50\nchoose 9 2\nslide 10 100\nslide 11 10\ntap 2\n");
        Assert.Single(phone.Output.Split("engine: started").Skip(1));
        Assert.Contains("engine: started \"-log -game x\" · render scale 0.5 · look 0.2 · move 2 · 16 bits per pixel · panel 800x450\n"
            + "== GamePage · landscape 800x450 · status bar hidden · kept awake ==", phone.Output);

        phone.Start("choose 9 3\ntap 2\n");
        Assert.Contains("· 8 bits per pixel ·", phone.Output);
    }

    [Fact]
    public void BackGoesToTheEngineOnGamePageAndClosesTheAppOnMainPage()
    {
        var phone = new Phone();
        Directory.CreateDirectory(phone.PathOf("Pictures/xash/valve"));
        phone.Start("tap 1\ntap 2\nback\nback\n");
        Assert.Equal(2, phone.Output.Split("engine: back pressed\n== GamePage").Length - 1);
        Assert.Equal(0, phone.ExitCode);

        // Back on MainPage closes the app, so tap 1 never runs.
        phone.Start("back\ntap 1\n");
        Assert.EndsWith("== MainPage · portrait 450x800 ==", phone.Output.Split('\n')[0]);
        Assert.EndsWith("phone: app closed\n", phone.Output);
        Assert.Equal(0, phone.ExitCode);
    }
}
