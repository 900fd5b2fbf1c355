/*
 * Runs an Android license check through a Java class loaded at runtime from a jar asset, then
 * verifies the signed reply and reports LICENSED, NOT_LICENSED or NOT_AVAIABLE through a callback.
 * CheckLicense stores the key strings and runs Init once. Init decodes the RSA key, writes the jar
 * to the cache directory, loads it with a DexClassLoader and keeps its first constructor. Each
 * check then draws a random nonce, builds a new Java object and hands it the nonce and a runnable
 * bound to ProcessResponce. ProcessResponce reads the reply fields from that same object, checks
 * the RSA/SHA-1 signature and the leading response code, and calls the stored callback.
 */
using UnityEngine;
using System.Security.Cryptography;
using System;



namespace LantaRa
{
    public class AndroidLicenseChecker : MonoBehaviour
    {
        public enum LicenseResponce
        {
            LICENSED = 0x00,
            NOT_LICENSED = 0x01,
            NOT_AVAIABLE = 0x02	
        }

        /// <summary>
        /// Raw response codes read from the reply. Only LICENSED and NOT_LICENSED keep their
        /// meaning after TranslateAnswer; every other code becomes NOT_AVAIABLE.
        /// </summary>
        public enum DetailedLicenseResponce
        {
            FAIL = -2,
            INVALID = -1,
            LICENSED = 0x00,
            NOT_LICENSED = 0x01,
            LICENSED_OLD_KEY = 0x02,
            ERROR_NOT_MARKET_MANAGED = 0x03,
            ERROR_SERVER_FAILURE = 0x04,
            ERROR_CONTACTING_SERVER = 0x101,
            ERROR_INVALID_PACKAGE_NAME = 0x102,
            ERROR_NON_MATCHING_UID = 0x103
        }

        string m_sPublicKeyModulusBase64;
        string m_sPublicKeyExponentBase64;

        RSAParameters m_oPublicKey = new RSAParameters();

        AndroidJavaObject m_oActivity;
        AndroidJavaObject m_oLVLCheckType;
        AndroidJavaObject m_oLVLCheck;
        /// <summary>
        /// First public constructor of the dynamically loaded class; each check invokes it
        /// reflectively to get a fresh Java object.
        /// </summary>
        AndroidJavaObject m_oCtor;
        /// <summary>
        /// Argument array for Constructor.newInstance. Its single element is itself a Java object
        /// array holding the activity, matching the varargs Object[] parameter.
        /// </summary>
        object[] m_aoParam;
        string m_iPackageName;
        int m_iNonce;
        int m_iResponseCodeReceived = -1;

        bool m_bInit = false;

        string m_sPackageNameReceived;
        int m_iNonceReceived;
        int m_iVersionCodeReceived;
        string m_sUserIDReceived;
        string m_sTimestampReceived;
        /// <summary>
        /// Stored only when the Java object was created, so ProcessResponce reports to the callback
        /// of the latest started check.
        /// </summary>
        System.Action<LicenseResponce> m_oCheckLicenseCallback;

        [SerializeField]
        TextAsset m_oServiceBinder;

        static bool m_bDebug = true;

