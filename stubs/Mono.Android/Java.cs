// Stand-in for the Android device (Mono.Android): Java.Lang.Object, the base of bound Java classes.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// On a phone this drops the managed peer of a Java object; here there is no Java side.
        /// </summary>
        public void UnregisterFromRuntime()
        {
        }
    }
}
