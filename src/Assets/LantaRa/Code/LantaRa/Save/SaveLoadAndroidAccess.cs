/*
 * Checks free storage on Android by asking android.os.StatFs for available bytes; exactly the
 * required amount counts as enough.
 */
using UnityEngine;

namespace LantaRa
{
    class SaveLoadAndroidAccess
    {
        public static bool IsSpaceAvailable(string sPath, long lBytesSpaceNeeded)
        {
            using (AndroidJavaObject stat = new AndroidJavaObject("android.os.StatFs", sPath))
            {
                long blocks = stat.Call<long>("getAvailableBytes");

                return blocks >= lBytesSpaceNeeded;
            }
        }

    }
}
