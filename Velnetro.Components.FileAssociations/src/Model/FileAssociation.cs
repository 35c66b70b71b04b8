/*
 * Holds one extension's launch settings: the extension, how files of that type are opened, and an
 * optional list of command lines.
 */
using System.Collections.Generic;

namespace Velnetro.Components.FileAssociations.Model
{
    public class FileAssociation
    {
        #region Field

        private CallMode? _callMode;

        #endregion

        #region Proprerties

        public string Extension { get; set; }
        /// <summary>
        /// An unset mode defaults to CallSystemDefault for the empty extension and to AlwaysAsk for
        /// any other; any assigned value, AlwaysAsk included, overrides that default.
        /// </summary>
        public CallMode CallMode
        {
            get
            {
                if (_callMode != null) { return _callMode.Value; }

                if(Extension == string.Empty) { return CallMode.CallSystemDefault; }

                return CallMode.AlwaysAsk;
            }
            set => _callMode = value;
        }

        public List<string> ExecutableList { get; set; }

        #endregion
    }

    public enum CallMode
    {
        AlwaysAsk,
        CallFirstConfigured,
        CallSystemDefault
    }
}
