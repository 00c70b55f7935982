using System;
using System.Windows;

namespace Helpers
{
    /// <summary>
    /// The icons (Geometry) of the tree and the menu, by key, from Styles/Icons.xaml.
    /// </summary>
    public static class StyleResourceDictionary
    {
        public static ResourceDictionary _styles;

        public static void InitStyleResourcesDictionary()
        {
            _styles = (ResourceDictionary)Application.LoadComponent(new Uri("/MVVM;component/src/styles/icons.xaml", UriKind.Relative));
        }
    }
}
