using System;
using System.Windows.Forms;

namespace YC.LIB
{
    /// <summary>
    /// 把窗口句柄包装成IWin32Window
    /// </summary>
    public class YCWindowHandle : IWin32Window
    {
        /// <summary>
        /// 窗口句柄
        /// </summary>
        private IntPtr m_hWnd;

        /// <summary>
        /// 用窗口句柄构造
        /// </summary>
        /// <param name="hWnd">窗口句柄</param>
        public YCWindowHandle(IntPtr hWnd)
        {
            m_hWnd = hWnd;
        }

        /// <summary>
        /// 窗口句柄
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                return m_hWnd;
            }
        }
    }
}
