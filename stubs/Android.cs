// Plain stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass: there is no JNI bridge
// here, so each call is logged as "AndroidJava: <class>.<method>(args)" and answers default(T)
// (GetStatic<AndroidJavaObject> answers a new object named after the field).
// Also the plain stand-in namespace Facebook.Unity, which the game only imports.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string className;

        public AndroidJavaObject(string className, params object[] args) => this.className = className;

        private void Log(string member, object[] args) =>
            Debug.Log("AndroidJava: " + className + "." + member + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a ?? "null")) + ")");

        public void Call(string methodName, params object[] args) => Log(methodName, args);

        public T Call<T>(string methodName, params object[] args)
        {
            Log(methodName, args);
            return default(T);
        }

        public void CallStatic(string methodName, params object[] args) => Log(methodName, args);

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Log(methodName, args);
            return default(T);
        }

        public T Get<T>(string fieldName)
        {
            Log(fieldName, null);
            return default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            Log(fieldName, null);
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(fieldName);
            return default(T);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

namespace Facebook.Unity
{
    // Plain stand-in: the Facebook SDK is not part of this build; the game only imports the namespace.
    public static class FB
    {
    }
}
