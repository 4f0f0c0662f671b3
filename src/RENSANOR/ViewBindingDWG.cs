/*
 * Pairs imported DWG data (name, full path, a four-point region array and curves) with a Revit
 * view; path, curves and view start null.
 */
using System.Collections.Generic;
using Teigha.Core;
using Teigha.TD;

namespace RENSANOR
{
    /// <summary>
    /// DWG导入数据
    /// </summary>
    public class ViewImpDWGInfo
    {
        public string m_strDWGName = string.Empty;     // DWG文件名
        public string m_strDWGPath;                    // DWG文件完整路径
        public OdGePoint3d[] m_ArPoint3d = new OdGePoint3d[4];//文件所在区域位置（矩形）
        public List<OdDbCurve> m_lstCurve;
    }
    public class ViewBindingDWG
    {
        public ViewImpDWGInfo m_viewImpDWGInfo;
        public Autodesk.Revit.DB.View m_view;
    }

}
