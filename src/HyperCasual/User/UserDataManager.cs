using System;
using UnityEngine;

namespace HyperCasual.User
{
    public class UserDataManager : SettingsObject<UserDataManager>
    {
        // Logs in with the player's id, made and saved on the first start.
        public void Login()
        {
            if (PlayerPrefs.GetString("UserId") == string.Empty)
            {
                PlayerPrefs.SetString("UserId", Guid.NewGuid().ToString());
            }
            Debug.Log("logged in: " + PlayerPrefs.GetString("UserId"));
        }
    }
}
