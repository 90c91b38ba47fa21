// Stand-in for Windows.Storage (app data, settings, folders, files, streams, the file picker) and the
// activation arguments, over the phone's folder (PHONE_DIR) through System.IO: local/ is the app's
// local folder, Pictures/ the pictures library, settings.json the local settings (../shared/PLATFORM.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml;

namespace Windows.Foundation.Collections
{
    public interface IPropertySet
    {
        /// <summary>Null for an absent key.</summary>
        object this[string key] { get; set; }
        bool ContainsKey(string key);
        bool Remove(string key);
    }
}

namespace Windows.Storage.Streams
{
    /// <summary>
    /// Declares no members, unlike Windows, whose stream has a size, a position and read and write
    /// methods; the file is reached only through the internal Stream.
    /// </summary>
    public interface IRandomAccessStream : IDisposable { }

    sealed class FileRandomAccessStream : IRandomAccessStream
    {
        internal FileRandomAccessStream(Stream stream) { Stream = stream; }
        internal Stream Stream { get; }
        public void Dispose() => Stream.Dispose();
    }
}

namespace Windows.Storage
{
    /// <summary>
    /// Only two of Windows' collision options exist here; GenerateUniqueName and FailIfExists are
    /// absent.
    /// </summary>
    public enum CreationCollisionOption { ReplaceExisting = 1, OpenIfExists = 3 }
    public enum FileAccessMode { Read, ReadWrite }

    public sealed class ApplicationData
    {
        public static ApplicationData Current { get; } = new ApplicationData();
        public StorageFolder LocalFolder => new StorageFolder(StandInPhone.Folder("local"));
        public ApplicationDataContainer LocalSettings { get; } = new ApplicationDataContainer();
    }

    /// <summary>Values is read from settings.json at start and written to it at each change.</summary>
    public sealed class ApplicationDataContainer
    {
        static string SettingsFile => StandInPhone.File("settings.json");

        public ApplicationDataContainer()
        {
            var values = File.Exists(SettingsFile) ? (ApplicationDataCompositeValue)FromJson(JsonDocument.Parse(File.ReadAllText(SettingsFile)).RootElement) : new ApplicationDataCompositeValue();
            values.Changed = () => File.WriteAllText(SettingsFile, ToJson(values).ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            Values = values;
        }

        public IPropertySet Values { get; }

        // Strings, bools, whole numbers and composite values keep their type; any other number is read as a double.
        static object FromJson(JsonElement json) => json.ValueKind switch
        {
            JsonValueKind.Object => json.EnumerateObject().Aggregate(new ApplicationDataCompositeValue(), (composite, p) => { composite.Map[p.Name] = FromJson(p.Value); return composite; }),
            JsonValueKind.Number => json.TryGetInt32(out var whole) ? (object)whole : json.GetDouble(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            _ => json.GetString()
        };

        /// <summary>
        /// A double with a whole value, such as 1.0, is written as 1 and so is read back as an int,
        /// whereas Windows settings keep each value's type.
        /// </summary>
        static JsonNode ToJson(object value) => value is ApplicationDataCompositeValue composite
            ? new JsonObject(composite.Map.Select(p => KeyValuePair.Create(p.Key, ToJson(p.Value))))
            : JsonSerializer.SerializeToNode(value);
    }

    public class ApplicationDataCompositeValue : IPropertySet
    {
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();
        internal Action Changed = () => { };

        public object this[string key]
        {
            get => Map.GetValueOrDefault(key);
            set { Map[key] = value; Changed(); }
        }

        public bool ContainsKey(string key) => Map.ContainsKey(key);

        public bool Remove(string key)
        {
            if (!Map.Remove(key))
                return false;
            Changed();
            return true;
        }
    }

    public static class KnownFolders
    {
        public static StorageFolder PicturesLibrary => new StorageFolder(StandInPhone.Folder("Pictures"));
    }

    public sealed class StorageFolder
    {
        internal StorageFolder(string path) { Path = path; }

        public string Path { get; }

        string Child(string name) => global::System.IO.Path.Combine(Path, name);

        /// <summary>
        /// A missing folder or file throws at the call itself, not when the returned operation is
        /// awaited as in Windows.
        /// </summary>
        public Task<StorageFolder> GetFolderAsync(string name) => Directory.Exists(Child(name))
            ? Task.FromResult(new StorageFolder(Child(name)))
            : throw new FileNotFoundException("The folder was not found.", Child(name));

        public Task<StorageFile> GetFileAsync(string name) => File.Exists(Child(name))
            ? Task.FromResult(new StorageFile(Child(name)))
            : throw new FileNotFoundException("The file was not found.", Child(name));

        public Task<IReadOnlyList<StorageFolder>> GetFoldersAsync() =>
            Task.FromResult<IReadOnlyList<StorageFolder>>(Directory.GetDirectories(Path).Order().Select(p => new StorageFolder(p)).ToList());

        public Task<IReadOnlyList<StorageFile>> GetFilesAsync() =>
            Task.FromResult<IReadOnlyList<StorageFile>>(Directory.GetFiles(Path).Order().Select(p => new StorageFile(p)).ToList());

        public Task<StorageFolder> CreateFolderAsync(string desiredName, CreationCollisionOption options)
        {
            if (options == CreationCollisionOption.ReplaceExisting && Directory.Exists(Child(desiredName)))
                Directory.Delete(Child(desiredName), true);
            return Task.FromResult(new StorageFolder(Directory.CreateDirectory(Child(desiredName)).FullName));
        }

        public Task<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options)
        {
            if (options == CreationCollisionOption.ReplaceExisting || !File.Exists(Child(desiredName)))
                File.Create(Child(desiredName)).Dispose();
            return Task.FromResult(new StorageFile(Child(desiredName)));
        }

        /// <summary>Removes the folder with all it holds.</summary>
        public Task DeleteAsync()
        {
            Directory.Delete(Path, true);
            return Task.CompletedTask;
        }
    }

