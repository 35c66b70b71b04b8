/*
 * Kinds of window button, with Unkwnown as the zero default value.
 */
namespace Velnetro.Components.View.WindowButtons
{
	public enum WindowButtonType
	{
		Unkwnown,
		Ok,
		Cancel,
		Back
	}
}
