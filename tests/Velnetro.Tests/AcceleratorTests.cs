/*
 * Checks the two accelerator helpers. EscapeAccelerateChar doubles every underscore so that WPF
 * shows it literally, and ReplaceAccelerator turns Win32-style & markers into WPF underscores,
 * with && becoming __. Both pass null through unchanged.
 */
using Velnetro.Components.Common;
using Velnetro.Components.View.WindowButtons;
using Xunit;

namespace Velnetro.Tests
{
    public class AcceleratorTests
    {
        [Theory]
        [InlineData("a_b_", "a__b__")]
        [InlineData("Save", "Save")]
        [InlineData(" ", " ")]
        [InlineData(null, null)]
        public void EscapeAccelerateChar_doubles_underscores(string text, string escaped)
        {
            Assert.Equal(escaped, MenuHelper.EscapeAccelerateChar(text));
        }

        [Theory]
        [InlineData("&Save && E&xit", "_Save __ E_xit")]
        [InlineData("", "")]
        [InlineData(null, null)]
        public void ReplaceAccelerator_turns_ampersands_into_underscores(string text, string replaced)
        {
            Assert.Equal(replaced, WindowButtonsHelper.ReplaceAccelerator(text));
        }
    }
}
