/*
 * One program found for an extension: a display name, the bare executable path, and its full
 * command line.
 */
namespace Velnetro.Components.FileAssociations.Model
{
    internal class ExeDescriptor
    {
        #region Proprerties

        public string ExeName { get; set; }
        public string ExePath { get; set; }
        public string ExePathWithArguments { get; set; }

        #endregion
    }
}
