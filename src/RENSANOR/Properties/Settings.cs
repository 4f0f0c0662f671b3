/*
 * Keeps the defaults of the add-levels dialog as user-scoped application settings. Every read goes
 * through the one synchronized Default instance, and each getter casts the value stored under its
 * property name. When no user value has been saved, the text in DefaultSettingValue is converted
 * to the property type, e.g. "3000" becomes 3000.0 for NLHeight.
 */
using System.Configuration;

namespace RENSANOR.Properties
{
    /// <summary>
    /// 添加楼层对话框的默认值（用户设置）
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// 默认实例
        /// </summary>
        private static Settings m_defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// 默认实例
        /// </summary>
        public static Settings Default
        {
            get
            {
                return m_defaultInstance;
            }
        }

        /// <summary>
        /// 楼层前缀
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("楼层")]
        public string NLBefore
        {
            get
            {
                // The indexer key must match the property name exactly, since settings are looked
                // up by that name; the same holds for every getter below.
                return (string)this["NLBefore"];
            }
        }

        /// <summary>
        /// 起始编号
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int NLStartNum
        {
            get
            {
                // The cast matches the int property type; the default text "1" becomes 1.
                return (int)this["NLStartNum"];
            }
        }

        /// <summary>
        /// 楼层后缀
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string NLAfter
        {
            get
            {
                return (string)this["NLAfter"];
            }
        }

        /// <summary>
        /// 楼层数量
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("3")]
        public int NLSameNum
        {
            get
            {
                return (int)this["NLSameNum"];
            }
        }

        /// <summary>
        /// 默认层高（毫米）
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("3000")]
        public double NLHeight
        {
            get
            {
                // The value is in millimetres by the property's summary and defaults to 3000.
                return (double)this["NLHeight"];
            }
        }

        /// <summary>
        /// 标头样式序号
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int NLSymType
        {
            get
            {
                // The value is a style index that defaults to 0.
                return (int)this["NLSymType"];
            }
        }
    }
}
