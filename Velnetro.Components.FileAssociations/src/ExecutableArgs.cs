/*
 * Immutable pair of a program path and its argument string, as built by ReplaceExecutableArgs.
 */
namespace Velnetro.Components.FileAssociations
{
    public class ExecutableArgs
    {
        public ExecutableArgs(string exe, string args)
        {
            Exe = exe;
            Args = args;
        }

        public string Exe { get; }

        public string Args { get; }
    }
}
