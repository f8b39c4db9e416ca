/*
 * Declares a single call that returns the Android version as a string.
 */
namespace MELRIREL.Interface
{
    public interface IDeviceInfo
    {
        string GetAndroidVersion();
    }
}
