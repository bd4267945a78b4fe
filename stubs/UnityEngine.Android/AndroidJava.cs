// Stand-in for the engine's bridge to Android Java objects. There is no Java VM here: each call is
// printed, objects come back as new proxies named after the member and other values as defaults;
// a started activity is left at once.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args)
        {
            Reach(methodName);
            if (methodName != "startActivity") return;
            // The started app (a share chooser) takes the screen and the player leaves it at once:
            // the game runs one more frame, loses focus and gets it back on the frame after.
            Runtime.NextFrame(() => Runtime.NextFrame(() =>
            {
                Runtime.Focus(false);
                Runtime.NextFrame(() => Runtime.Focus(true));
            }));
        }
        public T Call<T>(string methodName, params object[] args) { return Reach<T>(methodName); }
        public T CallStatic<T>(string methodName, params object[] args) { return Reach<T>(methodName); }
        public T GetStatic<T>(string fieldName) { return Reach<T>(fieldName); }
        public void Dispose() { }

        void Reach(string member) { Debug.Log("No Java VM: " + className + "." + member); }

        T Reach<T>(string member)
        {
            Reach(member);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + member);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
