/*
 * Replaces the merged dictionaries of the given ResourceDictionary with a single dictionary loaded
 * from a relative XAML URI taken from StringTable, so after the call rd merges exactly that one
 * dictionary.
 */
using ALARM_CLOCK_WPF;
using System;
using System.Resources;
using System.Windows;
using System.Runtime.CompilerServices;


namespace ThemeResources
{
    class ThemeLoader
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyTheme(ResourceDictionary rd)
        {
            string str = StringTable.Get(5870);
            Uri uri = new Uri(str, UriKind.Relative);
            // LoadComponent builds the XAML afresh on every call.
            ResourceDictionary res = Application.LoadComponent(uri) as ResourceDictionary;
            System.Collections.ObjectModel.Collection<ResourceDictionary> mergedDictionaries = rd.MergedDictionaries;
            if (mergedDictionaries.Count > 0)
            {
                mergedDictionaries.Clear();
            }
            mergedDictionaries.Add(res);
        }
    }
}