        public bool CheckLicense(
            string sPublicKeyModulusBase64,
            string sPublicKeyExponentBase64,
            Action<LicenseResponce> oCheckLicenseCallback)
        {
            // A zero raw class pointer means android.os.Build could not be resolved. Returning
            // false tells the caller that no check started and the callback will not be invoked.
            if (new AndroidJavaClass("android.os.Build").GetRawClass() == IntPtr.Zero)
            {
                return false;
            }

            m_sPublicKeyModulusBase64 = sPublicKeyModulusBase64;
            m_sPublicKeyExponentBase64 = sPublicKeyExponentBase64;

            DebugLogWarning("AndroidLicenseChecker");

            // Init runs only once, so keys passed to later calls are stored but never decoded
            // again; m_oPublicKey keeps the first pair.
            if (!m_bInit)
            {
                try
                {
                    Init();
                }
                catch (FormatException)
                {
                    // A public key that can't be read verifies no answer: the check fails, as with a bad signature
                    oCheckLicenseCallback(LicenseResponce.NOT_LICENSED);
                    // True here means the outcome was already delivered. m_bInit stays false, so
                    // the next call retries Init.
                    return true;
                }
            }

            byte[] abNonce = new byte[4];
            using (RNGCryptoServiceProvider oRng = new RNGCryptoServiceProvider())
            {
                oRng.GetBytes(abNonce);
            }
            // Clearing the sign bit keeps the nonce in 0..int.MaxValue; for example 0xFFFFFFFB
            // (-5) becomes 0x7FFFFFFB (2147483643).
            m_iNonce = BitConverter.ToInt32(abNonce, 0) & int.MaxValue;

            m_oLVLCheck = m_oCtor.Call <AndroidJavaObject>("newInstance", m_aoParam);

            DebugLogWarning("AndroidLicenseChecker LVLCheck: " + m_oLVLCheck);

            if (m_oLVLCheck != null)
            {
                m_oCheckLicenseCallback = oCheckLicenseCallback;
                // The nonce and a runnable wrapping ProcessResponce go to the Java side, and
                // ProcessResponce later reads the reply fields from this same object.
                m_oLVLCheck.Call("create", m_iNonce, new AndroidJavaRunnable(ProcessResponce));
                return true;
            }
            // Without a Java object the callback is not stored and false is returned.
            DebugLogWarning("AndroidLicenseChecker m_oLVLCheck == null");
            System.Security.Cryptography.SHA1CryptoServiceProvider cryp = new SHA1CryptoServiceProvider();
            DebugLogWarning("NOT ANDROID");
            return false;
        }

        /// <summary>
        /// Decodes the key before touching any files, so a malformed Base64 key throws
        /// FormatException before anything is written and before m_bInit is set. The jar goes under
        /// cacheDir/&lt;package name&gt; and is loaded with the activity's class loader as parent.
        /// The directory is deleted once the class is resolved.
        /// </summary>
        void Init()
        {
            DebugLogWarning("AndroidLicenseChecker Become INIT");

            // Get the public key as a Base64 Encoder string
            m_oPublicKey.Modulus = Convert.FromBase64String(m_sPublicKeyModulusBase64);
            m_oPublicKey.Exponent = Convert.FromBase64String(m_sPublicKeyExponentBase64);

            byte[] data = m_oServiceBinder.bytes;

            m_oActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            m_iPackageName = m_oActivity.Call<String>("getPackageName");
            string pathName = System.IO.Path.Combine(m_oActivity.Call<AndroidJavaObject>("getCacheDir").Call<String>("getPath"), m_iPackageName);

            System.IO.Directory.CreateDirectory(pathName);
            System.IO.File.WriteAllBytes(pathName + "/classes.jar", data);

            System.IO.Directory.CreateDirectory(pathName + "/odex");
            AndroidJavaObject dexClassLoader = new AndroidJavaObject("dalvik.system.DexClassLoader", pathName + "/classes.jar", pathName + "/odex", null, m_oActivity.Call<AndroidJavaObject>("getClassLoader"));

            m_oLVLCheckType = dexClassLoader.Call<AndroidJavaObject>("findClass", "com.unity3d.plugin.lvl.ServiceBinder");
            // Reached only after findClass succeeds. An exception on an earlier line leaves the
            // directory on disk.
            System.IO.Directory.Delete(pathName, true);

            m_aoParam = new object[1] { new AndroidJavaObject[1] { m_oActivity } };
            AndroidJavaObject[] ctorList = m_oLVLCheckType.Call<AndroidJavaObject[]>("getConstructors");
            m_oCtor = ctorList[0];

            m_bInit = true;
            DebugLogWarning("AndroidLicenseChecker End INIT");
        }

