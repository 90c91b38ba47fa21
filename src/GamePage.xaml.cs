/*
 * Runs a XashHost engine inside a page, copying the static settings into it once, when the game
 * panel is first laid out wider than tall. Loaded and SizeChanged both call TryStart, so the start
 * waits for a landscape layout. Loaded also routes the hardware back button to the host and, when
 * Immersive, keeps the display active until Unloaded.
 */
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Phone.UI.Input;
using Windows.System.Display;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using XashEngine;

namespace XashWP
{
    /// <summary>
    /// Pixel format for rendering.
    /// </summary>
    public enum PixelFormat
    {
        RGBA8888, RGB565, RGB332
    }

    public sealed partial class GamePage : Page
    {
        /// <summary>
        /// These statics affect a page only if they are set before its host starts, because they
        /// are read just once, in TryStart.
        /// </summary>
        public static PixelFormat Format = PixelFormat.RGBA8888;
        public static bool Immersive = true;
        public static string Arguments = "-log";
        public static double RenderScale = 1.0;
        public static double LookSensitivity = 1.0;
        public static double MoveSensitivity = 1.0;

        private XashHost host = null;
        private bool started = false;
        private DisplayRequest _displayRequest;

        public GamePage()
        {
            this.InitializeComponent();
        }

        private void GamePage_Unloaded(object sender, RoutedEventArgs e)
        {
            HardwareButtons.BackPressed -= HardwareButtons_BackPressed;
            if (_displayRequest != null)
                _displayRequest.RequestRelease();
        }

        private void HardwareButtons_BackPressed(object sender, BackPressedEventArgs e)
        {
            // Marking the press handled suppresses the system's default back handling.
            e.Handled = true;
            if (host != null) host.BackPressed();
        }

        private void GamePage_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps a single subscription if Loaded fires more than once.
            HardwareButtons.BackPressed -= HardwareButtons_BackPressed;
            HardwareButtons.BackPressed += HardwareButtons_BackPressed;

            if (Immersive)
            {
                if (_displayRequest == null)
                {
                    _displayRequest = new DisplayRequest();
                }
                _displayRequest.RequestActive();
            }

            // Panel might be empty, wait until it is filled
            TryStart();        
        }

        private void GamePanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            TryStart();
        }

        private void TryStart()
        {
            // Starts at most once. An unmeasured panel (0 <= 0) or a portrait panel is skipped
            // until a later SizeChanged.
            if (started || gamePanel.ActualWidth <= gamePanel.ActualHeight) return;
            started = true;
            host = new XashHost();
            host.SetArguments(Arguments);
            host.SetRenderScale(RenderScale);
            host.SetLookSensitivity(LookSensitivity);
            host.SetMoveSensitivity(MoveSensitivity);
            // Bits per pixel: RGBA8888 gives 32, RGB565 gives 16, and anything else gives 8.
            host.SetPixelFormat(Format == PixelFormat.RGBA8888 ? 32 : (Format == PixelFormat.RGB565 ? 16 : 8));
            host.Start(gamePanel);
        }
    }
}
