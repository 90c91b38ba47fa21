/*
 * Reads a tile draft from one composite value under SettingsKey in local settings, or removes that
 * value. Load returns null when the stored value is not a composite.
 */
using System;
using System.Collections.Generic;
using Windows.ApplicationModel.Activation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Navigation;

namespace XashWP
{
    public sealed class TileDraft
    {
        /// <summary>
        /// Any field whose key is missing from the stored composite keeps these defaults.
        /// </summary>
        public String Name = "XashWP Live Tile", Arguments = "", IconUri = "";

        public Boolean AutoLaunch = false;

        public const string SettingsKey = "tileDraft";

        public static TileDraft Load()
        {
            var props = ApplicationData.Current.LocalSettings.Values;
            var compositeValue = props[TileDraft.SettingsKey] as ApplicationDataCompositeValue;
            if (compositeValue == null)
                return null;
            var draft = new TileDraft();
            if (compositeValue.ContainsKey("name"))
                draft.Name = (string)compositeValue["name"];
            if (compositeValue.ContainsKey("args"))
                draft.Arguments = (string)compositeValue["args"];
            if (compositeValue.ContainsKey("auto"))
                draft.AutoLaunch = (bool)compositeValue["auto"];
            if (compositeValue.ContainsKey("icon"))
                draft.IconUri = (string)compositeValue["icon"];
            return draft;
        }

        public static void Clear()
        {
            ApplicationData.Current.LocalSettings.Values.Remove(TileDraft.SettingsKey);
        }
    }
}
