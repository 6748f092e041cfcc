using System;

namespace SelraTix.CLBase
{
    /// <summary>
    /// An option name, with the value used when the option is given without one.
    /// </summary>
    public class CommandLineArg
    {
        public CommandLineArg(string name, Func<string> defaultValue = null)
        {
            Name = name;
            DefaultValue = defaultValue;
        }

        public string Name { get; }

        public Func<string> DefaultValue { get; }
    }
}
