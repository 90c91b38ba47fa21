/*
 * Starts the app on a Phone with a script of commands and checks the screens it prints for the
 * first-run guide. The checks cover stepping forward and back, the relabelled buttons, and
 * MainPage taking over once the guide is finished or skipped, both now and on the next start.
 */
namespace Program.Tests;

public class FirstRunTests
{
    [Fact]
    public void GuideWalksItsStepsOnceThenMainPageOpensDirectly()
    {
        var phone = new Phone();
        // Seven taps give eight screens, with screens[0] from launch: Next, Next, Previous back to
        // step one, then Next four times. That reaches Note, whose Finish opens MainPage.
        var screens = phone.Start("tap 2\ntap 2\ntap 1\ntap 2\ntap 2\ntap 2\ntap 2\n");
        Assert.Contains("== FirstRun · portrait 450x800 ==", screens[0]);
        Assert.Contains("TextBlock titleText \"Welcome!\"", screens[0]);
        // Asterisks mark a TextBlock's bold runs.
        Assert.Contains("Press *Next* to continue. Press *Skip* to close", screens[0]);
        Assert.Contains("[1] Button skipButton \"Skip\"", screens[0]);
        Assert.Contains("TextBlock titleText \"Buy Half-Life on Steam\"", screens[1]);
        Assert.Contains("Image descImage ms-appx:///Assets/step1.png", screens[1]);
        Assert.Contains("Press the *Install* button.", screens[1]);
        Assert.Contains("[1] Button skipButton \"Previous\"", screens[1]);
        Assert.Contains("\"Get game files directory\"", screens[2]);
        Assert.Contains("\"Buy Half-Life on Steam\"", screens[3]);
        Assert.Contains("\"Copy game files to device\"", screens[5]);
        Assert.Contains("*You have to put the xash folder in Pictures, otherwise XashWP won't find the game files.*", screens[5]);
        Assert.Contains("TextBlock titleText \"Note\"", screens[6]);
        Assert.Contains("[2] Button nextButton \"Finish\"", screens[6]);
        Assert.StartsWith("== MainPage", screens[7]);
        Assert.Equal(0, phone.ExitCode);

        // A second Start on the same Phone keeps the first run's state, so it opens MainPage
        // directly.
        Assert.StartsWith("== MainPage", phone.Start("")[0]);
    }

    [Fact]
    public void SkipOnTheFirstStepOpensMainPage()
    {
        var screens = new Phone().Start("tap 1\n");
        Assert.Contains("[1] Button skipButton \"Skip\"", screens[0]);
        Assert.StartsWith("== MainPage", screens[1]);
        Assert.Contains("[1] Button aboutButton \"About\"", screens[1]);
        Assert.Contains("[11] Slider lookSlider 50", screens[1]);
    }
}
