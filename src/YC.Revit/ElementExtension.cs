using Autodesk.Revit.DB;

namespace YC.Revit
{
    /// <summary>
    /// 图元、文档的扩展方法
    /// </summary>
    public static class ElementExtension
    {
        /// <summary>
        /// 按名称取图元的参数，没有该参数时返回null
        /// </summary>
        /// <param name="element">图元</param>
        /// <param name="strName">参数名</param>
        /// <returns></returns>
        public static Parameter GetParameter(this Element element, string strName)
        {
            return element.LookupParameter(strName);
        }

        /// <summary>
        /// 在指定标高处新建楼层
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="dElevation">标高</param>
        /// <returns></returns>
        public static Level YCNewLevel(this Document doc, double dElevation)
        {
            return Level.Create(doc, dElevation);
        }

        /// <summary>
        /// 获取楼层的标头类型
        /// </summary>
        /// <param name="level">楼层</param>
        /// <param name="doc">文档</param>
        /// <returns></returns>
        public static LevelType GetLevelType(this Level level, Document doc)
        {
            return doc.GetElement(level.GetTypeId()) as LevelType;
        }

        /// <summary>
        /// 修改楼层的标头类型
        /// </summary>
        /// <param name="level">楼层</param>
        /// <param name="newType">新的标头类型</param>
        public static void ChangeLevelType(this Level level, LevelType newType)
        {
            level.ChangeTypeId(newType.Id);
        }
    }
}
