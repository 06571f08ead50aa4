using System.Windows;
using System.Windows.Media;

namespace ElneRex.Extensions
{
    public static class DependencyObjectExtension
    {
        /// <summary>
        /// Walks up the visual tree and returns the nearest ancestor of type T, or null when the
        /// root is reached.
        /// </summary>
        public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null)
            {
                return null;
            }

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;

            // Recursion depth equals the distance to the match or the root, one frame per visual
            // level.
            return parent
                ?? parentObject.FindParent<T>();
        }
    }
}
