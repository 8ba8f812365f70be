// Stand-in for the Syncfusion licence registration: the stand-in controls need no key, so nothing is checked.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey) { }
    }
}
