/*
 * Sets up the root frame, turns launch arguments of the form tileTag=...&auto=1 into a
 * TileLaunchInfo for MainPage, and sends file-picker results back to MainPage. On the first launch
 * a firstRun setting is written and FirstRun is shown instead of MainPage. Unhandled exceptions
 * are marked handled, shown in a dialog, and then end in XashHost.CrashExit.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Windows.System;
using XashEngine;

namespace XashWP
{
    public sealed partial class App : Application
    {
        public App()
        {
            this.InitializeComponent();
            // Handled has to be set before the await, because the async handler returns to its
            // caller at the first await.
            this.UnhandledException += async (s, e) =>
            {
                e.Handled = true;
                try
                {
                    var dialog = new MessageDialog("XashWP has crashed: " + e.Message + "\nThe app will now close.", "XashWP");
                    await dialog.ShowAsync();
                }
                catch (Exception) { } // Ignore that; can be called from other thread
                // This runs whether or not the dialog could be shown.
                XashHost.CrashExit();
            };
        }

        protected override void OnLaunched(LaunchActivatedEventArgs e)
        {
            var rootFrame = Window.Current.Content as Frame;

            if (rootFrame == null)
            {
                rootFrame = new Frame();

                Window.Current.Content = rootFrame;
            }
            TileLaunchInfo info = null;
            // The prefix match ignores case, but the "&auto=1" search is case-sensitive. Example:
            // "tileTag=hl%20mod&auto=1" gives "hl%20mod&auto=1", which is cut to "hl%20mod" and
            // unescaped to "hl mod", with AutoLaunch true.
            if (!String.IsNullOrEmpty(e.Arguments) && e.Arguments.StartsWith("tileTag=", StringComparison.OrdinalIgnoreCase))
            {
                var args = e.Arguments.Substring("tileTag=".Length);
                var autoLaunch = false;

                var pos = args.IndexOf("&auto=1", StringComparison.Ordinal);
                if (pos >= 0)
                {
                    autoLaunch = true;
                    // Everything from "&auto=1" onward is dropped, including any text after it.
                    args = args.Substring(0, pos);
                }

                info = new TileLaunchInfo { Arguments = Uri.UnescapeDataString(args), AutoLaunch = autoLaunch };
            }

            // Only an empty frame is navigated, and info may be null here. If a page is already
            // showing, the new args go to it, and they are lost if that page is not a MainPage.
            if (rootFrame.Content == null)
            {
                var settings = ApplicationData.Current.LocalSettings.Values;
                var pageType = typeof(MainPage);
                // Only whether the key exists is checked; the stored false value is never read.
                if (!settings.ContainsKey("firstRun"))
                {
                    settings["firstRun"] = false;
                    pageType = typeof(FirstRun);
                }
                if (!rootFrame.Navigate(pageType, info))
                {
                    throw new Exception("Failed to create initial page");
                }
            }
            else
            {
                var page = rootFrame.Content as MainPage;
                page?.SetTileArgs(info);
            }


            Window.Current.Activate();
        }

        protected override void OnActivated(IActivatedEventArgs args)
        {
            // Check file open continuation after picking a file
            var continuationArgs = args as FileOpenPickerContinuationEventArgs;
            if (continuationArgs == null)
                return;

            // If the picker returned no file, null is still passed on.
            var storageFile = continuationArgs.Files.Count > 0 ? continuationArgs.Files[0] : null;

            var frame = Window.Current.Content as Frame;
            if (frame == null)
            {
                frame = new Frame();
                Window.Current.Content = frame;
            }

            var page = frame.Content as MainPage;
            // An open MainPage gets the file directly. Otherwise a new MainPage is created with
            // ResumeTileDialog set and the file attached.
            if (page != null)
            {
                page.ResumeTileDialog(storageFile);
            }
            else
            {
                frame.Navigate(typeof(MainPage), new TileLaunchInfo
                {
                    ResumeTileDialog = true,
                    PickedFile = storageFile
                });
            }

            Window.Current.Activate();
        }
    }
}
