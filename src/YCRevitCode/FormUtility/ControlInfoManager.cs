/*
 * Saves a window's bounds and the column widths of every ListView on it to an XML file, and reads
 * them back. The constructor fixes the file path. GetControlInfoToXml writes the file, typically
 * as the form closes, and SetControlInfoToForm reapplies it, typically before the form is shown.
 * List views are matched by their Name on restore, so names must be unique and stable between
 * runs.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;

namespace YCRevitCode.FormUtility
{
    /// <summary>
    /// 保存和恢复窗体的位置大小、列表的列宽。
    /// 文件：用户数据目录下以窗体名命名的XML文件，如
    /// &lt;ControlInfo&gt;
    ///   &lt;Form X="" Y="" Width="" Height=""/&gt;
    ///   &lt;ListView Name=""&gt;&lt;Column Index="" Width=""/&gt;…&lt;/ListView&gt;
    /// &lt;/ControlInfo&gt;
    /// </summary>
    public class ControlInfoManager
    {
        /// <summary>
        /// 窗体
        /// </summary>
        private Form m_form;

        /// <summary>
        /// XML文件路径
        /// </summary>
        private string m_strFilePath;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="form">窗体</param>
        /// <param name="lstSpecialControl">特殊控件（未用）</param>
        /// <param name="strFolder">保存目录，为null时用用户数据目录</param>
        /// <param name="strFileName">文件名（不含扩展名），为null时用窗体名</param>
        public ControlInfoManager(Form form, List<KeyValuePair<Control, bool>> lstSpecialControl, string strFolder, string strFileName)
        {
            m_form = form;
            // Example: form name "MainForm" and folder "D:\Data" give "D:\Data\MainForm.xml".
            // Passing null for either argument falls back to the user data location or the form
            // name.
            m_strFilePath = (strFolder ?? YC.LIB.Product.UserDataLocation) + "\\" + (strFileName ?? form.Name) + ".xml";
        }

        /// <summary>
        /// 从XML文件恢复窗体的位置大小、列表的列宽
        /// </summary>
        public void SetControlInfoToForm()
        {
            if (!File.Exists(m_strFilePath))
            {
                // With no saved file, the form keeps its designed position and size.
                return;
            }
            XElement root = XDocument.Load(m_strFilePath).Root;

            XElement xForm = root.Element("Form");
            if (xForm != null)
            {
                // Manual start position stops WinForms from placing the form somewhere else when
                // it is shown, which would replace the restored bounds.
                m_form.StartPosition = FormStartPosition.Manual;
                // Each of the four attributes must be present; casting a missing XAttribute to int
                // throws.
                m_form.Bounds = new Rectangle((int)xForm.Attribute("X"), (int)xForm.Attribute("Y"),
                    (int)xForm.Attribute("Width"), (int)xForm.Attribute("Height"));
            }

            foreach (XElement xList in root.Elements("ListView"))
            {
                // The search is recursive. An empty name, or a control that is not a ListView,
                // skips that element.
                ListView lvw = FindControl(m_form, (string)xList.Attribute("Name")) as ListView;
                if (lvw == null)
                {
                    continue;
                }
                foreach (XElement xColumn in xList.Elements("Column"))
                {
                    int nIndex = (int)xColumn.Attribute("Index");
                    // Saved columns beyond the list's current column count are ignored, so
                    // removing a column does not break the restore.
                    if (nIndex < lvw.Columns.Count)
                    {
                        lvw.Columns[nIndex].Width = (int)xColumn.Attribute("Width");
                    }
                }
            }
        }

        /// <summary>
        /// 把窗体的位置大小、列表的列宽保存到XML文件
        /// </summary>
        public void GetControlInfoToXml()
        {
            // 最大化、最小化时保存还原后的位置大小
            Rectangle rectForm = m_form.WindowState == FormWindowState.Normal ? m_form.Bounds : m_form.RestoreBounds;
            XElement root = new XElement("ControlInfo",
                new XElement("Form",
                    new XAttribute("X", rectForm.X), new XAttribute("Y", rectForm.Y),
                    new XAttribute("Width", rectForm.Width), new XAttribute("Height", rectForm.Height)));

            List<ListView> lstListView = new List<ListView>();
            // Lists are gathered in depth-first order, including those inside nested containers.
            CollectListViews(m_form, lstListView);
            foreach (ListView lvw in lstListView)
            {
                // A list with an empty Name is still written, but FindControl skips it on restore.
                XElement xList = new XElement("ListView", new XAttribute("Name", lvw.Name));
                foreach (ColumnHeader column in lvw.Columns)
                {
                    xList.Add(new XElement("Column", new XAttribute("Index", column.Index), new XAttribute("Width", column.Width)));
                }
                root.Add(xList);
            }

            // Save replaces any existing file completely.
            new XDocument(root).Save(m_strFilePath);
        }

        /// <summary>
        /// 收集控件下的全部列表
        /// </summary>
        /// <param name="parent">父控件</param>
        /// <param name="lstListView">列表集合</param>
        private static void CollectListViews(Control parent, List<ListView> lstListView)
        {
            foreach (Control ctrl in parent.Controls)
            {
                if (ctrl is ListView)
                {
                    lstListView.Add((ListView)ctrl);
                }
                // Recurses into every child, including ListViews, so every list at any depth is
                // found.
                CollectListViews(ctrl, lstListView);
            }
        }

        /// <summary>
        /// 按名称查找子控件
        /// </summary>
        /// <param name="parent">父控件</param>
        /// <param name="strName">控件名</param>
        /// <returns>找不到或控件名为空时返回null</returns>
        private static Control FindControl(Control parent, string strName)
        {
            if (string.IsNullOrEmpty(strName))
            {
                return null;
            }
            // The true argument searches all descendants; if several share the name, the first is
            // used.
            Control[] arCtrl = parent.Controls.Find(strName, true);
            return arCtrl.Length > 0 ? arCtrl[0] : null;
        }
    }
}
