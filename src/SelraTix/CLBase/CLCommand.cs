using System;
using System.Linq;

namespace SelraTix.CLBase
{
    /// <summary>
    /// Base for commands, with the option parsing they share.
    /// </summary>
    public abstract class CLCommand : ICLCommand
    {
        public abstract string[] Commands { get; }

        public abstract void Execute(string[] args);

        public static bool ContainsParam(string[] args, CommandLineArg arg)
        {
            return args.Any(a => arg.Name.Equals(a, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The element after the option, unless it is missing or is another option; then the
        /// option's default value, else null.
        /// </summary>
        public static string GetParamValue(string[] args, CommandLineArg arg)
        {
            string value = GetParamValues(args, arg).FirstOrDefault();
            return value ?? arg.DefaultValue?.Invoke();
        }

        /// <summary>
        /// Every element after the option up to the next option.
        /// </summary>
        public static string[] GetParamValues(string[] args, CommandLineArg arg)
        {
            return args.SkipWhile(a => !arg.Name.Equals(a, StringComparison.OrdinalIgnoreCase))
                .Skip(1)
                .TakeWhile(a => !a.StartsWith("--"))
                .ToArray();
        }
    }
}
