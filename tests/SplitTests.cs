/*
 * Checks how DWGDataManager finds drawing frames, splits a drawing into one file per frame and
 * names each sheet, using small drawings written as record text into a per-run temp folder. Split
 * follows the window's order: start the Teigha service, turn forward slashes into backslashes, let
 * GetPolygonInnerValidObjs fill the frame loops, call ExportBlockFrameDatabase2Files only when a
 * loop was found, and stop the service in finally. RunWindow instead builds
 * DWG2RevitLevelConfigForm with queued dialog answers, so its check sees the lists the window
 * filled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace RENSANOR.Tests
{
    public class SplitTests
    {
        private const string Frame = "PLINE 0 closed 4 0 0 0 84100 0 0 84100 59400 0 0 59400 0";
        private const string BlockF = "BLOCK F 0 0|" + Frame + "|ENDBLOCK|";
        /// <summary>
        /// Created once, when the class is first used. Cases reuse file names such as frames, so
        /// each Write replaces the previous file; this works because test parallelization is
        /// disabled.
        /// </summary>
        private static readonly string m_strDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rensanor-split-" + Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public void Split_SampleGivesOneFilePerFrameSortedLeftToRight()
        {
            Ui.Run(() =>
            {
                List<LoopInfo> loops;
                string strFolder;
                List<ViewImpDWGInfo> lstInfo = Split(Ui.SamplePath, out loops, out strFolder);
                // The folder is the user data location plus 图纸预处理_ and the input file name without
                // extension, ending in a backslash that the later string concatenations rely on.
                Assert.Equal(YC.LIB.Product.UserDataLocation + @"\图纸预处理_sample\", strFolder);
                Assert.Equal(new[] { "All.dwg", "图纸1.dwg", "图纸2.dwg", "图纸3.dwg" }, Directory.GetFiles(strFolder).Select(Path.GetFileName).OrderBy(s => s, StringComparer.Ordinal));
                string[] names = { "一层平面图", "二层平面图", "屋顶平面图" };
                for (int i = 0; i < 3; i++)
                {
                    // 左下角外扩2500，从左到右
                    Assert.Equal(i * 100000 - 2500.0, lstInfo[i].m_ArPoint3d[0].x, 3);
                    Assert.Equal(-2500.0, lstInfo[i].m_ArPoint3d[0].y, 3);
                    Assert.Equal(strFolder + "图纸" + (i + 1) + ".dwg", lstInfo[i].m_strDWGPath);
                    string strText = File.ReadAllText(lstInfo[i].m_strDWGPath);
                    // Each of the three titles must appear in sheet i's file exactly when it is
                    // that sheet's own title.
                    Assert.All(names, n => Assert.Equal(n == names[i], strText.Contains(n)));
                    Assert.DoesNotContain("120000 75000", strText);
                }
                string strAll = File.ReadAllText(strFolder + "All.dwg");
                Assert.All(names, n => Assert.Contains(n, strAll));
                Assert.DoesNotContain("120000 75000", strAll);
            });
        }

        [Fact]
        public void Name_SampleSheetsAreNamedInTheWindow()
        {
            List<string> names = null;
            // The names are read from the list's second column while the window is alive and
            // asserted after Run returns; a Yes answer is queued for a box the window may raise.
            RunWindow(Ui.SamplePath, f => names = Ui.Field<ListView>(f, "lvwDrawingList").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToList(), Ui.Click("Yes"));
            Assert.Equal(new[] { "一层平面图", "二层平面图", "屋顶平面图" }, names);
        }

        [Fact]
        public void Split_NoFrameSaysSoInTheWindow()
        {
            // Messages is shared across tests, so it is cleared first and Contains only sees boxes
            // from this window.
            Ui.Messages.Clear();
            RunWindow(Write("noframe", "LINE 0 0 0 1000 0|TEXT 0 0 500 500 0 Standard 图名"), f => Assert.Empty(Ui.Field<ListView>(f, "lvwDrawingList").Items), Ui.Click("OK"));
            Assert.Contains("未检索到图框。", Ui.Messages);
        }

        // 每条记录之间用 | 分开；期望是留下的图框 minX,minY,maxX,maxY
        // 依次：多段线、乱序四条直线、放大两倍的块、两层嵌套、三层嵌套（不找）、大框里的小框、与大框相交的小框、边太短、边太长、转10°
        [Theory]
        [InlineData(Frame, "0,0,84100,59400")]
        [InlineData("LINE 0 0 0 0 59400|LINE 0 84100 59400 0 59400|LINE 0 84100 0 84100 59400|LINE 0 84100 0 0 0", "0,0,84100,59400")]
        [InlineData("BLOCK F 0 0|PLINE 0 closed 4 0 0 0 42050 0 0 42050 29700 0 0 29700 0|ENDBLOCK|INSERT 0 F 1000 2000 2 2 0", "1000,2000,85100,61400")]
        [InlineData(BlockF + "BLOCK G 0 0|INSERT 0 F 0 0 1 1 0|ENDBLOCK|INSERT 0 G 1000 0 1 1 0", "1000,0,85100,59400")]
        [InlineData(BlockF + "BLOCK G 0 0|INSERT 0 F 0 0 1 1 0|ENDBLOCK|BLOCK H 0 0|INSERT 0 G 0 0 1 1 0|ENDBLOCK|INSERT 0 H 1000 0 1 1 0", "")]
        [InlineData("PLINE 0 closed 4 10000 10000 0 52050 10000 0 52050 39700 0 10000 39700 0|" + Frame, "0,0,84100,59400")]
        [InlineData("PLINE 0 closed 4 60000 30000 0 102050 30000 0 102050 59700 0 60000 59700 0|" + Frame, "0,0,84100,59400")]
        [InlineData("PLINE 0 closed 4 0 0 0 14800 0 0 14800 14800 0 0 14800 0|PLINE 0 closed 4 20000 0 0 34900 0 0 34900 14900 0 20000 14900 0", "20000,0,34900,14900")]
        [InlineData("PLINE 0 closed 4 0 0 0 240000 0 0 240000 59400 0 0 59400 0|PLINE 0 closed 4 0 100000 0 237000 100000 0 237000 159400 0 0 159400 0", "0,100000,237000,159400")]
        [InlineData(BlockF + "INSERT 0 F 0 0 1 1 10", "")]
        public void Split_FrameRules(string strDrawing, string strExpected)
        {
            Ui.Run(() =>
            {
                List<LoopInfo> loops;
                string strFolder;
                Split(Write("frames", strDrawing), out loops, out strFolder);
                // Each kept loop becomes minX,minY,maxX,maxY, joined by ;, so an empty string
                // means no frame survived. In the scaled block case, F's 42050 by 29700 frame
                // inserted at (1000, 2000) at scale 2 gives 1000 + 84100 = 85100 and 2000 + 59400
                // = 61400. The 14800 square is dropped while the 14900 one is kept, and the
                // 240000-wide frame is dropped while the 237000-wide one is kept.
                Assert.Equal(strExpected, string.Join(";", loops.Select(l => string.Join(",", l.RectMin.X, l.RectMin.Y, l.RectMax.X, l.RectMax.Y))));
            });
        }

        [Fact]
        public void Split_ColumnsTopFirst_RepeatedNamesNumbered_FrameGrownBy2500()
        {
            Ui.Run(() =>
            {
                // 两列两行（先写右列）：左上、右上有同名图名，下面两张没有图名；左下图框外2000和3000处各一条短线
                string strDrawing = string.Join("|", new[] { 100000, 0 }.SelectMany(x => new[] { 0, 70000 }.Select(y => string.Format("PLINE 0 closed 4 {0} {1} 0 {2} {1} 0 {2} {3} 0 {0} {3} 0", x, y, x + 84100, y + 59400))))
                    + "|TEXT 0 66600 74000 500 0 Standard 图名|TEXT 0 71100 74000 700 0 Standard 甲图|TEXT 0 166600 74000 500 0 Standard 图名|TEXT 0 171100 74000 700 0 Standard 甲图"
                    + "|LINE 0 -2000 1000 -2000 2000|LINE 0 -3000 1000 -3000 2000";
                List<LoopInfo> loops;
                string strFolder;
                // Frames sit at x 0 and 100000 and at y 0 and 70000. The expected names put the
                // left column first and the top row first within a column; untitled sheets are
                // named 图纸, and a repeated name is numbered from 1: 甲图, 图纸, 甲图1, 图纸1.
                List<ViewImpDWGInfo> lstInfo = Split(Write("grid", strDrawing), out loops, out strFolder);
                Assert.Equal(new[] { "甲图", "图纸", "甲图1", "图纸1" }, lstInfo.Select(i => i.m_strDWGName));
                string strText = File.ReadAllText(lstInfo[1].m_strDWGPath);
                // lstInfo[1] is the lower-left sheet. Its frame, grown by 2500 from x 0, reaches x
                // -2500, so the line at x -2000 falls inside and the one at -3000 falls outside.
                Assert.Contains("-2000 1000", strText);
                Assert.DoesNotContain("-3000 1000", strText);
            });
        }

        // 文字 "x y 字高 角度 内容"（Standard 样式），或整条记录；图框为 0 0 84100 59400
        [Theory]
        [InlineData("66600 4000 500 0 图名|71100 4000 700 0 一层平面图", "一层平面图")]
        [InlineData("66600 4000 500 0 图纸名称|71100 4000 700 0 四层平面图", "四层平面图")]
        [InlineData("66600 4000 500 0 图名|MTEXT 0 71100 4500 700 5000 0 Standard 三层平面图", "三层平面图")]
        [InlineData("30000 30000 500 0 图名|34000 30000 500 0 中间图|66600 4000 500 0 图名|71100 4000 700 0 边上图", "边上图")]
        [InlineData("5000 40000 500 90 图名|5000 44000 700 90 侧边图", "侧边图")]
        // 角度窗口 -15..105：下方偏左100°、上方偏右10°可以，上方、左方、110°、-20°不行
        [InlineData("66600 4000 500 0 图名|65579 796 500 0 乙图", "乙图")]
        [InlineData("66600 4000 500 0 图名|69054 4271 500 0 丙图", "丙图")]
        [InlineData("66600 4000 500 0 图名|66600 6000 500 0 二层平面图|60000 4000 500 0 三层平面图|65074 931 500 0 乙图|68919 4776 500 0 丙图", "图纸")]
        // 十倍字宽之外
        [InlineData("66600 4000 500 0 图名|76300 4000 500 0 远处平面图", "图纸")]
        // 以“图”结尾优先，否则近的、角度小的
        [InlineData("66600 4000 500 0 图名|70000 4000 500 0 首层平面|70000 1500 500 0 二层平面图", "二层平面图")]
        [InlineData("66600 4000 500 0 图名|70000 4000 500 0 首层平面|70000 1500 500 0 二层平面", "首层平面")]
        // 明显近的优先于角度小的，与书写先后无关
        [InlineData("66600 4000 500 0 图名|73000 4000 500 0 远处平面|67000 1500 500 0 近处平面", "近处平面")]
        // 忽略词
        [InlineData("66600 4000 500 0 图名|69000 4000 500 0 图号|69000 1000 500 0 首层平面", "首层平面")]
        [InlineData("66600 4000 500 0 图名|69000 4000 500 0 审核人|69000 1000 500 0 首层平面", "首层平面")]
        // 长度 2..30
        [InlineData("66600 4000 500 0 图名|71100 4000 500 0 甲|71100 2000 100 0 一二三四五六七八九十一二三四五六七八九十一二三四五六七八九十一", "图纸")]
        public void Name_Rules(string strTexts, string strExpected)
        {
            Ui.Run(() =>
            {
                // Short entries in the form x y height angle text become TEXT 0 records in style
                // Standard, e.g. 66600 4000 500 0 图名 becomes TEXT 0 66600 4000 500 0 Standard 图名.
                // Entries not starting with a digit, such as MTEXT records, pass through
                // unchanged. Splitting with a limit of 5 keeps the text part whole.
                string strDrawing = Frame + "|" + string.Join("|", strTexts.Split('|').Select(t => char.IsDigit(t[0]) ? "TEXT 0 " + string.Join(" ", t.Split(' ').Take(4)) + " Standard " + t.Split(new[] { ' ' }, 5)[4] : t));
                List<LoopInfo> loops;
                string strFolder;
                Assert.Equal(strExpected, Split(Write("names", strDrawing), out loops, out strFolder).Single().m_strDWGName);
            });
        }

        private static string Write(string strName, string strRecords)
        {
            string strPath = Path.Combine(m_strDir, strName + ".dwg");
            File.WriteAllText(strPath, strRecords.Replace('|', '\n'));
            return strPath;
        }

        // 同窗口一样：启动Teigha服务，反斜杠路径，先找图框再拆图
        private static List<ViewImpDWGInfo> Split(string strPath, out List<LoopInfo> loops, out string strFolder)
        {
            App.TeighaServices.TeighaServicesInstance.InitTeighaService(true);
            try
            {
                using (DWGDataManager manager = new DWGDataManager(Ui.NewDocument()))
                {
                    loops = new List<LoopInfo>();
                    // The sample test expects the output folder to be named after this path's file
                    // name, so the path is given in the backslash form the window uses.
                    strPath = strPath.Replace('/', '\\');
                    manager.GetPolygonInnerValidObjs(strPath, ref loops);
                    strFolder = null;
                    // With no loop found nothing is exported: strFolder stays null and an empty
                    // list is returned.
                    return loops.Count == 0 ? new List<ViewImpDWGInfo>() : manager.ExportBlockFrameDatabase2Files(loops, strPath, out strFolder);
                }
            }
            finally
            {
                App.TeighaServices.TeighaServicesInstance.InitTeighaService(false);
            }
        }

        private static void RunWindow(string strPath, Action<DWG2RevitLevelConfigForm> check, params Func<Form, bool>[] answers)
        {
            Ui.Run(() =>
            {
                App.TeighaServices.TeighaServicesInstance.InitTeighaService(true);
                try
                {
                    // DrawingLoaded is static, so it is reset before each window is built rather
                    // than keeping whatever an earlier test left.
                    DWG2RevitLevelConfigForm.DrawingLoaded = false;
                    // The check runs directly after construction, so any boxes raised while the
                    // form is built must already have an answer waiting.
                    Ui.Answer(answers);
                    using (DWG2RevitLevelConfigForm form = new DWG2RevitLevelConfigForm(Ui.NewDocument(), strPath.Replace('/', '\\')))
                    {
                        check(form);
                    }
                }
                finally
                {
                    App.TeighaServices.TeighaServicesInstance.InitTeighaService(false);
                }
            });
        }
    }
}