    public sealed class StorageFile
    {
        internal StorageFile(string path) { Path = path; }

        public string Path { get; }
        public string Name => global::System.IO.Path.GetFileName(Path);

        public Task<IRandomAccessStream> OpenAsync(FileAccessMode accessMode) => Task.FromResult<IRandomAccessStream>(new FileRandomAccessStream(accessMode == FileAccessMode.Read
            ? new FileStream(Path, FileMode.Open, FileAccess.Read)
            : new FileStream(Path, FileMode.OpenOrCreate, FileAccess.ReadWrite)));

        public Task DeleteAsync()
        {
            File.Delete(Path);
            return Task.CompletedTask;
        }
    }
}

namespace Windows.Storage.Pickers
{
    public enum PickerViewMode { Thumbnail = 1 }
    public enum PickerLocationId { PicturesLibrary = 6 }

    public sealed class FileOpenPicker
    {
        public PickerViewMode ViewMode { get; set; }
        public PickerLocationId SuggestedStartLocation { get; set; }
        public IList<string> FileTypeFilter { get; } = new List<string>();

        /// <summary>Opens the picker; the phone's `pick` command answers it through Application.OnActivated.</summary>
        public void PickSingleFileAndContinue()
        {
            StandInPhone.PickerOpen = true;
            Console.WriteLine("phone: file picker open " + string.Join(" ", FileTypeFilter));
        }
    }
}

namespace Windows.ApplicationModel.Activation
{
    public interface IActivatedEventArgs { }

    public sealed class LaunchActivatedEventArgs : IActivatedEventArgs
    {
        internal LaunchActivatedEventArgs(string arguments) { Arguments = arguments; }
        public string Arguments { get; }
    }

    public sealed class FileOpenPickerContinuationEventArgs : IActivatedEventArgs
    {
        internal FileOpenPickerContinuationEventArgs(IReadOnlyList<StorageFile> files) { Files = files; }
        public IReadOnlyList<StorageFile> Files { get; }
    }
}
