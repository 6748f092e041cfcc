/*
 * Dispatches on the first argument. It picks the first registered command whose names contain that
 * argument, compared without regard to case, so registration order decides between overlapping
 * names. The whole args array, command name included, is passed on. An empty or unmatched args
 * array raises UnsupportedCLArgException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.CLBase
{
    /// <summary>
    /// Runs the registered command named by the first argument.
    /// </summary>
    public class CommandLineExecutor
    {
        private readonly IEnumerable<ICLCommand> _commands;

        public CommandLineExecutor(IEnumerable<ICLCommand> commands)
        {
            _commands = commands;
        }

        public void Execute(string[] args)
        {
            if (args.Length == 0)
            {
                throw new UnsupportedCLArgException("No command given.");
            }

            ICLCommand command = _commands.FirstOrDefault(c => c.Commands.Contains(args[0], StringComparer.OrdinalIgnoreCase))
                ?? throw new UnsupportedCLArgException($"Unknown command \"{args[0]}\".");
            command.Execute(args);
        }
    }
}
