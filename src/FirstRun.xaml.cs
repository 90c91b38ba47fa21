/*
 * Steps the user through a fixed list of setup screens, each a PageInfo holding a title, an asset
 * image name and a description. _currentPage indexes _pages. ShowPage redraws the title, image,
 * button labels and text from that index, and MovePage moves it one step. Going past either end,
 * with Skip on the first screen or Finish on the last, navigates to MainPage.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Text;

namespace XashWP
{
    public sealed partial class FirstRun : Page
    {
        /// <summary>
        /// This holds an index into _pages and stays between 0 and _pages.Length - 1, because
        /// MovePage navigates away instead of storing a value out of range.
        /// </summary>
        private int _currentPage = 0;
        /// <summary>
        /// The array order is the screen order. Text between asterisks is shown in bold by
        /// ShowPage.
        /// </summary>
        private readonly PageInfo[] _pages = new PageInfo[]
        {
            new PageInfo("Welcome!", "Logo.png", "Welcome to XashWPᴮᴱᵀᴬ! Before continuing, we recommend that you read our installation guide. Press *Next* to continue. Press *Skip* to close this dialog if you have already copied the game data files."),
            new PageInfo("Buy Half-Life on Steam", "step1.png", "To play, you need to own Half-Life on your Steam account. Install the Steam client on your PC. Buy the game if you haven’t already. Press the *Install* button. Wait until the download finishes."),
            new PageInfo("Get game files directory", "step2.png", "Right-click the game in Steam, then open *Manage* and press the *Browse local files* button. A File Explorer window will appear."),
            new PageInfo("Copy game files to device", "step3.png", "Connect your device to your PC. Create a *xash* folder in your device's *Pictures* folder and copy the *valve* folder from the game local files into the *xash* folder on your device. *You have to put the xash folder in Pictures, otherwise XashWP won't find the game files.*"),
            new PageInfo("Note", "Logo.png", "Please note that this app is currently in BETA, so setup or gameplay issues may occur. The built-in cache system improves performance as you play. *Have fun!*")
        };

        private sealed class PageInfo
        {
            public readonly string Title, Image, Description;

            public PageInfo(string title, string image, string description)
            {
                Title = title;
                Image = image;
                Description = description;
            }
        }

        public FirstRun()
        {
            this.InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // The index is reset on every navigation, so returning to this page starts again at
            // the first screen.
            _currentPage = 0;
            this.ShowPage();
        }

        private void ShowPage()
        {
            var page = _pages[_currentPage];
            titleText.Text = page.Title;
            // Image names are looked up in the package's Assets folder.
            descImage.Source = new BitmapImage(new Uri("ms-appx:///Assets/" + page.Image));
            // The left button reads Skip only on the first screen and Previous on every other
            // screen, but both call MovePage(-1).
            skipButton.Content = (_currentPage == 0) ? "Skip" : "Previous";
            nextButton.Content = (_currentPage == _pages.Length - 1) ? "Finish" : "Next";

            descText.Inlines.Clear();
            // Example: "a *b* c" splits into "a ", "b", " c", and the odd index 1 is bold. An
            // unmatched asterisk makes all of the text after it bold.
            var descParts = page.Description.Split('*');
            for (int i = 0; i < descParts.Length; i++)
            {
                descText.Inlines.Add(new Run { Text = descParts[i], FontWeight = (i % 2 == 1) ? FontWeights.Bold : FontWeights.Normal });
            }
        }

        private void MovePage(int direction)
        {
            var newPage = _currentPage + direction;
            // Example with five screens: Skip on screen 0 gives -1 and Next on screen 4 gives 5,
            // and both leave for MainPage.
            if (newPage < 0 || newPage >= _pages.Length)
            {
                this.Frame.Navigate(typeof(MainPage));
                return;
            }
            _currentPage = newPage;
            this.ShowPage();
        }

        private void nextButton_Click(object sender, RoutedEventArgs e)
        {
            this.MovePage(1);
        }

        private void skipButton_Click(object sender, RoutedEventArgs e)
        {
            this.MovePage(-1);
        }
    }
}
