using System.Windows;
using System.Windows.Media;

namespace LanleTia.Library.Helpers
{
    /// <summary>
    /// Walks the WPF visual tree (and the logical tree where the visual one ends).
    /// </summary>
    public static class WPFHelper
    {
        /// <summary>
        /// Returns the element itself or its nearest ancestor of type T, or null.
        /// </summary>
        public static T GetParentDependencyObject<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject current = element;
            while (current != null)
            {
                T found = current as T;
                if (found != null)
                {
                    return found;
                }
                current = GetParent(current);
            }
            return null;
        }

        /// <summary>
        /// Returns the first descendant of type T whose Name is the given name, or null.
        /// </summary>
        public static T FindChildByName<T>(this DependencyObject parent, string name) where T : FrameworkElement
        {
            if (parent == null)
            {
                return null;
            }

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int index = 0; index < count; index++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, index);
                T typedChild = child as T;
                if (typedChild != null && typedChild.Name == name)
                {
                    return typedChild;
                }

                T found = FindChildByName<T>(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first descendant of type T (depth first), or null.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int index = 0; index < count; index++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, index);
                T typedChild = child as T;
                if (typedChild != null)
                {
                    return typedChild;
                }

                T found = FindVisualChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(element);
                if (parent != null)
                {
                    return parent;
                }
            }
            return LogicalTreeHelper.GetParent(element);
        }
    }
}
