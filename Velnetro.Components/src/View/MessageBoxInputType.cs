/*
 * Kinds of text input a message box may offer: none, one line, or several lines.
 */
namespace Velnetro.Components.View
{
	public enum MessageBoxInputType
	{
		None,
		SingleLine,
		MultiLine
	}
}
