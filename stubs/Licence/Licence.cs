// Stand-in for the licence dongle and the licence server. Neither is on this machine:
// the dongle is never found, the server grants no key, no activation and no trial.
namespace Licence
{
    public static class Dongle
    {
        // Whether a dongle holding a valid licence is plugged in.
        public static bool IsPresent()
        {
            return false;
        }
    }

    public static class LicenceServer
    {
        public const string Refusal = "The licence server refused: no licence for this machine.";

        // Asks the server to activate this machine; it always refuses.
        public static bool Activate(string machineCode, out string message)
        {
            message = Refusal;
            return false;
        }

        // Asks the server whether this machine's trial is still running; it never is.
        public static bool IsTrialValid(string machineCode)
        {
            return false;
        }
    }
}