        /// <summary>
        /// Maps the reply in _arg0, _arg1 and _arg2 to a result. A negative code or empty text
        /// gives NOT_AVAIABLE, and a failed signature or mismatched code gives NOT_LICENSED.
        /// Otherwise TranslateAnswer decides.
        /// </summary>
        void ProcessResponce()
        {
            if (m_oLVLCheck != null)
            {
                int responceCode = m_oLVLCheck.Get<int>("_arg0");

                string message = m_oLVLCheck.Get<string>("_arg1");

                string signature = m_oLVLCheck.Get<string>("_arg2");

                DebugLogWarning("AndroidLicenseChecker reponce code:" + responceCode + " message:" + message + "signature:" + signature);

                // Cleared once read so the same reply can't be processed twice; another run of
                // this method takes the NOT_AVAIABLE branch below.
                m_oLVLCheck = null;

                // With invalid responses the actual code is (responseCode * -1) - 1
                if (responceCode >= 0 && !String.IsNullOrEmpty(message) && !String.IsNullOrEmpty(signature))
                {
                    byte[] messageBytes = System.Text.Encoding.UTF8.GetBytes(message);
                    byte[] signatureBytes = Convert.FromBase64String(signature);

                    RSACryptoServiceProvider csp = new RSACryptoServiceProvider();
                    csp.ImportParameters(m_oPublicKey);
                    SHA1Managed sha1 = new SHA1Managed();

                    // The SHA-1 digest of the UTF-8 message is checked against the Base64-decoded
                    // signature with the key from Init. A malformed signature string makes
                    // Convert.FromBase64String throw FormatException above.
                    bool isPass = csp.VerifyHash(sha1.ComputeHash(messageBytes), CryptoConfig.MapNameToOID("SHA1"), signatureBytes);

                    if (isPass)
                    {
                        // Only text before the first ':' is parsed, and its first '|' field must
                        // equal the reply code as a string. For example, code 1 with "1|..."
                        // passes, but "0|..." does not.
                        int index = message.IndexOf(':');
                        string messagePart1;
                        string messagePart2;
                        if (index == -1)
                        {
                            messagePart1 = message;
                            messagePart2 = string.Empty;
                        }
                        else
                        {
                            messagePart1 = message.Substring(0, index);
                            messagePart2 = index >= message.Length ? string.Empty : message.Substring(index + 1);
                        }

                        string[] parceMessage = messagePart1.Split('|');

                        if (parceMessage[0].CompareTo(responceCode.ToString()) == 0)
                        {
                            m_iResponseCodeReceived = int.Parse(parceMessage[0]);

                            DebugLogWarning("AndroidLicenseChecker responce: " + m_iResponseCodeReceived);

                            if (m_oCheckLicenseCallback != null)
                            {
                                m_oCheckLicenseCallback(TranslateAnswer(m_iResponseCodeReceived));
                            }
                        }
                        else
                        {
                            DebugLogWarning("AndroidLicenseChecker Fail because responseCode doesn't match");
                            if (m_oCheckLicenseCallback != null)
                            {
                                m_oCheckLicenseCallback(LicenseResponce.NOT_LICENSED);
                            }
                        }
                    }
                    else
                    {
                        DebugLogWarning("AndroidLicenseChecker Fail because signature doesn't match");
                        if (m_oCheckLicenseCallback != null)
                        {
                            m_oCheckLicenseCallback(LicenseResponce.NOT_LICENSED);
                        }
                    }
                }
                else
                {
                    DebugLogWarning("AndroidLicenseChecker Fail! (responseCode < 0 || string.IsNullOrEmpty(message)|| string.IsNullOrEmpty(signature))");
                    // Not Aviable
                    if (m_oCheckLicenseCallback != null) m_oCheckLicenseCallback(LicenseResponce.NOT_AVAIABLE);
                }
            }
            else
            {
                DebugLogWarning("AndroidLicenseChecker Fail! (m_oLVLCheck == null)");
                // Not Aviable
                if (m_oCheckLicenseCallback != null)
                {
                    m_oCheckLicenseCallback(LicenseResponce.NOT_AVAIABLE);
                }
            }
        }

        /// <summary>
        /// Example: 0 gives LICENSED and 1 gives NOT_LICENSED, while 2 (LICENSED_OLD_KEY) or 0x101
        /// fall to the default NOT_AVAIABLE.
        /// </summary>
        LicenseResponce TranslateAnswer(int iResponseCodeReceived)
        {
            switch ((DetailedLicenseResponce)iResponseCodeReceived)
            {
                case DetailedLicenseResponce.LICENSED:
                    return LicenseResponce.LICENSED;
                case DetailedLicenseResponce.NOT_LICENSED:
                    return LicenseResponce.NOT_LICENSED;

                default:
                    return LicenseResponce.NOT_AVAIABLE;
            }
        }

        /// <summary>
        /// Empty body, so the log calls in this class produce no output.
        /// </summary>
        static void DebugLogWarning(string msg)
        {
        }
    }
}
