/*
 * Static helper that sets Unity's screen orientation directly.
 */
using UnityEngine;

namespace Tool
{
    public static class SysInfo
    {
        public static void SetScreenOrientation(ScreenOrientation orientation)
        {
            Screen.orientation = orientation;
        }
    }
}
