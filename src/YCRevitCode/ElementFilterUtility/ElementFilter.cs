using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace YCRevitCode.ElementFilterUtility
{
    /// <summary>
    /// 图元过滤
    /// </summary>
    public static class ElementFilter
    {
        /// <summary>
        /// 获取文档中指定类、指定类别的全部图元
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="elementClass">图元类</param>
        /// <param name="category">图元类别</param>
        /// <returns></returns>
        public static IList<Element> FindSpecialElements(Document doc, Type elementClass, BuiltInCategory category)
        {
            return new FilteredElementCollector(doc).OfClass(elementClass).OfCategory(category).ToElements();
        }
    }
}
