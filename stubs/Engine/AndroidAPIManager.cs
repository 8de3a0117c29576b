// Stand-in for the game's Android bridge (Android_API.AndroidAPIManager): there is no device here, so the store
// link and web addresses go to Application.OpenURL.
using UnityEngine;

namespace Android_API
{
    public class AndroidAPIManager : MonoBehaviour
    {
        // Takes a package id (opened as a store link) or a full address.
        public void linkPlayStore(string app)
        {
            if (!string.IsNullOrEmpty(app))
            {
                Application.OpenURL(app.Contains("://") ? app : "market://details?id=" + app);
            }
        }

        public void openURL(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }
        }
    }
}
