/*
 * Handler signature for a change of the current color, with routed arguments.
 */
using System.Windows;

namespace ColorPicker
{
	public delegate void CurrentColorChanged(object sender, RoutedEventArgs args);
}
