using System.Collections.Generic;
using System.Linq;

namespace Utility.SettingSystem
{
    public static class SettingUtility
    {
        /// <summary>
        /// The settings of the objects in order, made at once; skipNull leaves out null objects.
        /// </summary>
        public static List<TSetting> TakeSettings<TSetting>(this IEnumerable<ISettingObject<TSetting>> settingObjects,
            bool forceInit = false, bool skipNull = false) where TSetting : Setting
        {
            return settingObjects.Where(o => !skipNull || o != null).Select(o => o.GetSetting(forceInit)).ToList();
        }
    }
}
