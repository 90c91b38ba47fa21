// Stand-in for Windows.UI.Xaml.Application and Window: Start runs the stand-in phone (StandInPhone.cs) and
// LoadComponent is the XAML loader of ../shared/PLATFORM.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace Windows.UI.Xaml
{
    public sealed class ApplicationInitializationCallbackParams { }
    public delegate void ApplicationInitializationCallback(ApplicationInitializationCallbackParams p);

    public sealed class UnhandledExceptionEventArgs
    {
        /// <summary>
        /// Only the exception's message is kept, while UWP's UnhandledExceptionEventArgs also
        /// exposes the Exception itself.
        /// </summary>
        internal UnhandledExceptionEventArgs(Exception exception) { Message = exception.Message; }
        public string Message { get; }
        public bool Handled { get; set; }
    }

    public delegate void UnhandledExceptionEventHandler(object sender, UnhandledExceptionEventArgs e);

    public class Application
    {
        public Application() { Current = this; }

        internal static Application Current { get; private set; }

        public event UnhandledExceptionEventHandler UnhandledException;

        protected internal virtual void OnLaunched(LaunchActivatedEventArgs args) { }
        protected internal virtual void OnActivated(IActivatedEventArgs args) { }

        /// <summary>Raises UnhandledException; true when a handler marked it handled.</summary>
        internal bool Handle(Exception exception)
        {
            var args = new UnhandledExceptionEventArgs(exception);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }

        public static void Start(ApplicationInitializationCallback callback) => StandInPhone.Run(callback);

        /// <summary>
        /// Loads the XAML file from the app's folder into the component: the root element is the
        /// component, every other element a new instance of its type.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            var root = XDocument.Load(Path.Combine(AppContext.BaseDirectory, resourceLocator.AbsolutePath.TrimStart('/'))).Root;
            Fill(component, root, component, (component as FrameworkElement)?.NameScope);
        }

        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        static void Fill(object target, XElement element, object component, Dictionary<string, object> names)
        {
            foreach (var attribute in element.Attributes())
            {
                if (attribute.Name == X + "Name")
                {
                    ((FrameworkElement)target).Name = attribute.Value;
                    if (names != null)
                        names[attribute.Value] = target;
                }
                // xmlns, x:Class, attached properties and {ThemeResource ...} values are left out.
                else if (attribute.Name.Namespace == XNamespace.None && !attribute.Name.LocalName.Contains('.') && !attribute.Value.StartsWith("{"))
                    Set(target, attribute.Name.LocalName, attribute.Value, component);
            }
            foreach (var child in element.Elements().Where(e => !e.Name.LocalName.Contains('.')))
            {
                var ns = child.Name.NamespaceName.StartsWith("using:") ? child.Name.NamespaceName.Substring(6) : "Windows.UI.Xaml.Controls";
                // An element type that no loaded assembly defines makes First throw
                // InvalidOperationException here, where UWP's XAML loader raises a
                // XamlParseException.
                var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(ns + "." + child.Name.LocalName)).First(t => t != null);
                var item = Activator.CreateInstance(type);
                Fill(item, child, component, names);
                if (target is Panel panel)
                    panel.Children.Add((UIElement)item);
                else if (target is ItemsControl items)
                    items.Items.Add(item);
                else
                    target.GetType().GetProperty("Content").SetValue(target, item);
            }
        }

        static void Set(object target, string name, string value, object component)
        {
            var property = target.GetType().GetProperty(name);
            if (property != null)
            {
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                object parsed = type == typeof(string) || type == typeof(object) ? value
                    : type == typeof(double) ? double.Parse(value, CultureInfo.InvariantCulture)
                    : type == typeof(bool) ? bool.Parse(value)
                    : type.IsEnum ? Enum.Parse(type, value, true)
                    : type == typeof(ImageSource) ? new BitmapImage(new Uri(value.Contains(':') ? value : "ms-appx:///" + value))
                    : null; // brushes, margins, font weights and other types are left out
                if (parsed != null)
                    property.SetValue(target, parsed);
                return;
            }
            var handler = target.GetType().GetEvent(name);
            if (handler != null)
                handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, component,
                    component.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)));
        }
    }

    public sealed class Window
    {
        UIElement _content;

        public static Window Current { get; } = new Window();

        /// <summary>Setting it shows the page that it is or holds.</summary>
        public UIElement Content
        {
            get => _content;
            set { _content = value; StandInPhone.Show(); }
        }

        /// <summary>
        /// The bounds are fixed phone sizes that depend only on orientation, while in UWP they
        /// follow the actual size of the window.
        /// </summary>
        public Rect Bounds => StandInPhone.Landscape ? new Rect(0, 0, 800, 450) : new Rect(0, 0, 450, 800);

        /// <summary>The stand-in phone shows the window from the start.</summary>
        public void Activate() { }
    }
}
