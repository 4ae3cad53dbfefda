using Vellatix.Gui;

namespace Vellatix
{
    public class InputPrompt
    {
        private static IInputPrompt _instance;

        public static IInputPrompt GetInputPrompt()
        {
            if (_instance == null)
#if UNITY_IOS
                _instance = new IOSInputPrompt();
#elif UNITY_OSX
                _instance = new OSXInputPrompt();
#elif UNITY_ANDROID
                _instance = new AndroidInputPrompt();
#else
                _instance = new StandaloneInputPrompt();
#endif
            return _instance;
        }
    }
}
