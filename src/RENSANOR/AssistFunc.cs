/*
 * Static helpers for a Revit add-in: unit conversions, lookups of levels and element types, list
 * deduplication, bitmap resizing and a file dialog that loads a family into the active document.
 * Most members forward straight to the utility libraries (UnitUtility, ElementSearchMethod,
 * XYZUtilityMethod, GenericUtilityMethod), so their behaviour on missing names, empty lists or
 * null input is the behaviour of those callees. The class keeps no state apart from the public
 * precision field, so its methods can be called in any order.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using YCCodeBase.Math;
using YCRevitCode.ElementSearchUtility;
using YCCodeBase.CommonUtility;
using YCRevitCode.XYZUtility;
using Rectangle = System.Drawing.Rectangle;

namespace RENSANOR
{
    public class AssistFunc
    {
        /// <summary>
        /// Shared tolerance of 1e-6. The field is public, static and not readonly, so an assignment
        /// anywhere changes it for every reader in the process.
        /// </summary>
        public static double precision = 0.000001;

        /// <summary>
        /// Revit's internal length unit is the foot, so model lengths pass through these wrappers.
        /// With the standard factor, 304.8 mm corresponds to 1 foot.
        /// </summary>
        public static double mmToFeet(double val)
        {
            return UnitUtility.MMToFeet(val);
        }
        public static double feetToMM(double val)
        {
            return UnitUtility.FeetToMM(val);
        }

        /// <summary>
        /// The area counterparts convert between square feet and square metres, again by delegating
        /// to UnitUtility.
        /// </summary>
        public static double feet2ToM2(double val)
        {
            return UnitUtility.SquareFeetToSquareMeter(val);
        }

        public static double m2ToFeet2(double val)
        {
            return UnitUtility.SquareMeterToSquareFeet(val);
        }
        /// <summary>
        /// 角度 -> 弧度
        /// </summary>
        /// <param name="val">对应为Degree</param>
        /// <returns></returns>
        public static double AngleToRadian(double val)
        {
            return UnitUtility.AngleToRadian(val);
        }
        /// <summary>
        /// 弧度 -> 角度
        /// </summary>
        /// <param name="val">对应为Radian</param>
        public static double RadianToAngle(double val)
        {
            return UnitUtility.RadianToAngle(val);
        }
        public static bool IsOdd(int nSource)
        {
            return MathUtility.IsOdd(nSource);
        }
        /// <summary>
        /// The method strips two trailing path segments from the assembly location. For example,
        /// C:\a\bin\Release\X.dll becomes C:\a\bin after the two cuts.
        /// </summary>
        public static string GetAppRootPath()
        {
            // 程序集路径
            string path = Assembly.GetExecutingAssembly().Location;
            // 删除文件名
            int idx = path.LastIndexOf("\\");
            // This removes the file name. If the location contains no backslash, LastIndexOf
            // returns -1 and Substring throws ArgumentOutOfRangeException.
            path = path.Substring(0, idx);
            // 删除[Debug|Release]
            idx = path.LastIndexOf("\\");
            // This removes whichever folder is last, whatever its name. Nothing checks that the
            // folder is actually Debug or Release.
            path = path.Substring(0, idx);
            return path;
        }
        /// <summary>
        /// 获得当前视图的类型
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static ViewType GetCurrentViewType(Document doc)
        {
            return ElementSearchMethod.GetCurrentViewType(doc);
        }

        /// <summary>
        /// 获得当前视图的标高
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static Level GetCurrentViewLevel(Document doc)
        {
            return ElementSearchMethod.GetCurrentViewLevel(doc);
        }

        /// <summary>
        /// 获取所有标高
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static List<Level> GetAllLevel(Document doc)
        {
            return ElementSearchMethod.GetAllLevel(doc);
        }

        /// <summary>
        /// 获取minLevel与maxLevel之间的所有标高
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="minLevel"></param>
        /// <param name="maxLevel"></param>
        /// <returns></returns>
        public static List<Level> GetAllLevel(Document doc, Level minLevel, Level maxLevel)
        {
            return ElementSearchMethod.GetAllLevel(doc, minLevel, maxLevel);
        }

        /// <summary>
        /// 根据名称获取楼层
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static Level GetLevelByName(Document doc, string name)
        {
            return ElementSearchMethod.GetLevelByName(doc, name);
        }

        /// <summary>
        /// 获取指定名称的轴网类型
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static GridType GetGridTypeByName(Document doc, string name)
        {
            return ElementSearchMethod.GetGridTypeByName(doc, name);
        }

        /// <summary>
        /// 获取指定名字的墙类型
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static WallType GetWallTypeByName(Document doc, string name)
        {
            return ElementSearchMethod.GetWallTypeByName(doc, name);
        }
        /// <summary>
        /// 获取指定名字的标注类型（线性，径向，角度，弧长）
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="name"></param>
        /// <param name="styleType"></param>
        /// <returns></returns>
        public static DimensionType GetDimTypeByName(Document doc, string name, DimensionStyleType styleType)
        {
            return ElementSearchMethod.GetDimTypeByName(doc,name,styleType);
        }

        /// <summary>
        /// 这是一个数组压縮函數
        /// 這個函數不僅壓縮數組而且不排序
        /// 為什麼不排序，因為如果排序的話任務是比較大的，要考慮數值型大小的問題，還有考慮到字符
        /// 串的排序方法的問題。
        /// 所以，為了簡化便於實現，就此妥協。
        /// </summary>
        /// <param name="arPt"></param>
        /// <returns></returns>
        public static int CompressArray(List<XYZ> arPt)
        {
            // XYZ points go through XYZUtilityMethod. The Element and Grid overloads below share
            // the generic helper instead, and the returned int comes straight from the callee.
            return XYZUtilityMethod.CompressArray(arPt);
        }

        /// <summary>
        /// 这是一个数组压縮函數
        /// 這個函數不僅壓縮數組而且不排序
        /// 為什麼不排序，因為如果排序的話任務是比較大的，要考慮數值型大小的問題，還有考慮到字符
        /// 串的排序方法的問題。
        /// 所以，為了簡化便於實現，就此妥協。
        /// </summary>
        /// <param name="arElements"></param>
        /// <returns></returns>
        public static int CompressArray(List<Element> arElements)
        {
            // Element and Grid lists use the same generic helper, instantiated per type. The list
            // is passed by reference, so any removal happens in the caller's list.
            return GenericUtilityMethod.CompressArrayByContains<Element>(arElements);
        }

        /// <summary>
        /// 这是一个数组压縮函數
        /// 這個函數不僅壓縮數組而且不排序
        /// 為什麼不排序，因為如果排序的話任務是比較大的，要考慮數值型大小的問題，還有考慮到字符
        /// 串的排序方法的問題。
        /// 所以，為了簡化便於實現，就此妥協。
        /// </summary>
        /// <param name="arObj"></param>
        /// <returns></returns>
        public static int CompressArray(List<Grid> arObj)
        {
            return GenericUtilityMethod.CompressArrayByContains<Grid>(arObj);
        }

        /// <summary>
        /// 修改图片大小
        /// </summary>
        /// <param name="bmp">传入的图片</param>
        /// <param name="newW">修改的宽度</param>
        /// <param name="newH">修改的高度</param>
        /// <returns></returns>
        public static Bitmap ResizeImage(Bitmap bmp, int newW, int newH)
        {
            // The whole source rectangle is stretched onto the new size with no aspect correction.
            // For example, 200x100 resized to 50x50 is squashed horizontally. Any exception, such
            // as a null bmp or a non-positive newW or newH that the Bitmap constructor rejects, is
            // caught and turned into a null return, so callers must check for null.
            try
            {
                //从原图象创建个图形
                Bitmap b = new Bitmap(newW, newH);
                Graphics g = Graphics.FromImage(b);
                //指定高质量的双三次插值法。执行预筛选以确保高质量的收缩。此模式可产生质量最高的转换图像。
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                //在指定位置并且按指定大小绘制指定的 Image 的指定部分。
                g.DrawImage(bmp, new Rectangle(0, 0, newW, newH), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
                // The Graphics object is released before returning. The returned bitmap belongs to
                // the caller, who must dispose it.
                g.Dispose();
                return b;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// load an rfa file
        /// </summary>
        /// <param name="uiApp"></param>
        /// <returns></returns>
        public static bool LoadStandardFamily(UIApplication uiApp)
        {
            IDictionary<string, string> paths = uiApp.Application.GetLibraryPaths();
            string initialDirectory;
            // The initial folder is the library path registered under this key. If the key is
            // absent, or its value is empty, the dialog opens at the C: drive root.
            string key = "Metric Library";
            uiApp.Application.GetLibraryPaths().TryGetValue(key, out initialDirectory);
            if (string.IsNullOrEmpty(initialDirectory))
            {
                initialDirectory = "c:\\";
            }
            OpenFileDialog dlg = new OpenFileDialog
            {
                InitialDirectory = initialDirectory,
                Filter = "Family Files (*.rfa)|*.rfa"
            };
            // Cancelling or closing the dialog returns false before the document is touched.
            if (DialogResult.OK != dlg.ShowDialog())
            {
                return false;
            }
            Family family;
            // The family loads into the active UI document, and the method's return value is
            // LoadFamily's own bool. The loaded Family object is discarded.
            return uiApp.ActiveUIDocument.Document.LoadFamily(dlg.FileName, out family);
        }
        /// <summary>
        /// 根据指定的族类型获取所有的族实例(直接加载文档)
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="builtInCategory"></param>
        /// <returns></returns>
        public static ICollection<ElementId> GetAllFamilyInstance(Document doc, BuiltInCategory builtInCategory)
        {

            return ElementSearchMethod.GetAllFamilyInstance(doc, builtInCategory);
        }

        /// <summary>
        /// 获得系统所有字型
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static List<String> GetSystemFontTypeStringArray(Document doc)
        {
            return ElementSearchMethod.GetSystemFontTypeStringArray(doc);
        }
        
        /// <summary>
        /// 按照A-B的顺序添加值
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static List<ElementId> SubCollection(List<ElementId> a, List<ElementId> b)
        {
            // Items of a that appear in b are removed, keeping a's order and any repeats within a.
            // For example, a=[1,2,2,3] and b=[2] give [1,3]. b.Contains is a linear scan, so the
            // cost grows with |a|·|b|. A null a or b throws.
            List<ElementId> collection = new List<ElementId>();
            foreach (ElementId id in a)
            {
                if (!b.Contains(id))
                {
                    collection.Add(id);
                }
            }
            return collection;
        }
    }
}
