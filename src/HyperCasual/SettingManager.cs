/*
 * One shared settings object holding the EnableKillCameraResult flag, false until set.
 */
namespace HyperCasual
{
    public class SettingManager : SettingsObject<SettingManager>
    {
        public bool EnableKillCameraResult;
    }
}
