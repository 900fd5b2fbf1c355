/*
 * IsLicensed holds no state and returns true for every caller.
 */
using UnityEngine;

namespace LantaRa
{
    public class LicenseChecker : MonoBehaviour
    {
        public static bool IsLicensed {
            get {
				return true;
            }
        }
    }
}
