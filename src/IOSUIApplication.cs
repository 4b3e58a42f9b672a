/*
 * A process-wide singleton that passes URL checks and URL opening straight to the native iOS
 * plug-in's static calls, with no logic of its own.
 */
namespace Plugins
{
    /// <summary>
    /// The iOS plug-in's UIApplication calls.
    /// </summary>
    public class IOSUIApplication
    {
        private static IOSUIApplication instance = new IOSUIApplication();
        public static IOSUIApplication Instance { get { return instance; } }

        public bool CanOpenUrl(string url)
        {
            return IOSNativePlugin._canOpenURL(url);
        }

        public void OpenUrl(string url)
        {
            IOSNativePlugin._openURL(url);
        }
    }
}
