/*
 * Exposes the device's unique identifier from Unity's SystemInfo as a static property.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public class Setting
    {
        public static string DeviceUID
        {
            get
            {
                return SystemInfo.deviceUniqueIdentifier;
            }
        }
    }
}
