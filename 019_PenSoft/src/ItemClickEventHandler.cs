/*
 * Handler signature for an item click, with routed event arguments.
 */
using System.Windows;

namespace PenSoft
{
	public delegate void ItemClickEventHandler(object sender, RoutedEventArgs e);
}
