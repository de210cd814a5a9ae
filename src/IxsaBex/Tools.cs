/*
 * Provides two static helpers: a check on whether a Unix time in seconds has passed, and removal
 * of all children under a Transform.
 */
using UnityEngine;

namespace IxsaBex
{
    public class Tools {
        public static bool IsTimeExpired(long time) {
            var exp = time;
            var now = System.DateTime.Now;
            now = now.ToUniversalTime();
            // 621355968000000000 is the tick count of 1970-01-01 UTC, and a second is ten million
            // ticks, so this gives Unix seconds now.
            var utimeNow = (now.Ticks - 621355968000000000L) / 10000000L;
            return exp < utimeNow;
        }
        public static void CleanChildren(Transform parent) {

            for (var n = parent.childCount - 1; n >= 0; n--) {
                Object.Destroy(parent.GetChild(n).gameObject);

            }
        }
    }

}
