// Stand-in for the Unity engine (Resources): not Unity's code. Loads the asset files of a folder under
// any Resources folder beside the program, one object a file, named after it, the same object on every load.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var assets = new List<T>();
            foreach (var root in Directory.GetDirectories(AppContext.BaseDirectory, "Resources", SearchOption.AllDirectories))
            {
                var folder = Path.Combine(root, path);
                if (!Directory.Exists(folder))
                    continue;
                var files = Directory.GetFiles(folder);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (var file in files)
                {
                    if (!loaded.TryGetValue(file, out Object asset))
                    {
                        // Every file becomes a T here, whereas Unity types each asset by its
                        // content.
                        asset = (Object)Activator.CreateInstance(typeof(T));
                        asset.name = Path.GetFileNameWithoutExtension(file);
                        loaded[file] = asset;
                    }
                    if (asset is T typed)
                        assets.Add(typed);
                }
            }
            return assets.ToArray();
        }
    }
}
