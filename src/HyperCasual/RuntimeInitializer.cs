/*
 * Before the first scene loads, initializes the achievement manager and then logs in through the
 * user data manager, in that order.
 */
using HyperCasual.User;
using UnityEngine;

namespace HyperCasual
{
    public class RuntimeInitializer
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void InitializeBeforeSceneLoad()
        {
            SettingsObject<AchievementManager>.Instance.Init();
            SettingsObject<UserDataManager>.Instance.Login();
        }
    }
}
