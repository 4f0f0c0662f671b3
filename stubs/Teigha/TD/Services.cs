// Stand-in for the ODA Teigha .NET SDK written for this project: plain code written from its callers, not a DWG reader.
// 服务：读图、建图、初始化；图形上下文。
using System;
using Teigha.Core;

namespace Teigha.TD
{
    public class OdDbHostAppServices : OdRxObject
    {
        // 读本替身格式的图纸（格式见 Database.cs 开头）；读不了抛 OdError
        public OdDbDatabase readFile(string fileName)
        {
            return OdDbDatabase.read(fileName);
        }

        // 空图纸（只有图层 0、样式 Standard、模型空间）
        public OdDbDatabase createDatabase(bool defaultContents, MeasurementValue measurement)
        {
            // Both arguments are ignored here; the ODA SDK gives a bare database when
            // defaultContents is false and takes metric or imperial defaults from measurement.
            return new OdDbDatabase();
        }
    }

    public class ExHostAppServices : OdDbHostAppServices
    {
        public ExHostAppServices()
        {
        }
    }

    public static class TD_Db
    {
        internal static bool s_initialized;

        public static void odInitialize(OdExSystemServices services)
        {
            s_initialized = true;
        }

        public static void odUninitialize()
        {
            s_initialized = false;
        }

        // 给设备配上数据库的模型空间视图（一个视图，缩放到全图）
        public static OdGsLayoutHelper setupActiveLayoutViews(OdGsDevice device, OdGiContextForDbDatabase ctx)
        {
            if (ctx == null || ctx.m_db == null)
            {
                throw new OdError(OdResult.eInvalidInput, "the context has no database");
            }
            return new OdGsLayoutHelper(device, ctx.m_db);
        }
    }

    public class OdGiContextForDbDatabase : OdRxObject
    {
        internal OdDbDatabase m_db;
        internal bool m_gsModel;

        private OdGiContextForDbDatabase()
        {
        }

        public static OdGiContextForDbDatabase createObject()
        {
            return new OdGiContextForDbDatabase();
        }

        public void enableGsModel(bool enable)
        {
            m_gsModel = enable;
        }

        public void setDatabase(OdDbDatabase db)
        {
            m_db = db;
        }
    }
}
