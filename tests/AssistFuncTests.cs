using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace RENSANOR.Tests
{
    public class AssistFuncTests
    {
        [Fact]
        public void AssistFunc_FindsViewLevelsTypesAndInstances()
        {
            Document doc = Ui.NewDocument().Application.ActiveUIDocument.Document;
            Level.Create(doc, -3000 / 304.8).Name = "B1";
            GridType.Create(doc, "轴网");
            WallType.Create(doc, "墙200");
            DimensionType.Create(doc, "线性", DimensionStyleType.Linear);
            FamilyInstance door = FamilyInstance.Create(doc, BuiltInCategory.OST_Doors);
            FamilyInstance.Create(doc, BuiltInCategory.OST_Windows);

            Assert.Equal(ViewType.FloorPlan, AssistFunc.GetCurrentViewType(doc));
            Assert.Equal("1F", AssistFunc.GetCurrentViewLevel(doc).Name);
            Assert.Equal(new[] { "B1", "1F", "2F", "3F", "RF" }, AssistFunc.GetAllLevel(doc).Select(l => l.Name));
            // 两端的楼层也算在内
            Assert.Equal(new[] { "1F", "2F", "3F" }, AssistFunc.GetAllLevel(doc, AssistFunc.GetLevelByName(doc, "1F"), AssistFunc.GetLevelByName(doc, "3F")).Select(l => l.Name));
            Assert.Null(AssistFunc.GetLevelByName(doc, "5F"));
            Assert.Equal("轴网", AssistFunc.GetGridTypeByName(doc, "轴网").Name);
            Assert.Equal("墙200", AssistFunc.GetWallTypeByName(doc, "墙200").Name);
            Assert.Null(AssistFunc.GetWallTypeByName(doc, "轴网"));
            Assert.Equal("线性", AssistFunc.GetDimTypeByName(doc, "线性", DimensionStyleType.Linear).Name);
            Assert.Null(AssistFunc.GetDimTypeByName(doc, "线性", DimensionStyleType.Radial));
            Assert.Equal(new[] { door.Id }, AssistFunc.GetAllFamilyInstance(doc, BuiltInCategory.OST_Doors));
        }

        [Fact]
        public void AssistFunc_CompressesListsKeepingOrderAndSubtractsIds()
        {
            Document doc = Ui.NewDocument().Application.ActiveUIDocument.Document;
            List<XYZ> lstPoint = new List<XYZ> { new XYZ(1, 0, 0), new XYZ(0, 1, 0), new XYZ(1, 0, 1.0e-8) };
            Assert.Equal(2, AssistFunc.CompressArray(lstPoint));
            Assert.Equal(1, lstPoint[1].Y);

            Grid a = Grid.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)));
            Grid b = Grid.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(0, 10, 0)));
            List<Grid> lstGrid = new List<Grid> { b, a, b };
            Assert.Equal(2, AssistFunc.CompressArray(lstGrid));
            Assert.Equal(new[] { b, a }, lstGrid);
            List<Element> lstElement = new List<Element> { a, a };
            Assert.Equal(1, AssistFunc.CompressArray(lstElement));

            List<ElementId> lstId = AssistFunc.SubCollection(new List<ElementId> { new ElementId(3), new ElementId(1), new ElementId(2) }, new List<ElementId> { new ElementId(1) });
            Assert.Equal(new[] { 3, 2 }, lstId.Select(id => id.IntegerValue));
        }

        [Fact]
        public void AssistFunc_ConvertsUnitsResizesImagesAndListsFonts()
        {
            Assert.Equal(1, AssistFunc.mmToFeet(304.8), 9);
            Assert.Equal(304.8, AssistFunc.feetToMM(1), 9);
            Assert.Equal(0.09290304, AssistFunc.feet2ToM2(1), 9);
            Assert.Equal(1, AssistFunc.m2ToFeet2(0.09290304), 9);
            Assert.Equal(Math.PI, AssistFunc.AngleToRadian(180), 9);
            Assert.Equal(90, AssistFunc.RadianToAngle(Math.PI / 2), 9);
            Assert.Equal(new Size(30, 10), AssistFunc.ResizeImage(new Bitmap(60, 40), 30, 10).Size);
            Assert.NotEmpty(AssistFunc.GetSystemFontTypeStringArray(null));
        }

        [Fact]
        public void AssistFunc_LoadsTheFamilyChosenInTheFileDialog()
        {
            Ui.Run(() =>
            {
                UIApplication uiApp = Ui.NewDocument().Application;
                string strPath = Path.Combine(Path.GetTempPath(), "门" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".rfa");
                File.WriteAllText(strPath, "rfa");
                Ui.Answer(Ui.ChooseFile(strPath));
                Assert.True(AssistFunc.LoadStandardFamily(uiApp));
                Assert.Single(new FilteredElementCollector(uiApp.ActiveUIDocument.Document).OfClass(typeof(Family)).ToElements(), f => f.Name == Path.GetFileNameWithoutExtension(strPath));

                // 取消对话框不载入
                Ui.Answer(Ui.Click("Cancel"));
                Assert.False(AssistFunc.LoadStandardFamily(uiApp));
            });
        }
    }
}
