/*
 * Holds a public age-gate availability flag and a device token string.
 */
using UnityEngine;
using MiniJSON;

namespace Prime31
{
    public class NotificationHandler : MonoBehaviour
    {
        public bool ageGateValueAvailbale = false;
        public string deviceToken = string.Empty;
    }
}
