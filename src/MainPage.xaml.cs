using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.Networking.Connectivity;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Media.Capture;
using Windows.Storage.Streams;
using Windows.UI.Popups;
using Windows.UI.StartScreen;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI;

namespace XashWP
{
    public sealed partial class MainPage : Page
    {
        bool _loadingSettings = false;
        const string UpdateUrl = "https://solnedor.example/xashwp/latest.ver";
        static bool _updateChecked = false;
        bool _loaded;
        bool _pendingAutoLaunch;
        bool _pendingResume;
        StorageFile _pendingPickedFile;
        const string TileIconFolder = "tileicons";
        const string TileIconUriPrefix = "ms-appdata:///local/tileicons/";
        const string DefaultTileIconUri = "ms-appx:///Assets/Logo.png";

        void UpdateDevWarning()
        {
            bool dev = false;
            var words = argsBox.Text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < words.Length; i++)
            {
                if (!string.Equals(words[i], "-dev", StringComparison.OrdinalIgnoreCase))
                    continue;
                dev = true;
                if (i + 1 < words.Length)
                {
                    var nxt = words[i + 1];
                    bool num = true;
                    foreach (char c in nxt)
                        if (c < '0' || c > '9') { num = false; break; }
                    if (num)
                        dev = nxt.Trim(new[] { '0' }).Length > 0;
                }
                break;
            }
            devWarningText.Visibility = dev ? Visibility.Visible : Visibility.Collapsed;
        }

        double GetRenderScale()
        {
            return Math.Round(renderSizeSlider.Value / 10) / 10d;
        }
        static double SliderValue(Slider slider)
        {
            return Math.Round(slider.Value / 10) / 10d;
        }
        void UpdateSensitivityTexts()
        {
            lookText.Text = SliderValue(lookSlider).ToString("0.0", CultureInfo.InvariantCulture);
            moveText.Text = SliderValue(moveSlider).ToString("0.0", CultureInfo.InvariantCulture);
        }

        void UpdateRenderSizeText()
        {
            renderSizeText.Text = GetRenderScale().ToString("0.0", CultureInfo.InvariantCulture);
        }

