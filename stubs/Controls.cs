// Stand-in for Windows Runtime XAML (Windows.UI.Xaml, its controls, media, documents and navigation,
// Windows.UI.Core's dispatcher, Windows.UI colours and Windows.UI.Text font weights) on the stand-in
// phone of ../shared/PLATFORM.md: plain state in properties and the events that the app listens to,
// raised when the property changes. No styles, no drawing, no layout beyond the screen's size.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Windows.UI.Core;
using Windows.UI.Text;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace Windows.Foundation
{
    public record struct Rect(double X, double Y, double Width, double Height);
}

namespace Windows.UI
{
    public record struct Color(byte A, byte R, byte G, byte B)
    {
        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color(a, r, g, b);
    }

    public static class Colors
    {
        public static Color CornflowerBlue => Color.FromArgb(255, 100, 149, 237);
        public static Color LightBlue => Color.FromArgb(255, 173, 216, 230);
    }
}

namespace Windows.UI.Text
{
    public record struct FontWeight(ushort Weight);

    public static class FontWeights
    {
        public static FontWeight Normal => new FontWeight(400);
        public static FontWeight Bold => new FontWeight(700);
    }
}

namespace Windows.UI.Core
{
    public enum CoreDispatcherPriority { Normal = 0 }

    public delegate void DispatchedHandler();

    public sealed class CoreDispatcher
    {
        internal static readonly CoreDispatcher Phone = new CoreDispatcher();

        /// <summary>Queues the callback on the phone's UI thread; the task ends when it has run.</summary>
        public Task RunAsync(CoreDispatcherPriority priority, DispatchedHandler agileCallback)
        {
            var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            // The priority argument is ignored and every callback joins the same queue, while
            // UWP's dispatcher orders queued work by priority.
            Windows.UI.Xaml.StandInPhone.Post(() =>
            {
                try { agileCallback(); }
                finally { done.SetResult(); }
            });
            return done.Task;
        }
    }
}

namespace Windows.UI.Xaml
{
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { NoWrap = 1, Wrap = 2 }
    public enum GridUnitType { Auto, Star = 2 }

    public record struct Thickness(double Left, double Top, double Right, double Bottom)
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) { }
    }

    public record struct GridLength(double Value, GridUnitType GridUnitType)
    {
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
    }

    public class RoutedEventArgs : EventArgs { }
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public sealed class SizeChangedEventArgs : RoutedEventArgs { }
    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public class DependencyObject
    {
        public CoreDispatcher Dispatcher => CoreDispatcher.Phone;
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
    }

    public class FrameworkElement : UIElement
    {
        /// <summary>The elements that the loaded XAML named, for FindName.</summary>
        internal readonly Dictionary<string, object> NameScope = new Dictionary<string, object>();
        internal int GridColumn;

        public string Name { get; set; }
        public object Tag { get; set; }
        public double Height { get; set; } = double.NaN;
        public double MaxHeight { get; set; } = double.PositiveInfinity;
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;
        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;
        public double ActualWidth { get; private set; }
        public double ActualHeight { get; private set; }

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event SizeChangedEventHandler SizeChanged;

        public object FindName(string name) => NameScope.TryGetValue(name, out var element) ? element : null;

        internal void RaiseLoaded(bool loaded) => (loaded ? Loaded : Unloaded)?.Invoke(this, new RoutedEventArgs());

        internal void Resize(double width, double height)
        {
            if (width == ActualWidth && height == ActualHeight)
                return;
            ActualWidth = width;
            ActualHeight = height;
            SizeChanged?.Invoke(this, new SizeChangedEventArgs());
        }
    }
}

namespace Windows.UI.Xaml.Media
{
    public enum Stretch { Uniform = 2 }

    public class Brush { }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class ImageSource { }
}

namespace Windows.UI.Xaml.Media.Imaging
{
    public sealed class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
    }
}

namespace Windows.UI.Xaml.Documents
{
    public class Inline
    {
        public FontWeight FontWeight { get; set; } = FontWeights.Normal;
    }

    public sealed class Run : Inline
    {
        public string Text { get; set; } = "";
    }
}

namespace Windows.UI.Xaml.Navigation
{
    public sealed class NavigationEventArgs
    {
        internal NavigationEventArgs(object parameter) { Parameter = parameter; }
        public object Parameter { get; }
    }
}

namespace Windows.UI.Xaml.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
        internal void RaiseClick() => Click?.Invoke(this, new RoutedEventArgs());
    }

    public class ToggleButton : ButtonBase
    {
        bool? _isChecked = false;

        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked == value)
                    return;
                _isChecked = value;
                (value == true ? Checked : Unchecked)?.Invoke(this, new RoutedEventArgs());
            }
        }

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;
    }

    public sealed class RangeBaseValueChangedEventArgs : RoutedEventArgs
    {
        internal RangeBaseValueChangedEventArgs(double oldValue, double newValue) { OldValue = oldValue; NewValue = newValue; }
        public double OldValue { get; }
        public double NewValue { get; }
    }

    public delegate void RangeBaseValueChangedEventHandler(object sender, RangeBaseValueChangedEventArgs e);

    public class RangeBase : Control
    {
        double _value;

        public double Minimum { get; set; }
        public double Maximum { get; set; } = 100;

        /// <summary>Kept between Minimum and Maximum.</summary>
        public double Value
        {
            get => _value;
            set
            {
                var old = _value;
                _value = Math.Max(Minimum, Math.Min(Maximum, value));
                if (old != _value)
                    ValueChanged?.Invoke(this, new RangeBaseValueChangedEventArgs(old, _value));
            }
        }

        public event RangeBaseValueChangedEventHandler ValueChanged;
    }
}

