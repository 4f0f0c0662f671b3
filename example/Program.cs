// RevitHost: does Revit's part for the example — builds a stand-in document as a Chinese project template holds it,
// calls the command that Revit would call, then prints the document.
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    /// <summary>
    /// Defines no overview line; Main drives the whole run and NewDocument supplies the document it
    /// works on.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Windows Forms common dialogs, such as the file dialog mentioned below, need the main
        /// thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // 文件对话框从图纸所在的文件夹打开
            string strDwg = args.Length > 0 ? args[0] : "sample.dwg";
            // GetFullPath resolves a relative argument against the current folder and does not
            // check that the file exists, so the default "sample.dwg" resolves to the current
            // folder itself.
            string strFolder = Path.GetDirectoryName(Path.GetFullPath(strDwg));
            // A file dialog that starts from the current folder then opens in the drawing's
            // folder.
            Directory.SetCurrentDirectory(strFolder);

            ExternalCommandData data = NewDocument();
            Document doc = data.Application.ActiveUIDocument.Document;

            string strMessage = "";
            // The command receives the same data object, so it works on the levels and plans built
            // by NewDocument.
            Result result = new RENSANOR.DWG2RevitLevelConfigCmd().Execute(data, ref strMessage, new ElementSet());
            Console.WriteLine("Result: " + result);

            // Levels are printed lowest first; 304.8 turns internal feet back into millimetres,
            // e.g. RF at 9000/304.8 ≈ 29.528 ft prints as 9000 mm.
            foreach (Level lvl in new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.Elevation))
            {
                Console.WriteLine("Level {0}: {1} mm, {2}", lvl.Name, Math.Round(lvl.Elevation * 304.8, 1), doc.GetElement(lvl.GetTypeId()).Name);
            }
            foreach (ViewPlan plan in new FilteredElementCollector(doc).OfClass(typeof(ViewPlan)))
            {
                Console.WriteLine("Floor plan {0} (level {1}, {2})", plan.Name, plan.GenLevel.Name, plan.LookupParameter("视图分类-子").AsString());
            }
            foreach (ImportInstance link in new FilteredElementCollector(doc).OfClass(typeof(ImportInstance)))
            {
                XYZ pos = link.GetTransform().Origin;
                // The link origin is printed in feet, the internal length unit, to three decimals.
                Console.WriteLine("Linked {0} in {1} at ({2:0.###}, {3:0.###}, {4:0.###}) ft", link.Category.Name, doc.GetElement(link.OwnerViewId).Name, pos.X, pos.Y, pos.Z);
            }
            return 0;
        }

        /// <summary>
        /// 搭建示例文档：标头类型上标头、下标头、正负零标高；楼层1F、2F、3F及出图的RF，每层一个平面视图；第一个平面为当前视图。
        /// </summary>
        public static ExternalCommandData NewDocument()
        {
            Document doc = new Document();
            // Both view parameters must exist before any plan is created, because the loop below
            // looks them up on each new plan.
            doc.AddProjectParameter("视图分类-父", BuiltInCategory.OST_Views);
            doc.AddProjectParameter("视图分类-子", BuiltInCategory.OST_Views);
            LevelType typeUp = LevelType.Create(doc, "上标头");
            // This type is added to the document's type list, but no level here is given it.
            LevelType.Create(doc, "下标头");
            LevelType typeZero = LevelType.Create(doc, "正负零标高");
            ViewPlan planFirst = null;
            foreach (var level in new[] { ("1F", 0.0, "01建筑"), ("2F", 3000.0, "01建筑"), ("3F", 6000.0, "01建筑"), ("RF", 9000.0, "02出图") })
            {
                // Elevations are listed in millimetres and stored in feet, e.g. 3000 mm becomes
                // about 9.843 ft.
                Level lvl = Level.Create(doc, level.Item2 / 304.8);
                lvl.Name = level.Item1;
                // Only the level at elevation 0 (1F) gets the zero-level type; 2F, 3F and RF get
                // the upper-head type.
                lvl.ChangeTypeId(level.Item2 == 0 ? typeZero.Id : typeUp.Id);
                ViewPlan plan = ViewPlan.Create(doc, lvl.Id);
                plan.LookupParameter("视图分类-父").Set("建筑");
                plan.LookupParameter("视图分类-子").Set(level.Item3);
                // ?? keeps the first plan created, which is the 1F plan.
                planFirst = planFirst ?? plan;
            }
            UIDocument uidoc = new UIDocument(doc) { ActiveView = planFirst };
            return new ExternalCommandData(new UIApplication(new Application()) { ActiveUIDocument = uidoc });
        }
    }
}
