namespace SelraTix.CLBase
{
    /// <summary>
    /// A command the executor runs when the first argument is one of its names.
    /// </summary>
    public interface ICLCommand
    {
        string[] Commands { get; }

        void Execute(string[] args);
    }
}
