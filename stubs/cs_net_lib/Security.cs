// Replaces cs_net_lib.Security, the licence check. It stands in for the licence server, which is not reachable here:
// permission is always refused, whatever is set or passed.
namespace cs_net_lib
{
    public class Security
    {
        private static readonly Security Instance = new Security();

        private Security() { }

        public static Security GetInstance() { return Instance; }

        public string SecretProgramNameString { get; set; }

        public string SecretVersionNumberString { get; set; }

        public bool ObtainPermission(bool showMessage) { return false; }
    }
}
