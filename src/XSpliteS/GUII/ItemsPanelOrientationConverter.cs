/*
 * Chooses the orientation of a tree item's child panel in a WPF binding: given an ItemsPresenter,
 * it returns Horizontal when the owning TreeViewItem sits directly in a TreeView, and Vertical
 * otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace XSpliteS.GUII
{
	public class ItemsPanelOrientationConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			ItemsPresenter itemsPresenter = value as ItemsPresenter;
			// Any other input returns Binding.DoNothing, which leaves the target value unchanged.
			if (itemsPresenter == null)
			{
				return Binding.DoNothing;
			}

			TreeViewItem treeViewItem = itemsPresenter.TemplatedParent as TreeViewItem;
			if (treeViewItem == null)
			{
				return Binding.DoNothing;
			}

			bool isRoot = ItemsControl.ItemsControlFromItemContainer(treeViewItem) is TreeView;

			return isRoot ? Orientation.Horizontal : Orientation.Vertical;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException("Cannot convert back.");
		}
	}
}
