/*
 * Handles "activate <key> [--all-users]": it takes the key from the second argument, asks the
 * shared LicenseManager to validate and store it, and prints either a success line or the
 * validation message.
 */
using SelraTix.CLBase;
using SelraTix.Commons;
using SelraTix.Licensing.JWT;

namespace SelraTix.MpDev.Exe
{
    internal class ActivateCommand : CLCommand
    {
        private static readonly CommandLineArg AllUsersArg = new ("--all-users");

        private readonly LicenseManager _licenseManager;

        public ActivateCommand(LicenseManager licenseManager)
        {
            _licenseManager = licenseManager;
        }

        public override string[] Commands => ["activate"];

        public override void Execute(string[] args)
        {
            // A second argument starting with "--" is taken as an option, so "activate
            // --all-users" with no key is rejected here, and the method returns instead of
            // throwing.
            if (args.Length < 2 || args[1].IsEmpty() || args[1].StartsWith("--"))
            {
                MpDevConsole.WriteLine("License key argument is missing.", ProgressCallback.MessageSeverity.ERROR);
                return;
            }

            string licenseKey = args[1];
            bool activateForAllUsers = ContainsParam(args, AllUsersArg);

            LicenseValidationResult licenseValidationResult = _licenseManager.Activate(licenseKey, activateForAllUsers);
            if (licenseValidationResult.Status == LicenseStatus.VALID)
            {
                MpDevConsole.WriteLine("License activated successfully.");
                return;
            }

            MpDevConsole.WriteLine(licenseValidationResult.ValidationMsg, ProgressCallback.MessageSeverity.ERROR);
        }
    }
}
