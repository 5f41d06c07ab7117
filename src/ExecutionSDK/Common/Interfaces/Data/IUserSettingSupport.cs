using System;
using Zensaro.Common.Data.Configurations;

namespace Zensaro.Common.Interfaces.Data
{
    /// <summary>
    /// Saves the user's settings.
    /// </summary>
    public interface IUserSettingSupport : IDisposable
    {
        /// <summary>
        /// Save the setting.
        /// </summary>
        /// <param name="setting">the user setting</param>
        void SetParameters(UserSetting setting);
    }
}
