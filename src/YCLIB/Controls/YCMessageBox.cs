using System.Windows.Forms;

namespace YCLIB.Controls
{
    /// <summary>
    /// 统一标题的消息框
    /// </summary>
    public static class YCMessageBox
    {
        /// <summary>
        /// 消息框标题
        /// </summary>
        private const string m_strCaption = "提示";

        /// <summary>
        /// 显示提示信息
        /// </summary>
        /// <param name="strText">提示内容</param>
        /// <returns></returns>
        public static DialogResult Show(string strText)
        {
            return MessageBox.Show(strText, m_strCaption);
        }

        /// <summary>
        /// 显示提示信息，带指定按钮
        /// </summary>
        /// <param name="strText">提示内容</param>
        /// <param name="buttons">按钮</param>
        /// <returns>用户按下的按钮</returns>
        public static DialogResult Show(string strText, MessageBoxButtons buttons)
        {
            return MessageBox.Show(strText, m_strCaption, buttons);
        }

        /// <summary>
        /// 显示警告信息
        /// </summary>
        /// <param name="strText">警告内容</param>
        /// <returns></returns>
        public static DialogResult Warning(string strText)
        {
            return MessageBox.Show(strText, m_strCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
