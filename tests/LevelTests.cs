using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace RENSANOR.Tests
{
    public class LevelTests
    {
        [Fact]
        public void FloorSettings_AddApplyDeleteReachTheDocumentAndTheFloorList()
        {
            Ui.Run(() =>
            {
                ExternalCommandData data = Ui.NewDocument();
                Document doc = data.Application.ActiveUIDocument.Document;
                List<string> lstFloors = null, lstPaired = null;
                string strTable = null, strPreview = null;
                int nCurves = 0;
                // 楼层设置按钮隐藏，由拆分窗口的处理函数打开；模态窗体里的操作延后到回答之后执行
                Ui.Answer(Ui.ChooseFile(Ui.SamplePath), Ui.Click("Yes"), Ui.On<DWG2RevitLevelConfigForm>(f => f.BeginInvoke((Action)(() =>
                {
                    Ui.Drag(f, 0, 1);   // 一层平面图配给2F，刷新后仍配着
                    Call(f, "btnFloorSetting_Click");
                    lstFloors = Ui.Field<ListView>(f, "lvwFloorAndDrawing").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text + i.SubItems[2].Text).ToList();
                    lstPaired = Ui.Field<List<ViewBindingDWG>>(f, "m_lstView").Select(v => v.m_viewImpDWGInfo == null ? "" : v.m_viewImpDWGInfo.m_strDWGName).ToList();
                    f.Close();
                }))), Ui.On<DlgLevelSet>(d => d.BeginInvoke((Action)(() =>
                {
                    strTable = Table(d);
                    Select(d, 2);
                    Call(d, "btnAdd_Click");
                    nCurves = Ui.Field<List<CurveInfo>>(Ui.Field<Previewer>(d, "m_MainPreviewer"), "m_Curves").Count;
                    Ui.Field<TextBox>(d, "tbHeight").Text = "3600";
                    Call(d, "btnApply_Click");
                    Select(d, 1);
                    Call(d, "btnDel_Click");
                    Ui.Field<Button>(d, "btnOK").PerformClick();
                }))), Ui.On<DlgMultAddLevels>(m =>
                {
                    strPreview = Ui.Field<Label>(m, "lblPreview").Text;
                    Ui.Field<TextBox>(m, "tbSameNum").Text = "2";
                    Ui.Field<Button>(m, "btnOK").PerformClick();
                }));
                string strMessage = "";
                new DWG2RevitLevelConfigCmd().Execute(data, ref strMessage, new ElementSet());

                Assert.Equal("RF 9000 0 上标头|3F 6000 3000 上标头|2F 3000 3000 上标头|1F 0 3000 正负零标高", strTable);
                Assert.Equal("层名预览：楼层3F", strPreview);    // 2F向上：建议编号3，前缀取默认“楼层”，后缀F
                Assert.Equal(6 * 4, nCurves);   // 每层一条标高线和三笔标头
                List<Level> lstLevel = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.Elevation).ToList();
                Assert.Equal("1F 0|2F 3000|楼层3F 6600|楼层4F 9600|RF 12600", string.Join("|", lstLevel.Select(l => l.Name + " " + Math.Round(l.Elevation * 304.8))));
                List<ViewPlan> lstPlan = new FilteredElementCollector(doc).OfClass(typeof(ViewPlan)).Cast<ViewPlan>().ToList();
                Assert.Equal("1F 2F RF 楼层4F 楼层3F", string.Join(" ", lstPlan.Select(p => p.Name)));
                Assert.All(lstPlan, p => Assert.Equal(p.Name, p.GenLevel.Name));
                Assert.Equal("建筑", lstPlan.Last().LookupParameter("视图分类-父").AsString());
                Assert.Equal(new[] { "楼层4F", "楼层3F", "2F一层平面图", "1F" }, lstFloors);
                Assert.Equal(new[] { "", "", "一层平面图", "" }, lstPaired);
            });
        }

        [Fact]
        public void LevelSet_ApplyAddAndDeleteKeepElevationsAndHeightsTogether()
        {
            Ui.Run(() =>
            {
                DlgLevelSet d = Open(Ui.NewDocument());
                // 顶层的层高只读（0），改名仍可应用，不弹消息
                Ui.Field<TextBox>(d, "tbName").Text = "屋面";
                Ui.Messages.Clear();
                Ui.Answer(Ui.Click("OK"));
                Call(d, "btnApply_Click");
                Ui.Answers.Clear();
                Assert.Empty(Ui.Messages);
                Assert.Equal("屋面 9000 0 上标头|3F 6000 3000 上标头|2F 3000 3000 上标头|1F 0 3000 正负零标高", Table(d));
                // 向上添加层高4000：2F层高变4000，新层接过2F原层高，上面的楼层上移
                Select(d, 2);
                AddLevels(d, "btnAdd_Click", "1", "4000");
                Assert.Equal("屋面 13000 0 上标头|3F 10000 3000 上标头|楼层3F 7000 3000 上标头|2F 3000 4000 上标头|1F 0 3000 正负零标高", Table(d));
                // 应用层高：上面的楼层按各自层高依次重算
                Select(d, 3);
                Ui.Field<TextBox>(d, "tbHeight").Text = "3500";
                Call(d, "btnApply_Click");
                Assert.Equal("屋面 12500 0 上标头|3F 9500 3000 上标头|楼层3F 6500 3000 上标头|2F 3000 3500 上标头|1F 0 3000 正负零标高", Table(d));
                // 在顶层向上添加：原顶层得到新层高，新顶层层高为0
                Select(d, 0);
                AddLevels(d, "btnAdd_Click", "1", "3000");
                Assert.StartsWith("楼层1 15500 0 上标头|屋面 12500 3000", Table(d));
                // 向下添加：2F之下建议编号1，跨过0层；下面的楼层下移
                Select(d, 4);
                AddLevels(d, "btnAddDown_Click", "2", "2800");
                Assert.EndsWith("2F 3000 3500 上标头|楼层1F 200 2800 上标头|楼层B1F -2600 2800 上标头|1F -5600 3000 正负零标高", Table(d));
                // 删除：上面的楼层下移被删楼层的层高
                Select(d, 2, 3);
                Call(d, "btnDel_Click");
                Assert.Equal("楼层1 9500 0 上标头|屋面 6500 3000 上标头|2F 3000 3500 上标头|楼层1F 200 2800 上标头|楼层B1F -2600 2800 上标头|1F -5600 3000 正负零标高", Table(d));
                // 批量修改层高：各选中楼层取新层高，上面的楼层重算
                Select(d, 2, 3);
                Ui.Answer(Ui.On<DlgMultModify>(m => { Ui.Field<TextBox>(m, "tbHeight").Text = "3300"; Ui.Field<ComboBox>(m, "cmbSymType").SelectedItem = "下标头"; Ui.Field<Button>(m, "btnOK").PerformClick(); }));
                Call(d, "btnMultModify_Click");
                Assert.Equal("楼层1 9800 0 上标头|屋面 6800 3000 上标头|2F 3500 3300 下标头|楼层1F 200 3300 下标头|楼层B1F -2600 2800 上标头|1F -5600 3000 正负零标高", Table(d));
                d.Close();
            });
        }

        [Theory]
        [InlineData(12, "十二")]
        [InlineData(21, "二十一")]
        [InlineData(10, "十")]
        [InlineData(105, "一百零五")]
        [InlineData(-2, "负二")]
        [InlineData(0, "零")]
        public void ChineseNumbers_ConvertBothWays(int n, string strChinese)
        {
            Assert.Equal(strChinese, ArabicNumeralsConvertChineseDigitalKit.NumToChn(n.ToString()));
            Assert.Equal(n, ArabicNumeralsConvertChineseDigitalKit.ChnToNum(strChinese));
        }

        [Theory]
        [InlineData("2F", true, "|3|F|False")]
        [InlineData("1F", false, "|-1|F|False")]
        [InlineData("B1", false, "|-2||False")]
        [InlineData("B1", true, "|1||False")]
        [InlineData("楼层地下一层", false, "楼层|-2|层|True")]
        [InlineData("十二层", true, "|13|层|True")]
        [InlineData("首层", true, "|2|层|False")]
        [InlineData("RF", true, "|||False")]
        public void AddLevels_ProposesTheNextNumberFromTheSelectedName(string strName, bool bUp, string strExpected)
        {
            Ui.Run(() =>
            {
                DlgLevelSet d = Open(Ui.NewDocument());
                Ui.Field<TextBox>(d, "tbName").Text = strName;
                object[] args = { bUp, "", "", "", false };
                d.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance).First(m => m.Name == "CalculatorReferencInfo" && m.GetParameters().Length == 5).Invoke(d, args);
                Assert.Equal(strExpected, string.Join("|", args[1], args[3], args[2], args[4]));
                d.Close();
            });
        }

        [Theory]
        [InlineData(0, "-2", "3", false, "楼层B2", "楼层1 楼层B1 楼层B2")]       // 向上跨过0层
        [InlineData(1, "2", "3", false, "楼层2", "楼层2 楼层1 楼层B1")]          // 向下跨过0层
        [InlineData(1, "-1", "2", true, "楼层地下一", "楼层地下一 楼层地下二")]
        [InlineData(0, "11", "2", true, "楼层十一", "楼层十二 楼层十一")]
        [InlineData(0, "", "1", false, "楼层", "楼层")]
        public void MultAddLevels_NamesAndPlacesTheNewLevels(int nType, string strStart, string strCount, bool bChinese, string strPreview, string strNames)
        {
            Ui.Run(() =>
            {
                ExternalCommandData data = Ui.NewDocument();
                using (DlgMultAddLevels m = new DlgMultAddLevels(data.Application, new List<LevelsDataSource>(), 3000, nType, "", "", "", false))
                {
                    Ui.Field<TextBox>(m, "tbStartNum").Text = strStart;
                    Ui.Field<TextBox>(m, "tbSameNum").Text = strCount;
                    Ui.Field<CheckBox>(m, "cbIndexUseCN").Checked = bChinese;
                    Assert.Equal("层名预览：" + strPreview, Ui.Field<Label>(m, "lblPreview").Text);
                    Call(m, "btnOK_Click");
                    Assert.Equal(DialogResult.OK, m.DialogResult);
                    Assert.Equal(strNames, string.Join(" ", m.newLevelsDatum.Select(l => l.Name)));
                    // 新层自上而下，相距一个层高；总高为层数乘层高
                    int n = m.newLevelsDatum.Count;
                    double dTop = nType == 0 ? 3000 + 3000 * n : 0;
                    Assert.Equal(Enumerable.Range(0, n).Select(i => dTop - 3000 * i), m.newLevelsDatum.Select(l => l.Elevation));
                    Assert.Equal(3000.0 * n, m.totalH);
                }
            });
        }

        [Theory]
        [InlineData("2F", "3000", "-1", "楼层高度只能是正实数！")]
        [InlineData("2F", "3000", "0", "楼层高度只能是正实数！")]
        [InlineData("2F", "3000", "3米", "楼层高度只能是正实数！")]
        [InlineData("2F", "三千", "3000", "底标高只能为实数！")]
        [InlineData("", "3000", "3000", "楼层名不能为空！")]
        [InlineData("3F", "3000", "3000", "楼层名已存在，请重新设置楼层名称！")]
        public void LevelSet_ApplyRefusesBadInput(string strName, string strEle, string strHeight, string strMessage)
        {
            Ui.Run(() =>
            {
                DlgLevelSet d = Open(Ui.NewDocument());
                Select(d, 2);
                string strBefore = Table(d);
                Ui.Field<TextBox>(d, "tbName").Text = strName;
                Ui.Field<TextBox>(d, "tbEle").Text = strEle;
                Ui.Field<TextBox>(d, "tbHeight").Text = strHeight;
                Assert.Equal(strMessage, Refused(() => Call(d, "btnApply_Click")));
                Assert.Equal(strBefore, Table(d));
                d.Close();
            });
        }

        [Fact]
        public void LevelSet_DeleteRefusesTheOpenAndTheOnlyLevel()
        {
            Ui.Run(() =>
            {
                ExternalCommandData data = Ui.NewDocument();
                DlgLevelSet d = Open(data);
                Select(d, 3);
                Assert.Equal("不允许删除当前打开的楼层！", Refused(() => Call(d, "btnDel_Click")));
                Assert.Equal(4, Ui.Field<ListView>(d, "lvLevels").Items.Count);
                Select(d, 0, 1, 2);
                Call(d, "btnDel_Click");
                Assert.Equal("不允许删除唯一的楼层！", Refused(() => Call(d, "btnDel_Click")));
                Assert.Equal("1F 0 0 正负零标高", Table(d));
                d.Close();
            });
        }

        [Fact]
        public void LevelSet_RefusedDeleteChangesNothing()
        {
            Ui.Run(() =>
            {
                DlgLevelSet d = Open(Ui.NewDocument());
                Select(d, 2, 3);    // 2F和打开的1F
                Assert.Equal("不允许删除当前打开的楼层！", Refused(() => Call(d, "btnDel_Click")));
                Assert.Empty(Ui.Field<List<int>>(d, "deletedLevelIds"));
                Select(d, 0);
                Assert.Equal("9000.0", Ui.Field<TextBox>(d, "tbEle").Text);
                d.Close();
            });
        }

        [Fact]
        public void LevelSet_DeleteRefusesAllLevelsWhenNoPlanIsOpen()
        {
            Ui.Run(() =>
            {
                ExternalCommandData data = Ui.NewDocument();
                // 当前视图不是平面视图（如三维视图）
                data.Application.ActiveUIDocument.ActiveView = (Autodesk.Revit.DB.View)Activator.CreateInstance(typeof(Autodesk.Revit.DB.View), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { data.Application.ActiveUIDocument.Document, ElementId.InvalidElementId, (ViewType)1 }, null);
                DlgLevelSet d = Open(data);
                Select(d, 0, 1, 2, 3);
                Assert.Equal("不允许删除唯一的楼层！", Refused(() => Call(d, "btnDel_Click")));
                Assert.Equal(4, Ui.Field<ListView>(d, "lvLevels").Items.Count);
                d.Close();
            });
        }

        [Theory]
        [InlineData("a", "3", "3000", "起始编号只能是整数！")]
        [InlineData("1", "3", "0", "楼层高度只能是正实数！")]
        [InlineData("1", "3", "", "楼层高度只能是正实数！")]
        [InlineData("1", "1.5", "3000", "楼层数量只能为正整数！")]
        [InlineData("1", "0", "3000", "楼层数量只能为正整数！")]
        [InlineData("", "2", "3000", "起始编号为空时只能有一个相同楼层！")]
        public void MultAddLevels_RefusesBadInput(string strStart, string strCount, string strHeight, string strMessage)
        {
            Ui.Run(() =>
            {
                ExternalCommandData data = Ui.NewDocument();
                using (DlgMultAddLevels m = new DlgMultAddLevels(data.Application, new List<LevelsDataSource>(), 0, 0, "", "", "", false))
                {
                    Ui.Field<TextBox>(m, "tbStartNum").Text = strStart;
                    Ui.Field<TextBox>(m, "tbSameNum").Text = strCount;
                    Ui.Field<TextBox>(m, "tbDefaultH").Text = strHeight;
                    Assert.Equal(strMessage, Refused(() => Call(m, "btnOK_Click")));
                    Assert.Equal(DialogResult.None, m.DialogResult);
                    Assert.Empty(m.newLevelsDatum);
                }
            });
        }

        [Theory]
        [InlineData(false, "-3000", "楼层高度只能是正实数！")]
        [InlineData(true, "x", "底标高只能为实数！")]
        public void MultModify_RefusesBadInput(bool bByElevation, string strValue, string strMessage)
        {
            Ui.Run(() =>
            {
                ExternalCommandData data = Ui.NewDocument();
                List<LevelsDataSource> lst = new List<LevelsDataSource> { new LevelsDataSource { Name = "2F", Elevation = 3000, LevelHeight = 3000, Type = "上标头" } };
                using (DlgMultModify m = new DlgMultModify(data.Application, ref lst))
                {
                    Ui.Field<RadioButton>(m, "rbEle").Checked = bByElevation;
                    Ui.Field<TextBox>(m, bByElevation ? "tbEle" : "tbHeight").Text = strValue;
                    Assert.Equal(strMessage, Refused(() => Call(m, "btnOK_Click")));
                    Assert.Equal(DialogResult.None, m.DialogResult);
                    Assert.Equal(new[] { 3000.0, 3000.0 }, new[] { lst[0].LevelHeight, lst[0].Elevation });
                }
            });
        }

        [Fact]
        public void Plotter_RotatedTopAlignedTextTurnsAboutItsBoxCentre()
        {
            // 顶对齐的文字转180°仍落在自己的外框里：外框居中，在图面中间一带
            TextNoteInfo ti = new TextNoteInfo("标高", PenColor.PC_Black, 1, XYZ.Zero, 10, 2) { m_AlignH = TextNoteInfo.AlignHType.AHT_Center, m_AlignV = TextNoteInfo.AlignVType.AVT_Top, m_Angle = Math.PI };
            using (Control control = new Control { Size = new System.Drawing.Size(200, 200) })
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(200, 200))
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
            {
                g.TranslateTransform(100, 100);
                new DrawingPlotter(control, g, new List<TextNoteInfo> { ti }).Draw();
                Assert.Contains(Enumerable.Range(0, 200 * 40), n => bmp.GetPixel(n % 200, 80 + n / 200).R < 128);
            }
        }

        [Fact]
        public void MultAddLevels_WithoutTheNamedHeadTypesStillAddsLevels()
        {
            Ui.Run(() =>
            {
                ExternalCommandData data = OtherHeadTypes();
                DlgLevelSet d = Open(data);
                Select(d, 2);
                AddLevels(d, "btnAdd_Click", "1", "3000");
                Select(d, 2);
                Call(d, "btnApply_Click");
                Assert.StartsWith("RF 12000 0 上标头 8mm|3F 9000 3000 上标头 8mm|楼层3F 6000 3000 |2F 3000 3000 上标头 8mm", Table(d));
                // 新层保留默认的标头类型
                d.CreateLevel("楼层3F", 6000, "");
                Assert.Contains(new FilteredElementCollector(data.Application.ActiveUIDocument.Document).OfClass(typeof(Level)).Cast<Level>(), l => l.Name == "楼层3F");
                d.Close();
            });
        }

        [Fact]
        public void MultModify_WithoutTheNamedHeadTypesKeepsTheHeadType()
        {
            Ui.Run(() =>
            {
                List<LevelsDataSource> lst = new List<LevelsDataSource> { new LevelsDataSource { Name = "2F", Elevation = 3000, LevelHeight = 3000, Type = "上标头 8mm" } };
                using (DlgMultModify m = new DlgMultModify(OtherHeadTypes().Application, ref lst))
                {
                    Ui.Field<TextBox>(m, "tbHeight").Text = "3300";
                    Call(m, "btnOK_Click");
                    Assert.Equal(DialogResult.OK, m.DialogResult);
                    Assert.Equal("3300 上标头 8mm", lst[0].LevelHeight + " " + lst[0].Type);
                }
            });
        }

        /// <summary>示例文档，但标头类型另有名称（如英文样板）。</summary>
        private static ExternalCommandData OtherHeadTypes()
        {
            ExternalCommandData data = Ui.NewDocument();
            foreach (LevelType type in new FilteredElementCollector(data.Application.ActiveUIDocument.Document).OfClass(typeof(LevelType)).Cast<LevelType>().ToList())
            {
                type.Name += " 8mm";
            }
            return data;
        }

        private static DlgLevelSet Open(ExternalCommandData data)
        {
            DlgLevelSet d = new DlgLevelSet(data.Application, null);
            d.Show();
            Application.DoEvents();
            return d;
        }

        private static void Call(object obj, string strName)
        {
            obj.GetType().GetMethod(strName, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(obj, new object[] { null, EventArgs.Empty });
        }

        /// <summary>选中楼层列表中的几行。</summary>
        private static void Select(DlgLevelSet d, params int[] arIndex)
        {
            // 先取消、后选中，同鼠标点选的顺序
            ListView lv = Ui.Field<ListView>(d, "lvLevels");
            foreach (ListViewItem item in lv.SelectedItems.Cast<ListViewItem>().ToList())
            {
                item.Selected = false;
            }
            foreach (int i in arIndex)
            {
                lv.Items[i].Selected = true;
            }
        }

        /// <summary>楼层列表：名称 标高 层高 标头，自上而下。</summary>
        private static string Table(DlgLevelSet d)
        {
            return string.Join("|", Ui.Field<ListView>(d, "lvLevels").Items.Cast<ListViewItem>().Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))));
        }

        /// <summary>在添加楼层对话框中设置层数和层高，其余取建议值，确定。</summary>
        private static void AddLevels(DlgLevelSet d, string strHandler, string strCount, string strHeight)
        {
            Ui.Answer(Ui.On<DlgMultAddLevels>(m =>
            {
                Ui.Field<TextBox>(m, "tbSameNum").Text = strCount;
                Ui.Field<TextBox>(m, "tbDefaultH").Text = strHeight;
                Ui.Field<Button>(m, "btnOK").PerformClick();
            }));
            Call(d, strHandler);
        }

        /// <summary>执行操作并返回它弹出的消息。</summary>
        private static string Refused(Action action)
        {
            Ui.Messages.Clear();
            Ui.Answer(Ui.Click("OK"));
            action();
            return Ui.Messages.Single();
        }
    }
}
