/*
 * Checks the Live Tile dialog opened from MainPage. It covers what the dialog pins or leaves out,
 * how a chosen picture becomes a square icon under local/tileicons, and what a launch with a
 * tile's tileTag does.
 */
using SkiaSharp;

namespace Program.Tests;

public class LiveTileTests
{
    [Fact]
    public void CreateLiveTilePinsTheDialogsValuesAndCancelPinsNothing()
    {
        var phone = new Phone();
        // Cancel at [6] pins nothing. Then a tile titled CS with Automatically launch ticked is
        // pinned, and after it one with the defaults, both carrying the args typed on MainPage.
        var screens = phone.Start("tap 1\ntype 3 -game cstrike -dev\ntap 4\ntap 6\ntiles\ntap 4\ntype 1 CS\ntap 3\ntap 5\ntap 4\ntap 5\ntiles\n");
        Assert.StartsWith("== dialog XashWP Live Tile", screens[3]);
        Assert.Contains("[1] TextBox \"XashWP Live Tile\"", screens[3]);
        Assert.Contains("[2] TextBox \"-game cstrike -dev\"", screens[3]);
        Assert.Contains("[3] CheckBox [ ] \"Automatically launch\"", screens[3]);
        Assert.Contains("phone: no pinned tiles", screens[4]);
        // The args are %20-encoded into tileTag, with &auto=1 only when the box is ticked. These
        // lines end screens[^2] because a command's printed lines come before its own screen
        // header.
        Assert.EndsWith("phone: tile 1 \"CS\" tileTag=-game%20cstrike%20-dev&auto=1 ms-appx:///Assets/Logo.png\n"
            + "phone: tile 2 \"XashWP Live Tile\" tileTag=-game%20cstrike%20-dev ms-appx:///Assets/Logo.png", screens[^2]);
    }

    [Fact]
    public void SelectedIconIsFittedInto360SquareAndPinnedWithTheTile()
    {
        var phone = new Phone();
        Directory.CreateDirectory(phone.PathOf("Pictures"));
        using (var wide = new SKBitmap(200, 100))
        {
            wide.Erase(SKColors.Red);
            File.WriteAllBytes(phone.PathOf("Pictures/wide.png"), wide.Encode(SKEncodedImageFormat.Png, 100).ToArray());
        }
        File.WriteAllText(phone.PathOf("Pictures/notes.txt"), "not an image");
        var icons = phone.PathOf("local/tileicons");

        // The picker line ends screens[5], and screens[7] shows the first icon. Picking the text
        // file gives an error, a pick with no file keeps the first icon, and the last pick
        // replaces it.
        var screens = phone.Start("tap 1\ntap 4\ntype 1 CS\ntype 2 -game cstrike\ntap 3\ntap 4\npick wide.png\n"
            + "tap 4\npick notes.txt\ntap 1\ntap 4\npick\ntap 4\npick wide.png\ntap 5\ntiles\n");
        Assert.Contains("phone: file picker open .png .jpg .jpeg .bmp .gif", screens[5]);
        var first = screens[7].Split("Image ms-appdata:///local/tileicons/")[1].Split('\n')[0];
        Assert.Contains("[1] TextBox \"CS\"", screens[7]);
        Assert.Contains("[2] TextBox \"-game cstrike\"", screens[7]);
        Assert.Contains("[3] CheckBox [x]", screens[7]);
        Assert.Contains("The selected image could not be used as a Live Tile icon", screens[9]);
        Assert.Contains("Image ms-appdata:///local/tileicons/" + first, screens[10]);
        Assert.Contains("[1] TextBox \"CS\"", screens[12]);
        Assert.Contains("Image ms-appdata:///local/tileicons/" + first, screens[12]);

        var icon = Assert.Single(Directory.GetFiles(icons));
        var replaced = Path.GetFileName(icon);
        // Only one icon file is left and its name is new, so replacing an icon removes the old
        // file.
        Assert.NotEqual(first, replaced);
        Assert.Contains("phone: tile 1 \"CS\" tileTag=-game%20cstrike&auto=1 ms-appdata:///local/tileicons/" + replaced, phone.Output);
        // The 200x100 picture scales by 1.8 to 360x180 and is centred with 90 transparent rows
        // above and below. So (1, 91) lies in the red band and (180, 80) lies above it.
        using (var fitted = SKBitmap.Decode(icon))
        {
            Assert.Equal((360, 360), (fitted.Width, fitted.Height));
            Assert.Equal(SKColors.Red, fitted.GetPixel(180, 180));
            Assert.Equal(SKColors.Red, fitted.GetPixel(1, 91));
            Assert.Equal(0, fitted.GetPixel(180, 80).Alpha);
        }

        // On the next start, an icon file that no pinned tile uses is gone.
        File.Copy(phone.PathOf("Pictures/wide.png"), Path.Combine(icons, "unused.png"));
        phone.Start("");
        Assert.Equal([replaced], Directory.GetFiles(icons).Select(Path.GetFileName));
    }

    [Fact]
    public void TappingAPinnedTileSetsItsArgumentsOrStartsTheGame()
    {
        var phone = new Phone();
        Directory.CreateDirectory(phone.PathOf("Pictures/xash/valve"));
        var screens = phone.Start("tap 1\ntap 4\ntype 2 -game cstrike\ntap 5\ntap 4\ntype 2 -game dod\ntap 3\ntap 5\ntile 1\ntile 2\n");
        // Tile 1, pinned without auto-launch, only fills argsBox; tile 2 starts the engine, and
        // the engine's line ends screens[^2].
        Assert.Contains("[3] TextBox argsBox \"-game cstrike\"", screens[^2]);
        Assert.Contains("engine: started \"-game dod\"", screens[^2]);
        Assert.StartsWith("== GamePage", screens[^1]);
    }

    [Fact]
    public void LaunchArgumentsCountOnlyAsTileTags()
    {
        var phone = new Phone();
        Directory.CreateDirectory(phone.PathOf("Pictures/xash/valve"));
        phone.Start("tap 1\ntype 3 -log\n");
        // A tileTag may hold plain or %20-encoded spaces, and arguments without tileTag= are
        // ignored. A tile's args show in argsBox without replacing the saved -log.
        Assert.Contains("[3] TextBox argsBox \"-game cstrike\"", phone.Start("", "tileTag=-game cstrike")[0]);
        Assert.Contains("[3] TextBox argsBox \"-game x -dev\"", phone.Start("", "tileTag=-game%20x%20-dev")[0]);
        Assert.Contains("[3] TextBox argsBox \"-log\"", phone.Start("", "-game y")[0]);
        phone.Start("", "tileTag=-game%20x&auto=1");
        Assert.StartsWith("engine: started \"-game x\"", phone.Output);
    }
}
