using System.Windows;
using System.Windows.Media;

namespace Velnetro.Components.Common
{
	public static class DependencyObjectExtensions
	{
		/// <summary>
		/// The nearest ancestor of type T, following the logical parent and, where there is none,
		/// the visual one; null when no ancestor is a T.
		/// </summary>
		public static T GetParent<T>(this DependencyObject element) where T : DependencyObject
		{
			for (var parent = GetParent(element); parent != null; parent = GetParent(parent))
			{
				if (parent is T found)
				{
					return found;
				}
			}

			return null;
		}

		private static DependencyObject GetParent(DependencyObject element)
		{
			return LogicalTreeHelper.GetParent(element) ?? (element is Visual ? VisualTreeHelper.GetParent(element) : null);
		}
	}
}
