// Stand-in of the Unity engine for the game's scripts: the Android side (AndroidJavaObject, AndroidJavaClass,
// AndroidJavaProxy, AndroidJavaRunnable). It plays a device, plainly: the few Java classes the game reaches answer
// here. android.os.StatFs answers the real free space of the file system holding the path (System.IO.DriveInfo);
// the Unity activity runs runOnUiThread at once and answers its package name, cache folder and class loader; classes
// loaded through dalvik.system.DexClassLoader can be made through their constructor; the Google licence service
// (com.unity3d.plugin.lvl.ServiceBinder) always refuses: it answers LVL's NOT_LICENSED code. Other calls answer
// the default value of their return type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Code that Java runs (a java.lang.Runnable).
    /// </summary>
    public delegate void AndroidJavaRunnable();

    /// <summary>
    /// A Java object: calls, fields and static fields by name.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        #region Attributes, properties
        internal readonly string m_sClassName;
        internal readonly Dictionary<string, object> m_aoFields = new Dictionary<string, object>();
        internal bool m_bDisposed;
        #endregion

        #region Constructors
        /// <summary>
        /// Makes an object of the Java class ("a.b.C" or "a/b/C") with the constructor arguments.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) : this(className, args, true)
        {
        }

        internal AndroidJavaObject(string sClassName, object[] aoArgs, bool bConstruct)
        {
            m_sClassName = AndroidDevice.ClassName(sClassName);
            if (bConstruct)
            {
                AndroidDevice.Construct(this, aoArgs ?? new object[0]);
            }
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Calls a Java method that returns nothing.
        /// </summary>
        public void Call(string methodName, params object[] args)
        {
            AndroidDevice.Call(this, methodName, args ?? new object[0]);
        }

        /// <summary>
        /// Calls a Java method and returns its result.
        /// </summary>
        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return AndroidDevice.As<ReturnType>(AndroidDevice.Call(this, methodName, args ?? new object[0]));
        }

        /// <summary>
        /// Reads a field of the object.
        /// </summary>
        public FieldType Get<FieldType>(string fieldName)
        {
            object oValue;
            m_aoFields.TryGetValue(fieldName, out oValue);
            return AndroidDevice.As<FieldType>(oValue);
        }

        /// <summary>
        /// Reads a static field of the object's class.
        /// </summary>
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return AndroidDevice.As<FieldType>(AndroidDevice.GetStatic(m_sClassName, fieldName));
        }

        /// <summary>
        /// The JNI handle of the object's class (never zero: the device has the class).
        /// </summary>
        public IntPtr GetRawClass()
        {
            return AndroidDevice.ClassHandle(m_sClassName);
        }

        /// <summary>
        /// Lets go of the Java object.
        /// </summary>
        public void Dispose()
        {
            m_bDisposed = true;
        }
        #endregion
    }

    /// <summary>
    /// A Java class, for its static fields.
    /// </summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, null, false)
        {
        }
    }

    /// <summary>
    /// A C# object that implements a Java interface: Java calls reach its methods of the same name.
    /// </summary>
    public class AndroidJavaProxy
    {
        /// <summary>
        /// The Java interface implemented.
        /// </summary>
        public readonly AndroidJavaClass javaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            this.javaInterface = new AndroidJavaClass(javaInterface);
        }

        /// <summary>
        /// Called when Java calls a method of the interface: calls the C# method of that name and argument count.
        /// </summary>
        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            object[] aoArguments = args ?? new object[0];
            for (Type oType = GetType(); oType != null; oType = oType.BaseType)
            {
                foreach (MethodInfo oMethod in oType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (oMethod.Name == methodName && oMethod.GetParameters().Length == aoArguments.Length)
                    {
                        return oMethod.Invoke(this, aoArguments) as AndroidJavaObject;
                    }
                }
            }
            Debug.LogError("No such proxy method: " + GetType().Name + "." + methodName);
            return null;
        }
    }

    /// <summary>
    /// The device: the Java classes the game reaches, answered here.
    /// </summary>
    internal static class AndroidDevice
    {
        #region Attributes
        private const string mk_sUnityPlayer = "com.unity3d.player.UnityPlayer";
        private const string mk_sActivity = "com.unity3d.player.UnityPlayerActivity";
        private const string mk_sServiceBinder = "com.unity3d.plugin.lvl.ServiceBinder";
        private const string mk_sPackageName = "com.DefaultCompany.Game";

        /// <summary>
        /// Google LVL's response code for "not licensed" (LicenseValidator.NOT_LICENSED).
        /// </summary>
        private const int mk_iLvlNotLicensed = 0x1;

        /// <summary>
        /// Length of an RSA-2048 signature: the refusal carries this many zero bytes, which no key verifies.
        /// </summary>
        private const int mk_iSignatureLength = 256;

        private static readonly Dictionary<string, IntPtr> s_aoClassHandles = new Dictionary<string, IntPtr>();
        private static AndroidJavaObject s_oActivity;
        #endregion

        #region Constructors
        static AndroidDevice()
        {
            Engine.Resetting += () =>
            {
                s_oActivity = null;
                s_aoClassHandles.Clear();
            };
        }
        #endregion

        #region Functions
        /// <summary>
        /// "a/b/C" as "a.b.C".
        /// </summary>
        internal static string ClassName(string sName)
        {
            return (sName ?? string.Empty).Replace('/', '.');
        }

        internal static IntPtr ClassHandle(string sClassName)
        {
            IntPtr oHandle;
            if (!s_aoClassHandles.TryGetValue(sClassName, out oHandle))
            {
                oHandle = new IntPtr(0x1000 + 0x10 * (s_aoClassHandles.Count + 1));
                s_aoClassHandles[sClassName] = oHandle;
            }
            return oHandle;
        }

        /// <summary>
        /// A Java value as the type the caller asks for (null gives the default value).
        /// </summary>
        internal static T As<T>(object oValue)
        {
            if (oValue == null)
            {
                return default(T);
            }
            if (oValue is T oTyped)
            {
                return oTyped;
            }
            return (T)System.Convert.ChangeType(oValue, typeof(T));
        }

        internal static void Construct(AndroidJavaObject oObject, object[] aoArgs)
        {
            switch (oObject.m_sClassName)
            {
                case "android.os.StatFs":
                case "java.io.File":
                {
                    oObject.m_aoFields["path"] = Text(aoArgs.Length > 0 ? aoArgs[0] : null);
                } break;

                case "dalvik.system.DexClassLoader":
                {
                    oObject.m_aoFields["dexPath"] = Text(aoArgs.Length > 0 ? aoArgs[0] : null);
                } break;

                case mk_sServiceBinder:
                {
                    oObject.m_aoFields["_arg0"] = 0;
                    oObject.m_aoFields["_arg1"] = null;
                    oObject.m_aoFields["_arg2"] = null;
                } break;
            }
        }

        internal static object GetStatic(string sClassName, string sField)
        {
            if (sClassName == mk_sUnityPlayer && sField == "currentActivity")
            {
                if (s_oActivity == null)
                {
                    s_oActivity = new AndroidJavaObject(mk_sActivity);
                }
                return s_oActivity;
            }
            return null;
        }

        /// <summary>
        /// A call to a Java method: the answer of the device, or null (the default value) for what it does not know.
        /// </summary>
        internal static object Call(AndroidJavaObject oObject, string sMethod, object[] aoArgs)
        {
            switch (oObject.m_sClassName)
            {
                case mk_sActivity:
                    return CallActivity(sMethod, aoArgs);

                case "android.os.StatFs":
                    return sMethod == "getAvailableBytes" ? (object)AvailableBytes((string)oObject.m_aoFields["path"]) : null;

                case "java.io.File":
                    return sMethod == "getPath" || sMethod == "getAbsolutePath" ? oObject.m_aoFields["path"] : null;

                case "dalvik.system.DexClassLoader":
                    return sMethod == "findClass" || sMethod == "loadClass" ? JavaClass(Text(aoArgs[0])) : null;

                case "java.lang.Class":
                    return CallClass(oObject, sMethod);

                case "java.lang.reflect.Constructor":
                    return sMethod == "newInstance" ? NewInstance(oObject, aoArgs) : null;

                case mk_sServiceBinder:
                {
                    if (sMethod == "create")
                    {
                        Refuse(oObject, (int)aoArgs[0], aoArgs[1]);
                    }
                    return null;
                }

                case "android.app.AlertDialog$Builder":
                    return CallDialogBuilder(oObject, sMethod, aoArgs);

                case "android.app.AlertDialog":
                {
                    if (sMethod == "show" || sMethod == "dismiss")
                    {
                        oObject.m_aoFields["showing"] = sMethod == "show";
                    }
                    return null;
                }
            }
            return null;
        }

        private static object CallActivity(string sMethod, object[] aoArgs)
        {
            switch (sMethod)
            {
                case "runOnUiThread":
                {
                    Run(aoArgs[0]);
                    return null;
                }
                case "getPackageName":
                    return mk_sPackageName;
                case "getCacheDir":
                    return new AndroidJavaObject("java.io.File", Path.Combine(Path.GetTempPath(), "android-cache-" + Environment.ProcessId));
                case "getClassLoader":
                    return new AndroidJavaObject("java.lang.ClassLoader");
            }
            return null;
        }

        private static AndroidJavaObject JavaClass(string sName)
        {
            AndroidJavaObject oClass = new AndroidJavaObject("java.lang.Class");
            oClass.m_aoFields["name"] = ClassName(sName);
            return oClass;
        }

        private static object CallClass(AndroidJavaObject oClass, string sMethod)
        {
            switch (sMethod)
            {
                case "getName":
                    return oClass.m_aoFields["name"];
                case "getConstructors":
                {
                    AndroidJavaObject oConstructor = new AndroidJavaObject("java.lang.reflect.Constructor");
                    oConstructor.m_aoFields["declaringClass"] = oClass.m_aoFields["name"];
                    return new AndroidJavaObject[] { oConstructor };
                }
            }
            return null;
        }

        /// <summary>
        /// Constructor.newInstance(Object... args): a single array argument is the argument list, as Java's varargs.
        /// </summary>
        private static object NewInstance(AndroidJavaObject oConstructor, object[] aoArgs)
        {
            object[] aoCtorArgs = aoArgs;
            if (aoArgs.Length == 1 && aoArgs[0] is Array aoArray)
            {
                aoCtorArgs = new object[aoArray.Length];
                aoArray.CopyTo(aoCtorArgs, 0);
            }
            return new AndroidJavaObject((string)oConstructor.m_aoFields["declaringClass"], aoCtorArgs);
        }

        /// <summary>
        /// The licence service's answer, as the real ServiceBinder gives it: the response code, the signed data and
        /// the signature in the fields _arg0.._arg2, then the runnable. Always LVL's NOT_LICENSED; the signature is
        /// zeros (no key signs anything here), so a check of it fails as well.
        /// </summary>
        private static void Refuse(AndroidJavaObject oBinder, int iNonce, object oDone)
        {
            long lTimestamp = (long)(Time.realtimeSinceStartup * 1000.0f);
            oBinder.m_aoFields["_arg0"] = mk_iLvlNotLicensed;
            oBinder.m_aoFields["_arg1"] = mk_iLvlNotLicensed + "|" + iNonce + "|" + mk_sPackageName + "|1|0|" + lTimestamp;
            oBinder.m_aoFields["_arg2"] = System.Convert.ToBase64String(new byte[mk_iSignatureLength]);
            Run(oDone);
        }

        private static object CallDialogBuilder(AndroidJavaObject oBuilder, string sMethod, object[] aoArgs)
        {
            if (sMethod == "create")
            {
                AndroidJavaObject oDialog = new AndroidJavaObject("android.app.AlertDialog");
                foreach (KeyValuePair<string, object> oPair in oBuilder.m_aoFields)
                {
                    oDialog.m_aoFields[oPair.Key] = oPair.Value;
                }
                oDialog.m_aoFields["showing"] = false;
                return oDialog;
            }
            if (sMethod.StartsWith("set"))
            {
                oBuilder.m_aoFields[sMethod] = aoArgs;
                return oBuilder;
            }
            return null;
        }

        /// <summary>
        /// Runs a java.lang.Runnable given from C#.
        /// </summary>
        private static void Run(object oRunnable)
        {
            if (oRunnable is AndroidJavaRunnable oRun)
            {
                oRun();
            }
            else if (oRunnable is AndroidJavaProxy oProxy)
            {
                oProxy.Invoke("run", new object[0]);
            }
        }

        /// <summary>
        /// Free bytes for an unprivileged user on the file system holding the path (its nearest existing folder).
        /// </summary>
        private static long AvailableBytes(string sPath)
        {
            string sExisting = string.IsNullOrEmpty(sPath) ? Directory.GetCurrentDirectory() : Path.GetFullPath(sPath);
            while (!Directory.Exists(sExisting) && !File.Exists(sExisting))
            {
                string sParent = Path.GetDirectoryName(sExisting);
                if (string.IsNullOrEmpty(sParent))
                {
                    break;
                }
                sExisting = sParent;
            }
            return new DriveInfo(sExisting).AvailableFreeSpace;
        }

        private static string Text(object oValue)
        {
            return oValue == null ? null : oValue.ToString();
        }
        #endregion
    }
}
