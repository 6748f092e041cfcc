/*
 * Ends the run with exit code 1; Main catches it and prints nothing more.
 */
using System;

namespace SelraTix.MpDev.Exe
{
    internal class ExitWithErrorException : Exception
    {
        public ExitWithErrorException()
        {
        }

        public ExitWithErrorException(string message)
            : base(message)
        {
        }
    }
}
