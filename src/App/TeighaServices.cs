/*
 * Holds one shared wrapper that starts and stops the Teigha drawing runtime. Calling
 * InitTeighaService with true creates the system services, initializes the database layer with
 * them, then creates the host services; calling it with false disposes both and uninitializes. The
 * detach path dereferences both fields, so it needs an earlier successful attach. Failures are
 * shown in message boxes rather than rethrown.
 */
using System;
using System.Windows.Forms;
using Teigha.TD;
using Teigha.Core;

namespace App
{
    class TeighaServices
    {
        public ExHostAppServices HostAppServices { get; private set; } = null;
        private OdExSystemServices m_TeighaExSysServices = null;
        private static TeighaServices m_appServices;
        private TeighaServices() { }

        /// <summary>
        /// True attaches and false detaches; false is returned only when attaching throws.
        /// </summary>
        public bool InitTeighaService(bool bAttach)
        {
            if (bAttach)
            {
                try
                {
                    m_TeighaExSysServices = new OdExSystemServices();
                    // The system services object must exist before odInitialize, and the host
                    // services are created only after it.
                    TD_Db.odInitialize(m_TeighaExSysServices);
                    HostAppServices = new ExHostAppServices();
                }
                catch (System.Exception exception)
                {
                    MessageBox.Show(exception.Message);
                    return false;
                }
            }
            else
            {
                try
                {
                    m_TeighaExSysServices.Dispose();
                    HostAppServices.Dispose();
                }
                catch (Teigha.Core.OdEdException oOdEdE)
                {
                    //不能忽略的异常
                    MessageBox.Show("发生异常：" + oOdEdE.Message);
                }

                // Uninitialization still runs after a failed dispose, because that exception is
                // only shown.
                Teigha.Core.Helpers.odUninit();
                try
                {
                    Teigha.TD.TD_Db.odUninitialize();
                }
                catch (Teigha.Core.OdEdException)
                {
                    //执行在非DwgViewer程序构造的DwgViewer控件，会报错
                    // （缺少消息传递程序，未能运行操作->零解析数据库）
                    //然而退出程序不影响
                }
                catch (System.Exception)
                {
                }
            }
            return true;
        }
        public static TeighaServices TeighaServicesInstance
        {
            get
            {
                // Lazy creation without locking; if construction fails the field stays null and
                // the next access retries.
                if (m_appServices == null)
                {
                    try
                    {
                        m_appServices = new TeighaServices();
                    }
                    catch (System.Exception exception)
                    {
                        MessageBox.Show(exception.ToString(), "new TeighaServices 错误");
                    }
                }
                return m_appServices;
            }
        }

    }
}
