/*
 * Looks up elements in a Revit document: the active view's type and level, levels sorted by
 * elevation or picked by elevation range or name, grid, wall and dimension types by name, family
 * instance ids of one category, and the names of installed system fonts. Each lookup runs its own
 * FilteredElementCollector, and no results are cached between calls.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using Autodesk.Revit.DB;

namespace YCRevitCode.ElementSearchUtility
{
    /// <summary>
    /// 文档中图元的查找
    /// </summary>
    public static class ElementSearchMethod
    {
        /// <summary>
        /// 获得当前视图的类型
        /// </summary>
        /// <param name="doc">文档</param>
        /// <returns></returns>
        public static ViewType GetCurrentViewType(Document doc)
        {
            // Reads the document's active view at the time of the call.
            return doc.ActiveView.ViewType;
        }

        /// <summary>
        /// 获得当前视图的标高
        /// </summary>
        /// <param name="doc">文档</param>
        /// <returns></returns>
        public static Level GetCurrentViewLevel(Document doc)
        {
            // GenLevel is the level the active view is associated with.
            return doc.ActiveView.GenLevel;
        }

        /// <summary>
        /// 获取所有标高，按标高值从低到高排列
        /// </summary>
        /// <param name="doc">文档</param>
        /// <returns></returns>
        public static List<Level> GetAllLevel(Document doc)
        {
            // OrderBy is stable, so levels at the same elevation keep the collector's order.
            return new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>()
                .OrderBy(level => level.Elevation).ToList();
        }

        /// <summary>
        /// 获取minLevel与maxLevel之间（含两端）的所有标高，按标高值从低到高排列
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="minLevel">下端楼层</param>
        /// <param name="maxLevel">上端楼层</param>
        /// <returns></returns>
        public static List<Level> GetAllLevel(Document doc, Level minLevel, Level maxLevel)
        {
            // Both ends are inclusive and compared exactly, without tolerance. If minLevel is
            // above maxLevel, the list is empty.
            return GetAllLevel(doc).Where(level => level.Elevation >= minLevel.Elevation && level.Elevation <= maxLevel.Elevation).ToList();
        }

        /// <summary>
        /// 根据名称获取楼层，没有时返回null
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="strName">楼层名</param>
        /// <returns></returns>
        public static Level GetLevelByName(Document doc, string strName)
        {
            // The name comparison is exact and case-sensitive. When several levels share a name,
            // the first in collector order is returned.
            return new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>()
                .FirstOrDefault(level => level.Name == strName);
        }

        /// <summary>
        /// 获取指定名称的轴网类型，没有时返回null
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="strName">类型名</param>
        /// <returns></returns>
        public static GridType GetGridTypeByName(Document doc, string strName)
        {
            // Same rule as the level lookup: the first exact name match, or null.
            return new FilteredElementCollector(doc).OfClass(typeof(GridType)).Cast<GridType>()
                .FirstOrDefault(gridType => gridType.Name == strName);
        }

        /// <summary>
        /// 获取指定名称的墙类型，没有时返回null
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="strName">类型名</param>
        /// <returns></returns>
        public static WallType GetWallTypeByName(Document doc, string strName)
        {
            // Same rule: the first WallType whose name matches exactly.
            return new FilteredElementCollector(doc).OfClass(typeof(WallType)).Cast<WallType>()
                .FirstOrDefault(wallType => wallType.Name == strName);
        }

        /// <summary>
        /// 获取指定名称、指定样式（线性，径向，角度，弧长）的标注类型，没有时返回null
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="strName">类型名</param>
        /// <param name="styleType">标注样式</param>
        /// <returns></returns>
        public static DimensionType GetDimTypeByName(Document doc, string strName, DimensionStyleType styleType)
        {
            // Both the name and the style type must match, so a linear type with the same name as
            // a radial one is not returned when asking for radial.
            return new FilteredElementCollector(doc).OfClass(typeof(DimensionType)).Cast<DimensionType>()
                .FirstOrDefault(dimType => dimType.Name == strName && dimType.StyleType == styleType);
        }

        /// <summary>
        /// 获取指定类别的所有族实例
        /// </summary>
        /// <param name="doc">文档</param>
        /// <param name="builtInCategory">类别</param>
        /// <returns></returns>
        public static ICollection<ElementId> GetAllFamilyInstance(Document doc, BuiltInCategory builtInCategory)
        {
            // Returns ids rather than elements; callers must fetch each element from the document
            // themselves.
            return new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).OfCategory(builtInCategory).ToElementIds();
        }

        /// <summary>
        /// 获得系统所有字体名
        /// </summary>
        /// <param name="doc">文档</param>
        /// <returns></returns>
        public static List<string> GetSystemFontTypeStringArray(Document doc)
        {
            List<string> lstFontName = new List<string>();
            // The using block disposes the font collection once the names have been copied out as
            // strings.
            using (InstalledFontCollection fonts = new InstalledFontCollection())
            {
                foreach (FontFamily family in fonts.Families)
                {
                    // Names are added in the order Families returns them.
                    lstFontName.Add(family.Name);
                }
            }
            return lstFontName;
        }
    }
}
