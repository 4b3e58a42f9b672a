/*
 * Tells whether the app is running as an iOS or an Android player, using Unity's runtime platform.
 */
using UnityEngine;

namespace Utils
{
    public static class Platform
    {
        public static bool IsIOS
        {
            get { return Application.platform == RuntimePlatform.IPhonePlayer; }
        }

        public static bool IsAndroid
        {
            get { return Application.platform == RuntimePlatform.Android; }
        }
    }
}
