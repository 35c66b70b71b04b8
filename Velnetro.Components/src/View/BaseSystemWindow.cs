/*
 * Declares a WPF Window subclass that adds no members of its own.
 */
using System.Windows;

namespace Velnetro.Components.View
{
	public class BaseSystemWindow : Window
	{
	}
}