namespace Windows.UI.Xaml.Controls
{
    public enum ScrollBarVisibility { Disabled, Auto }
    public enum ContentDialogResult { None, Primary, Secondary }

    public sealed class TextChangedEventArgs : RoutedEventArgs { }
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);
    public sealed class SelectionChangedEventArgs : RoutedEventArgs { }
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class Control : FrameworkElement
    {
        public double FontSize { get; set; } = 15;
        public Brush Foreground { get; set; }
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }
    }

    public class Page : UserControl
    {
        public Frame Frame { get; internal set; }
        protected internal virtual void OnNavigatedTo(NavigationEventArgs e) { }
    }

    public class Frame : ContentControl
    {
        public bool Navigate(Type sourcePageType) => Navigate(sourcePageType, null);

        /// <summary>Creates the page, makes it the content, calls its OnNavigatedTo, then the phone shows it.</summary>
        public bool Navigate(Type sourcePageType, object parameter)
        {
            // No back stack is kept, so there is no GoBack, and no Navigating or Navigated event
            // is raised, unlike UWP's Frame.
            var page = (Page)Activator.CreateInstance(sourcePageType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DoNotWrapExceptions, null, null, null);
            page.Frame = this;
            Content = page;
            page.OnNavigatedTo(new NavigationEventArgs(parameter));
            StandInPhone.Show();
            return true;
        }
    }

    public class Panel : FrameworkElement
    {
        public IList<UIElement> Children { get; } = new List<UIElement>();
    }

    public class StackPanel : Panel { }

    public sealed class ColumnDefinition
    {
        public GridLength Width { get; set; }
    }

    public class Grid : Panel
    {
        public IList<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
        public static void SetColumn(FrameworkElement element, int value) => element.GridColumn = value;
    }

    public class SwapChainPanel : Grid { }

    public class ScrollViewer : ContentControl
    {
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
    }

    public sealed class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public IList<Inline> Inlines { get; } = new List<Inline>();
        public double FontSize { get; set; } = 15;
        public Brush Foreground { get; set; }
        public FontWeight FontWeight { get; set; } = FontWeights.Normal;
        public TextWrapping TextWrapping { get; set; } = TextWrapping.NoWrap;
    }

    public sealed class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; }
    }

    public class Button : ButtonBase { }
    public class HyperlinkButton : ButtonBase { }
    public class CheckBox : ToggleButton { }

    public class TextBox : Control
    {
        string _text = "";

        public string PlaceholderText { get; set; } = "";

        public string Text
        {
            get => _text;
            set
            {
                if (_text == (value ?? ""))
                    return;
                _text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            }
        }

        public event TextChangedEventHandler TextChanged;
    }

    public class ItemsControl : Control
    {
        public IList<object> Items { get; } = new List<object>();
    }

    public class ComboBoxItem : ContentControl
    {
        public bool IsSelected { get; set; }
    }

    public class ComboBox : ItemsControl
    {
        /// <summary>The item whose IsSelected is set; setting it selects that item alone.</summary>
        public object SelectedItem
        {
            // Only ComboBoxItem entries can be selected, so a plain object in Items is never
            // returned, while UWP's ComboBox can select any item.
            get => Items.FirstOrDefault(item => (item as ComboBoxItem)?.IsSelected == true);
            set
            {
                if (value == SelectedItem)
                    return;
                // A value that is not a ComboBoxItem clears every selection and still raises
                // SelectionChanged, and SelectedItem then reads null.
                foreach (var item in Items.OfType<ComboBoxItem>())
                    item.IsSelected = item == value;
                // These event args carry no AddedItems or RemovedItems, which UWP's
                // SelectionChangedEventArgs provides.
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;
    }

    public class Slider : RangeBase
    {
        public double StepFrequency { get; set; } = 1;
    }

    public class ContentDialog : ContentControl
    {
        TaskCompletionSource<ContentDialogResult> _answer;

        public object Title { get; set; }
        public string PrimaryButtonText { get; set; } = "";
        public string SecondaryButtonText { get; set; } = "";

        /// <summary>Opens the dialog on the phone; ends with the button that closes it.</summary>
        public Task<ContentDialogResult> ShowAsync()
        {
            _answer = new TaskCompletionSource<ContentDialogResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            StandInPhone.Open(this);
            return _answer.Task;
        }

        public void Hide() => Close(ContentDialogResult.None);

        internal void Close(ContentDialogResult result)
        {
            if (StandInPhone.Close(this))
                _answer.SetResult(result);
        }
    }
}