        async void CheckForUpdatesAsync()
        {
            _updateChecked = true;
            var profile = NetworkInformation.GetInternetConnectionProfile();
            if (profile == null || profile.GetNetworkConnectivityLevel() != NetworkConnectivityLevel.InternetAccess)
            {
                var noInternetDialog = new MessageDialog("No internet connection. Update check was not performed", "XashWP\u1D2E\u1D31\u1D40\u1D2C");
                noInternetDialog.Commands.Add(new UICommand("OK"));
                await noInternetDialog.ShowAsync();
                return;
            }
            try
            {
                using (var http = new HttpClient())
                {
                    http.Timeout = TimeSpan.FromSeconds(15);
                    http.DefaultRequestHeaders.UserAgent.ParseAdd("XashWP/" + Package.Current.Id.Version.Major + "." + Package.Current.Id.Version.Minor);
                    var response = await http.GetAsync(new Uri(UpdateUrl + "?t=" + DateTime.UtcNow.Ticks));
                    if (!response.IsSuccessStatusCode)
                        throw new Exception("HTTP " + (int)response.StatusCode + " " + response.ReasonPhrase);
                    string content = await response.Content.ReadAsStringAsync();
                    Version latest;
                    if (!Version.TryParse(content.Trim(), out latest))
                        return;
                    var cur = Package.Current.Id.Version;
                    var current = new Version(cur.Major, cur.Minor, cur.Build, cur.Revision);
                    if (latest > current)
                    {
                        var newVersionDialog = new MessageDialog("New version available: " + latest + "\nDownload it from https://solnedor.example/xashwp", "XashWP\u1D2E\u1D31\u1D40\u1D2C");
                        newVersionDialog.Commands.Add(new UICommand("OK"));
                        await newVersionDialog.ShowAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                var errorDialog = new MessageDialog("Failed to check for updates: " + ex.Message, "XashWP\u1D2E\u1D31\u1D40\u1D2C");
                errorDialog.Commands.Add(new UICommand("OK"));
                await errorDialog.ShowAsync();
            }
        }

        PixelFormat GetSelectedPixelFormat()
        {
            var item = pixelFormatList.SelectedItem as ComboBoxItem;
            if (item == null)
                return PixelFormat.RGBA8888;
            return (PixelFormat)Enum.Parse(typeof(PixelFormat), item.Tag.ToString());
        }
        void LoadSettings()
        {
            _loadingSettings = true;
            var st = ApplicationData.Current.LocalSettings.Values;
            if (st.ContainsKey("args"))
                argsBox.Text = (string)st["args"];
            if (st.ContainsKey("checkForUpdates"))
                checkForUpdatesCheck.IsChecked = (bool)st["checkForUpdates"];
            if (st.ContainsKey("enableImmersiveMode"))
                enableImmersiveModeCheck.IsChecked = (bool)st["enableImmersiveMode"];
            var display = DisplayInformation.GetForCurrentView();
            var b = Window.Current.Bounds;
            double sminDip = Math.Min(b.Width, b.Height);
            double sminPx = sminDip * display.RawPixelsPerViewPixel;
            double recommended = Math.Round(Math.Min(1.0, 720.0 / sminPx) * 10) * 10;
            renderSizeSlider.Value = st.ContainsKey("renderSize") ? (int)st["renderSize"] : Math.Max(renderSizeSlider.Minimum, Math.Min(renderSizeSlider.Maximum, recommended));

            UpdateRenderSizeText();
            lookSlider.Value = st.ContainsKey("lookSensitivity") ? (int)st["lookSensitivity"] : 50;
            moveSlider.Value = st.ContainsKey("moveSensitivity") ? (int)st["moveSensitivity"] : 50;
            UpdateSensitivityTexts();
            if (st.ContainsKey("pixelFormat"))
            {
                foreach (ComboBoxItem item in pixelFormatList.Items)
                    if (item.Tag.ToString() == (string)st["pixelFormat"])
                        pixelFormatList.SelectedItem = item;
            }
            _loadingSettings = false;
            UpdateDevWarning();
        }
        void SaveSettings()
        {
            if (_loadingSettings) return;
            var st = ApplicationData.Current.LocalSettings.Values;
            st["args"] = argsBox.Text;
            st["checkForUpdates"] = checkForUpdatesCheck.IsChecked == true;
            st["enableImmersiveMode"] = enableImmersiveModeCheck.IsChecked == true;
            st["renderSize"] = (int)Math.Round(GetRenderScale() * 100);
            st["lookSensitivity"] = (int)Math.Round(SliderValue(lookSlider) * 100);
            st["moveSensitivity"] = (int)Math.Round(SliderValue(moveSlider) * 100);
            st["pixelFormat"] = GetSelectedPixelFormat().ToString();
        }
        public MainPage()
        {
            this.InitializeComponent();
            Loaded += OnLoaded;
            argsBox.TextChanged += argsBox_TextChanged;
            checkForUpdatesCheck.Checked += settingCheck_Changed;
            checkForUpdatesCheck.Unchecked += settingCheck_Changed;
            enableImmersiveModeCheck.Checked += settingCheck_Changed;
            enableImmersiveModeCheck.Unchecked += settingCheck_Changed;
            pixelFormatList.SelectionChanged += pixelFormatList_SelectionChanged;
            renderSizeSlider.ValueChanged += renderSizeSlider_ValueChanged;
            lookSlider.ValueChanged += lookSlider_ValueChanged;
            moveSlider.ValueChanged += moveSlider_ValueChanged;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            LoadSettings();
            DisplayInformation.AutoRotationPreferences = DisplayOrientations.Portrait;
            SetTileArgs(e.Parameter as TileLaunchInfo);
        }
        public void SetTileArgs(TileLaunchInfo tileArgs)
        {
            if (tileArgs == null)
                return;
            if (tileArgs.ResumeTileDialog)
            {
                ResumeTileDialog(tileArgs.PickedFile);
                return;
            }
            if (!string.IsNullOrEmpty(tileArgs.Arguments))
            {
                bool prev = _loadingSettings;
                _loadingSettings = true;
                argsBox.Text = tileArgs.Arguments;
                _loadingSettings = prev;
                UpdateDevWarning();
            }
            if (!tileArgs.AutoLaunch)
                return;
            if (_loaded)
                LaunchGameAsync();
            else
                _pendingAutoLaunch = true;
        }
        async void aboutButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new ContentDialog();
            var version = Package.Current.Id.Version;
            string buildType;
#if DEBUG
            buildType = "debug";
#else
            buildType = "release";
#endif

            var content = new StackPanel();
            var scrollViewer = new ScrollViewer {
                Content = content,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                MaxHeight = Window.Current.Bounds.Height * 0.6
            };
            dialog.Title = "About XashWP";
            dialog.Content = scrollViewer;
            dialog.PrimaryButtonText = "OK";

            content.Children.Add(new Image {
                Source = new BitmapImage(new Uri(DefaultTileIconUri)),
                Height = 100
            });
            var textPanel = new Grid();
            textPanel.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;
            textPanel.Children.Add(new TextBlock {
                VerticalAlignment = VerticalAlignment.Center,
                Text = "XashWP",
                FontSize = 48,
                Foreground = new SolidColorBrush(Color.FromArgb(255, 247, 72, 67))
            });
            textPanel.Children.Add(new TextBlock {
                Text = "BETA",
                FontSize = 18,
                FontWeight = FontWeights.Bold,
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Left,
                Margin = new Windows.UI.Xaml.Thickness(176,14,0,0),
                Foreground = new SolidColorBrush(Colors.CornflowerBlue)
            });
            content.Children.Add(textPanel);
            var repoLink = new HyperlinkButton {
                Content = "https://solnedor.example/xashwp",
                Foreground = new SolidColorBrush(Colors.LightBlue),
                FontSize = 24,
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center,
            };
            repoLink.Click += async (s, ee) =>
            {
                await Windows.System.Launcher.LaunchUriAsync(new Uri("https://solnedor.example/xashwp"));
            };
            content.Children.Add(repoLink);
            content.Children.Add(new TextBlock {
                Text = "v0.20",
                Foreground = new SolidColorBrush(Color.FromArgb(255, 170, 170, 170)),
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center,
                FontSize = 24
            });
            content.Children.Add(new TextBlock {
                Text = "Port to Windows Phone 8.1 by solnedor\r\n",
                Foreground = new SolidColorBrush(Color.FromArgb(255, 170, 170, 170)),
                FontSize = 18
            });
            content.Children.Add(new TextBlock {
                Text = "Special thanks to:\r\n- FWGS for the Xash3D fork\r\n- Uncle Mike for the Xash3D engine\r\n- Valve for the Goldsrc engine and Half-Life",
                Foreground = new SolidColorBrush(Color.FromArgb(255, 170, 170, 170)),
                FontSize = 18
            });
            content.Children.Add(new TextBlock {
                Text = string.Format(
                        "Version information:\r\nXashWP (BETA) {0} build {1}, Xash3D v{2}.{3}.{4}. Full version number: {5}.{6}.{7}.{8}",
                        buildType,
                        version.Revision,
                        version.Major, version.Minor, version.Build,
                        version.Major, version.Minor, version.Build, version.Revision
                        ),
                Foreground = new SolidColorBrush(Color.FromArgb(255, 170, 170, 170)),
                FontSize = 12
            });
            var firstrunLink = new HyperlinkButton {
                Content = "Open First run screen",
                Foreground = new SolidColorBrush(Colors.LightBlue),
                FontSize = 12,
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center,
            };
            firstrunLink.Click += async (s, ee) => {
                dialog.Hide();
                await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, new Windows.UI.Core.DispatchedHandler(() => {
                    Frame.Navigate(typeof(FirstRun));
                }));
            };
            content.Children.Add(firstrunLink);
            await dialog.ShowAsync();
        }
        void launchButton_Click(object sender, RoutedEventArgs e)
        {
            LaunchGameAsync();
        }
        async void LaunchGameAsync()
        {
            bool folderFound;
            try
            {
                await KnownFolders.PicturesLibrary.GetFolderAsync("xash");
                folderFound = true;
            }
            catch (FileNotFoundException)
            {
                folderFound = false;
            }
            catch (Exception)
            {
                folderFound = true;
            }
            if (!folderFound)
            {
                var notFoundDialog = new MessageDialog("The game folder was not found. Create a folder named \"xash\" in the Pictures library of your phone and copy the game files into it (the game's \"valve\" folder goes inside \"xash\").", "XashWP\u1D2E\u1D31\u1D40\u1D2C");
                notFoundDialog.Commands.Add(new UICommand("OK"));
                await notFoundDialog.ShowAsync();
                return;
            }
            DisplayInformation.AutoRotationPreferences = DisplayOrientations.Landscape;
            GamePage.Format = GetSelectedPixelFormat();
            GamePage.Arguments = argsBox.Text;
            GamePage.Immersive = enableImmersiveModeCheck.IsChecked == true;
            GamePage.RenderScale = GetRenderScale();
            GamePage.LookSensitivity = SliderValue(lookSlider) / 0.5;
            GamePage.MoveSensitivity = SliderValue(moveSlider) / 0.5;
            if (enableImmersiveModeCheck.IsChecked == true)
            {
                await StatusBar.GetForCurrentView().HideAsync();
                var appView = ApplicationView.GetForCurrentView();
                appView.SetDesiredBoundsMode(ApplicationViewBoundsMode.UseCoreWindow);
                appView.SuppressSystemOverlays = true;
            }
            Window.Current.Content = new GamePage(); 
            Window.Current.Activate();
        }

