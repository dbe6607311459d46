// Stand-in for the crash reporting service (Acme.Utils.CrashHandler) that AdvertiseInstaller starts: there is nothing to report to here.
namespace Acme.Utils
{
    public class CrashHandler { }
}
