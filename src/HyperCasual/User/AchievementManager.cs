using UnityEngine;

namespace HyperCasual.User
{
    public class AchievementManager : SettingsObject<AchievementManager>
    {
        // Signs the local user into the platform's achievements.
        public void Init()
        {
            Social.localUser.Authenticate(success => Debug.Log("achievements signed in: " + success));
        }
    }
}