        void createTileButton_Click(object sender, RoutedEventArgs e)
        {
            TileDraft.Clear();
            ShowTileDialogAsync(new TileDraft { Arguments = argsBox.Text });
        }
        public void ResumeTileDialog(StorageFile pickedFile)
        {
            if (_loaded)
                ResumeTileDialogAsync(pickedFile);
            else
            {
                _pendingPickedFile = pickedFile;
                _pendingResume = true;
            }
        }
        async void ResumeTileDialogAsync(StorageFile pickedFile)
        {
            TileDraft draft = TileDraft.Load();
            if (draft == null)
            {
                draft = new TileDraft();
                draft.Arguments = argsBox.Text;
            }
            if (pickedFile != null)
            {
                try
                {
                    byte[] buffer = new byte[360 * 360 * 4];
                    using (var input = await pickedFile.OpenAsync(FileAccessMode.Read))
                    {
                        var decoder = await BitmapDecoder.CreateAsync(input);
                        double scale = Math.Min(360.0 / decoder.PixelWidth, 360.0 / decoder.PixelHeight);
                        uint scaledW = Math.Max(1u, Math.Min(360u, (uint)Math.Round(decoder.PixelWidth * scale)));
                        uint scaledH = Math.Max(1u, Math.Min(360u, (uint)Math.Round(decoder.PixelHeight * scale)));
                        var transform = new BitmapTransform {
                            ScaledWidth = scaledW,
                            ScaledHeight = scaledH,
                            InterpolationMode = BitmapInterpolationMode.Fant,
                        };
                        var pixels = await decoder.GetPixelDataAsync(BitmapPixelFormat.Bgra8,
                            BitmapAlphaMode.Straight, transform, ExifOrientationMode.IgnoreExifOrientation,
                            ColorManagementMode.DoNotColorManage);
                        byte[] src = pixels.DetachPixelData();
                        uint offX = (360 - scaledW) / 2;
                        uint offY = (360 - scaledH) / 2;
                        for (uint row = 0; row < scaledH; row++)
                            System.Buffer.BlockCopy(src, (int)row * (int)scaledW * 4, buffer, ((int)(offY + row) * 360 + (int)offX) * 4, (int)scaledW * 4);
                    }
                    StorageFolder folder = await ApplicationData.Current.LocalFolder.CreateFolderAsync(TileIconFolder, CreationCollisionOption.OpenIfExists);
                    string fileName = string.Format("{0:N}.png", Guid.NewGuid());
                    StorageFile file = await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
                    using (var stream = await file.OpenAsync(FileAccessMode.ReadWrite))
                    {
                        var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, stream);
                        encoder.SetPixelData(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Straight, 360u, 360u, 96, 96, buffer);
                        await encoder.FlushAsync();
                    }
                    await DeleteTileIconAsync(draft.IconUri);
                    draft.IconUri = TileIconUriPrefix + fileName;
                }
                catch (Exception)
                {
                    var iconErrorDialog = new MessageDialog("The selected image could not be used as a Live Tile icon", "XashWP\u1D2E\u1D31\u1D40\u1D2C");
                    iconErrorDialog.Commands.Add(new UICommand("OK"));
                    await iconErrorDialog.ShowAsync();
                }
            }
            ShowTileDialogAsync(draft);
        }
        async void ShowTileDialogAsync(TileDraft draft)
        {
            var tileNameBox = new TextBox { Text = draft.Name, PlaceholderText = "e.g. Counter-Strike (XashWP)" };
            var tileArgsBox = new TextBox { Text = draft.Arguments, PlaceholderText = "e.g. -log -game cstrike" };
            var content = new StackPanel();
            content.Children.Add(new TextBlock { Text = "Live Tile name:", TextWrapping = TextWrapping.Wrap });
            content.Children.Add(tileNameBox);
            content.Children.Add(new TextBlock { Text = "Command line arguments:", TextWrapping = TextWrapping.Wrap });
            content.Children.Add(tileArgsBox);
            var autoLaunchBox = new CheckBox { Content = "Automatically launch", IsChecked = draft.AutoLaunch };
            content.Children.Add(autoLaunchBox);
            var iconRow = new Grid();
            iconRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            iconRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) });
            iconRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            var iconLabel = new TextBlock { FontSize = 18, Text = "Icon:", Margin = new Thickness(5), VerticalAlignment = VerticalAlignment.Center };
            var pickIconButton = new Button { Content = "Select", HorizontalAlignment = HorizontalAlignment.Stretch };
            var iconPreview = new Windows.UI.Xaml.Controls.Image {
                Source = new BitmapImage(new Uri(string.IsNullOrEmpty(draft.IconUri) ? DefaultTileIconUri : draft.IconUri)),
                Stretch = Windows.UI.Xaml.Media.Stretch.Uniform,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0)
            };
            Grid.SetColumn(iconLabel, 0);
            Grid.SetColumn(pickIconButton, 1);
            Grid.SetColumn(iconPreview, 2);
            iconRow.Children.Add(iconLabel);
            iconRow.Children.Add(pickIconButton);
            iconRow.Children.Add(iconPreview);
            content.Children.Add(iconRow);
            var scrollViewer = new ScrollViewer {
                Content = content,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                MaxHeight = Window.Current.Bounds.Height * 0.6
            };
            var dialog = new ContentDialog();
            dialog.Title = "XashWP Live Tile";
            dialog.Content = scrollViewer;
            dialog.PrimaryButtonText = "Create Live Tile";
            dialog.SecondaryButtonText = "Cancel";
            bool picking = false;
            pickIconButton.Click += (s, ee) => {
                picking = true;
                var values = new ApplicationDataCompositeValue();
                values["name"] = tileNameBox.Text;
                values["args"] = tileArgsBox.Text;
                values["auto"] = autoLaunchBox.IsChecked == true;
                values["icon"] = draft.IconUri ?? "";
                ApplicationData.Current.LocalSettings.Values[TileDraft.SettingsKey] = values;
                dialog.Hide();
                var picker = new FileOpenPicker();
                picker.ViewMode = PickerViewMode.Thumbnail;
                picker.SuggestedStartLocation = PickerLocationId.PicturesLibrary;
                foreach (string type in new[] { ".png", ".jpg", ".jpeg", ".bmp", ".gif" })
                    picker.FileTypeFilter.Add(type);
                picker.PickSingleFileAndContinue();
            };
            var result = await dialog.ShowAsync();
            if (picking)
                return;
            bool created = false;
            if (result == ContentDialogResult.Primary)
            {
                string iconUri = string.IsNullOrEmpty(draft.IconUri) ? DefaultTileIconUri : draft.IconUri;
                string tileId = string.Format("xashwp_{0:N}", Guid.NewGuid());
                string displayName = tileNameBox.Text;
                string tileTag = "tileTag={0}{1}";
                string argsString = Uri.EscapeDataString(tileArgsBox.Text);
                string autoString = autoLaunchBox.IsChecked == true ? "&auto=1" : "";
                var secondaryTile = new SecondaryTile(
                    tileId, displayName, string.Format(tileTag, argsString, autoString),
                    new Uri(iconUri), TileSize.Square150x150);
                secondaryTile.VisualElements.ShowNameOnSquare150x150Logo = true;
                created = await secondaryTile.RequestCreateAsync();
                if (!created)
                {
                    var failedDialog = new MessageDialog("Failed to create Live Tile", "XashWP\u1D2E\u1D31\u1D40\u1D2C");
                    failedDialog.Commands.Add(new UICommand("OK"));
                    await failedDialog.ShowAsync();
                }
            }
            if (!created)
                await DeleteTileIconAsync(draft.IconUri);
            TileDraft.Clear();
        }
        static async Task DeleteTileIconAsync(string iconUri)
        {
            try
            {
                if (string.IsNullOrEmpty(iconUri) || !iconUri.StartsWith(TileIconUriPrefix, StringComparison.Ordinal))
                    return;
                StorageFolder folder = await ApplicationData.Current.LocalFolder.GetFolderAsync(TileIconFolder);
                StorageFile file = await folder.GetFileAsync(iconUri.Substring(TileIconUriPrefix.Length));
                await file.DeleteAsync();
            }
            catch (Exception) { }
        }

        async void resetCacheButton_Click(object sender, RoutedEventArgs e)
        {
            var confirm = new MessageDialog("Warning: this deletes the file list cache, the map load cache and the compiled shader cache of every mod folder. They are rebuilt automatically as you play, so the next launch/map load will be slower once a map/shader. Are you sure you want to reset cache?", "XashWP\u1D2E\u1D31\u1D40\u1D2C");
            confirm.Commands.Add(new UICommand("Yes", async cmd => {
                bool failed = false;
                foreach (string file in new string[] { "xashfs_cache.txt", "xashfs_prefetch.txt" })
                {
                    try
                    {
                        await (await ApplicationData.Current.LocalFolder.GetFileAsync(file)).DeleteAsync();
                    }
                    catch (FileNotFoundException) { }
                    catch (Exception) { failed = true; }
                }
                try
                {
                    StorageFolder picturesXash = await KnownFolders.PicturesLibrary.GetFolderAsync("xash");
                    foreach (StorageFolder modFolder in await picturesXash.GetFoldersAsync())
                    {
                        try
                        {
                            await (await modFolder.GetFolderAsync("shadercache")).DeleteAsync();
                        }
                        catch (FileNotFoundException) { }
                        catch (Exception) { failed = true; }
                    }
                }
                catch (FileNotFoundException) { }
                catch (Exception) { failed = true; }
                var resultDialog = new MessageDialog(failed ? "Some cache files could not be deleted" : "Cache reset", "XashWP\u1D2E\u1D31\u1D40\u1D2C");
                resultDialog.Commands.Add(new UICommand("OK"));
                await resultDialog.ShowAsync();
            }));
            confirm.Commands.Add(new UICommand("No"));
            confirm.DefaultCommandIndex = 1;
            confirm.CancelCommandIndex = 1;
            await confirm.ShowAsync();
        }

        async void checkForUpdatesCheck_Checked(object sender, RoutedEventArgs e)
        {
            if (checkForUpdatesCheck.IsChecked == true && !_loadingSettings)
            {
                var noteDialog = new MessageDialog("Please note that this BETA implementation of update check only checks for updates, not downloads or installs them.", "XashWP\u1D2E\u1D31\u1D40\u1D2C");
                noteDialog.Commands.Add(new UICommand("OK"));
                await noteDialog.ShowAsync();
                CheckForUpdatesAsync();
            }
        } 
        async void OnLoaded(object s, RoutedEventArgs e)
        {
            UpdateDevWarning();
            _loaded = true;
            if (_pendingResume)
            {
                _pendingResume = false;
                ResumeTileDialogAsync(_pendingPickedFile);
                return;
            }
            if (_pendingAutoLaunch)
            {
                _pendingAutoLaunch = false;
                LaunchGameAsync();
                return;
            }
            if (!_updateChecked && checkForUpdatesCheck.IsChecked == true)
                CheckForUpdatesAsync();
            try
            {
                var folder = await ApplicationData.Current.LocalFolder.GetFolderAsync(TileIconFolder);
                var secondaryTiles = await SecondaryTile.FindAllAsync();
                var referenced = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var tile in secondaryTiles)
                {
                    var logo = tile.VisualElements.Square150x150Logo;
                    if (logo == null)
                        return;
                    referenced.Add(logo.ToString());
                }
                var draft = TileDraft.Load();
                if (draft != null && !string.IsNullOrEmpty(draft.IconUri))
                    referenced.Add(draft.IconUri);
                foreach (var file in await folder.GetFilesAsync())
                {
                    if (referenced.Contains(TileIconUriPrefix + file.Name))
                        continue;
                    await file.DeleteAsync();
                }
            }
            catch (Exception) { }
        }

        void settingCheck_Changed(object s, RoutedEventArgs e)
        {
            SaveSettings();
        }
        void argsBox_TextChanged(object s, TextChangedEventArgs e)
        {
            UpdateDevWarning();
            SaveSettings();
        }

        void pixelFormatList_SelectionChanged(object s, SelectionChangedEventArgs e)
        {
            SaveSettings();
        }

        void renderSizeSlider_ValueChanged(object s, RangeBaseValueChangedEventArgs e)
        {
            UpdateRenderSizeText();
            SaveSettings();
        }
        void lookSlider_ValueChanged(object s, RangeBaseValueChangedEventArgs e)
        {
            UpdateSensitivityTexts();
            SaveSettings();
        }
        void moveSlider_ValueChanged(object s, RangeBaseValueChangedEventArgs e)
        {
            UpdateSensitivityTexts();
            SaveSettings();
        }
    }
}
