/*
 * Reports enough space for any path and size on non-Android platforms.
 */
using UnityEngine;

namespace LantaRa
{
    class SaveLoadPCAccess
    {
        public static bool IsSpaceAvailable(string sPath, long lBytesSpaceNeeded)
        {
            return true;
        }

    }
}
