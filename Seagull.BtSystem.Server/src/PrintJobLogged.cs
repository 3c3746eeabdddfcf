/*
 * Named integer constants 0 through 5, one for each print job section listed.
 */
namespace Seagull.BtSystem.Server {
    static class PrintJobLogged {
        public const int CommandLine = 0;
        public const int MainJob     = 1;
        public const int LicenseCheck= 2;
        public const int Messages    = 3;
        public const int Options     = 4;
        public const int Labels      = 5;
    }
}
