#pragma warning disable 1591

namespace App.Themes {
    
    
    /// <summary>
    /// Loads the packaged theme and merges it into a resource dictionary.
    /// </summary>
    internal class ThemeLoader {
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void MergeThemeDictionary(global::System.Windows.ResourceDictionary target) {
            
            global::System.Uri resourceLocater = new global::System.Uri(ResourcePaths.puBg24MZtc(5722), global::System.UriKind.Relative);
            
            global::System.Windows.ResourceDictionary theme = global::System.Windows.Application.LoadComponent(resourceLocater) as global::System.Windows.ResourceDictionary;
            
            global::System.Collections.ObjectModel.Collection<global::System.Windows.ResourceDictionary> merged = target.MergedDictionaries;
            if (merged.Count > 0) {
                merged.Clear();
            }
            merged.Add(theme);
        }
    }
}

#pragma warning restore 1591
