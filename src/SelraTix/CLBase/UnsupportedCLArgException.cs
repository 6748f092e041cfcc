using System;

namespace SelraTix.CLBase
{
    /// <summary>
    /// A missing or unknown command.
    /// </summary>
    public class UnsupportedCLArgException : Exception
    {
        public UnsupportedCLArgException(string message)
            : base(message)
        {
        }
    }
}
