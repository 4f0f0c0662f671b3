using Autodesk.Revit.DB;

namespace Assist
{
    /// <summary>
    /// 不同Revit版本间有差异的接口
    /// </summary>
    public static class RevitVersionFuncs
    {
        /// <summary>
        /// 获取文档中该类单位的显示单位
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="unitType">单位类别</param>
        /// <returns></returns>
        public static DisplayUnitType GetDisplayUnitType(Document doc, UnitType unitType)
        {
            return doc.GetUnits().GetFormatOptions(unitType).DisplayUnits;
        }

        /// <summary>
        /// 按ID获取图元
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="id">图元ID</param>
        /// <returns></returns>
        public static Element GetElement(Document doc, ElementId id)
        {
            return doc.GetElement(id);
        }

        /// <summary>
        /// 为楼层创建平面视图并命名
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="strName">视图名称</param>
        /// <param name="level">楼层</param>
        /// <param name="type">平面类型</param>
        /// <returns></returns>
        public static ViewPlan NewViewPlan(Document doc, string strName, Level level, ViewPlanType type)
        {
            ViewPlan viewPlan = ViewPlan.Create(doc, level.Id);
            viewPlan.Name = strName;
            return viewPlan;
        }
    }
}
