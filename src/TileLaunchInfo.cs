/*
 * Navigation parameter that App passes to MainPage. It holds the tile arguments and auto-launch
 * flag, or the resume flag and the picked file.
 */
using System;
using Windows.ApplicationModel.Activation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.Storage;

namespace XashWP
{
    public sealed class TileLaunchInfo
    {
        public String Arguments;
        public Boolean AutoLaunch = false;

        public Boolean ResumeTileDialog = false;

        /// <summary>
        /// Null when the picker returned no files.
        /// </summary>
        public Windows.Storage.StorageFile PickedFile;
    }
}
