/*
 * UI tests drive the drawing-split window against a new Revit document, covering the preview,
 * renaming sheets, pairing sheets with floors by dragging, confirming into a folder, restoring
 * layout and cancelling. Most tests go through WithWindow. It builds the document, runs an
 * optional prepare step, starts the Teigha service, queues a Yes answer, shows the form, runs the
 * test body, closes the form and shuts Teigha down in a finally block. The helpers reach the
 * form's non-public fields by name through Ui.Field and Ui.Raise, so renaming those fields or
 * handlers breaks these tests. Floors reads a static list, so its contents do not belong to any
 * single form instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DwgPreviewLib;
using Teigha.Core;
using Teigha.TD;
using Xunit;
using YCRevitCode.FormUtility;
using Form = System.Windows.Forms.Form;
using Point = System.Drawing.Point;
using View = Autodesk.Revit.DB.View;

namespace RENSANOR.Tests
{
    /// <summary>
    /// 拆图窗口：预览、改图名、楼层匹配、确定与取消。
    /// </summary>
    public class WindowTests
    {
        [Fact]
        public void Preview_FollowsTheSelectedSheetAndAClickInTheWholeDrawing()
        {
            WithWindow((form, doc) =>
            {
                ListView lvwSheets = Ui.Field<ListView>(form, "lvwDrawingList");
                DwgPreview viewAll = Ui.Field<DwgPreview>(form, "m_viewAllDrawing");
                // Sheet 0 is expected in the preview straight after the form is shown, before
                // anything is selected.
                AssertPreview(form, 0);
                lvwSheets.Items[2].Selected = true;
                // DoEvents lets the selection-changed handling run before the preview is checked.
                Application.DoEvents();
                AssertPreview(form, 2);

                // 在下方全图中左键点第二张图纸
                OdGePoint3d pntCenter = Center(Sheets(form)[1]);
                // The whole-drawing view's world-to-device matrix turns sheet 1's center into
                // client pixel coordinates, so the simulated click lands inside that sheet.
                OdGePoint3d pntDevice = viewAll._hDevice.viewAt(0).worldToDeviceMatrix() * pntCenter;
                // Ui.Raise calls the protected handler by name, so no real mouse input is needed.
                Ui.Raise(viewAll, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, (int)pntDevice.x, (int)pntDevice.y, 0));
                Application.DoEvents();
                Assert.True(lvwSheets.Items[1].Selected);
                AssertPreview(form, 1);

                // 滚轮放大一步，光标下的点不动
                double dWidth = viewAll._hDevice.viewAt(0).fieldWidth();
                // A delta of 120 is one wheel notch. The width must shrink by a factor of 1.11
                // (for example 11100 becomes 10000). The world point under the cursor must move
                // less than one pre-zoom pixel, which is dWidth divided by the client width.
                Ui.Raise(viewAll, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, (int)pntDevice.x, (int)pntDevice.y, 120));
                OdGePoint3d pntAfter = viewAll.getWorldCoordinateByScreen(new OdGePoint2d((int)pntDevice.x, (int)pntDevice.y));
                Assert.Equal(dWidth / 1.11, viewAll._hDevice.viewAt(0).fieldWidth(), 3);
                Assert.True(pntAfter.distanceTo(pntCenter) < dWidth / viewAll.ClientSize.Width, "光标下的点移动了");
            });
        }

        [Fact]
        public void Rename_EnterAppliesEscLeavesAndRefusesEmptyOrTakenNames()
        {
            WithWindow((form, doc) =>
            {
                ListView lvwSheets = Ui.Field<ListView>(form, "lvwDrawingList");
                ListView lvwFloors = Ui.Field<ListView>(form, "lvwFloorAndDrawing");
                TextBox tbxName = Ui.Field<TextBox>(form, "tbxEditDrawingName");
                // Sheet 1 is paired with floor row 1 first, so the rename can also be checked in
                // the floor list's third column.
                Ui.Drag(form, 1, 1);

                // StartRename returns whether the edit box is visible. The double-clicked item
                // still shows the old name because typing alone does not apply it.
                Assert.True(StartRename(form, 1, "标准层平面图"));
                Assert.Equal("二层平面图", Ui.Field<ListViewItem>(form, "m_lviDoubleSelect").SubItems[1].Text);
                // Escape hides the edit box and leaves the name untouched.
                Ui.Raise(tbxName, "OnKeyDown", new KeyEventArgs(Keys.Escape));
                Assert.False(tbxName.Visible);
                Assert.Equal("二层平面图", lvwSheets.Items[1].SubItems[1].Text);

                // Each pair is a rejected input and the only message expected for it: a
                // whitespace-only name, and the name sheet 0 already uses.
                foreach (var bad in new[] { (" ", "请至少输入一个非空字符。"), ("一层平面图", "当前输入的图名已存在，请重新输入。") })
                {
                    Ui.Messages.Clear();
                    // OK is queued for the message box so the rejected rename does not block the
                    // test.
                    Ui.Answer(Ui.Click("OK"));
                    Rename(form, 1, bad.Item1);
                    Assert.Equal(new[] { bad.Item2 }, Ui.Messages);
                    Assert.Equal("二层平面图", lvwSheets.Items[1].SubItems[1].Text);
                }

                // An accepted name must reach the sheet list, the floor list and the sheet
                // object's m_strDWGName.
                Rename(form, 1, "标准层平面图");
                Assert.False(tbxName.Visible);
                Assert.Equal("标准层平面图", lvwSheets.Items[1].SubItems[1].Text);
                Assert.Equal("标准层平面图", lvwFloors.Items[1].SubItems[2].Text);
                Assert.Equal("标准层平面图", Sheets(form)[1].m_strDWGName);
            });
        }

        [Fact]
        public void Match_FloorsFilteredSortedAndPairedByDragging()
        {
            WithWindow((form, doc) =>
            {
                ListView lvwFloors = Ui.Field<ListView>(form, "lvwFloorAndDrawing");
                // 1F 在“建筑”组，其余在“建筑01建筑”组，RF 出图
                Assert.Equal(new[] { "1F", "3F", "2F" }, lvwFloors.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));

                // Sheet 0 goes to floor row 0 and sheet 1 to row 2, which leaves row 1 empty.
                Ui.Drag(form, 0, 0);
                Ui.Drag(form, 1, 2);
                Assert.Equal(new[] { "一层平面图", "", "二层平面图" }, lvwFloors.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text));
                // Assert.Same requires the floor to hold the very same sheet object, not an equal
                // one.
                Assert.Same(Sheets(form)[1], Floors()[2].m_viewImpDWGInfo);
                Assert.Equal("2F", Floors()[2].m_view.GenLevel.Name);

                lvwFloors.Items[2].Selected = true;
                // Only the selected row 2 is cleared; row 0 keeps its pairing.
                Ui.Field<Button>(form, "btnDeleteDrawing").PerformClick();
                Assert.Equal(new[] { "一层平面图", "", "" }, lvwFloors.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text));
                Assert.Null(Floors()[2].m_viewImpDWGInfo);
                Assert.NotNull(Floors()[0].m_viewImpDWGInfo);

                // Delete-all must clear both the list column and every floor's sheet reference.
                Ui.Field<Button>(form, "btnDeleteAllDrawing").PerformClick();
                Assert.All(lvwFloors.Items.Cast<ListViewItem>(), i => Assert.Equal("", i.SubItems[2].Text));
                Assert.All(Floors(), f => Assert.Null(f.m_viewImpDWGInfo));
            }, doc =>
            {
                // 没有子分类的平面（AsString 为 null）排在出图的 RF 之前
                View plan = new FilteredElementCollector(doc).OfClass(typeof(View)).Cast<View>().First(v => v.GenLevel != null && v.GenLevel.Name == "1F");
                // Prepare runs before the form is constructed, so the form sees the cleared value
                // when it builds the floor list. The cast picks the string overload of Set.
                plan.LookupParameter("视图分类-子").Set((string)null);
            });
        }

        [Fact]
        public void Confirm_CopiesTheSheetsLinksThePairedOnesAndRemovesTheTemporaryFolder()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each run gets its own save
            // folder.
            string strFolder = Path.Combine(Path.GetTempPath(), "rensanor-save-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strFolder);
            WithWindow((form, doc) =>
            {
                // The slash in the name must become an underscore in the saved file name.
                Rename(form, 0, "一层/平面图");
                // Only two of the three sheets are paired, so three files are copied but just two
                // links are expected.
                Ui.Drag(form, 0, 2);
                Ui.Drag(form, 2, 0);
                // The temporary path is read before OK because confirming deletes that folder.
                string strTemp = Ui.Field<string>(form, "m_strAimSaveFilePath");
                Ui.Answer(ChooseFolder(strFolder));
                Ui.Field<Button>(form, "btnOK").PerformClick();

                Assert.True(form.IsDisposed || !form.Visible);
                Assert.False(Directory.Exists(strTemp.Replace('\\', '/')));
                // Files are saved into a subfolder named 图纸预处理_ plus the sample's name.
                string strSaved = Path.Combine(strFolder, "图纸预处理_sample");
                Assert.Equal(new[] { "一层_平面图.dwg", "二层平面图.dwg", "屋顶平面图.dwg" }, Directory.GetFiles(strSaved).Select(Path.GetFileName).OrderBy(s => s));

                List<ImportInstance> lstLinks = new FilteredElementCollector(doc).OfClass(typeof(ImportInstance)).Cast<ImportInstance>().ToList();
                Assert.Equal(2, lstLinks.Count);
                foreach (var link in new[] { ("1F", "一层_平面图.dwg", -2500.0), ("3F", "屋顶平面图.dwg", 197500.0) })
                {
                    // Each link's category name equals the linked file name.
                    ImportInstance inst = lstLinks.Single(i => i.Category.Name == link.Item2);
                    Assert.Equal(link.Item1, ((View)doc.GetElement(inst.OwnerViewId)).GenLevel.Name);
                    XYZ pntOrigin = inst.GetTransform().Origin;
                    // Offsets in millimetres are divided by 304.8 to get Revit feet. X is the
                    // negated offset, so -2500 mm gives +2500/304.8 ≈ 8.2021 ft. Y is 2500/304.8
                    // for both links.
                    Assert.Equal(-link.Item3 / 304.8, pntOrigin.X, 6);
                    Assert.Equal(2500 / 304.8, pntOrigin.Y, 6);
                }
            });
            Directory.Delete(strFolder, true);
        }

        [Fact]
        public void Confirm_IntoTheTemporaryFolderKeepsTheLinkedSheets()
        {
            WithWindow((form, doc) =>
            {
                Ui.Drag(form, 0, 2);
                string strTemp = Ui.Field<string>(form, "m_strAimSaveFilePath");
                // 选临时文件夹本身（Windows给出的路径）
                Ui.Answer(ChooseFolder(strTemp.TrimEnd('\\')));
                Ui.Field<Button>(form, "btnOK").PerformClick();

                ImportInstance link = new FilteredElementCollector(doc).OfClass(typeof(ImportInstance)).Cast<ImportInstance>().Single();
                // strTemp ends with a separator, so the file name is appended directly. The linked
                // file must still exist under its own name after saving into the temporary folder.
                Assert.True(File.Exists(strTemp.Replace('\\', '/') + link.Category.Name), "链接的图纸被改名了");
                Assert.True(File.Exists(strTemp.Replace('\\', '/') + "一层平面图.dwg"));
            });
        }

        [Fact]
        public void Layout_RestoresAfterSavingAListViewWithoutAName()
        {
            Ui.Run(() =>
            {
                // Manual start position keeps the given Bounds. The added ListView has no Name.
                using (Form form = new Form { Name = "LayoutTest", StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(10, 20, 300, 200) })
                {
                    form.Controls.Add(new ListView());
                    ControlInfoManager manager = new ControlInfoManager(form, null, null, null);
                    // Layout is saved, the bounds are changed, and restoring must bring back the
                    // saved rectangle.
                    manager.GetControlInfoToXml();
                    form.Bounds = new Rectangle(0, 0, 400, 300);
                    manager.SetControlInfoToForm();
                    Assert.Equal(new Rectangle(10, 20, 300, 200), form.Bounds);
                }
            });
        }

        [Theory]
        [InlineData("取消")]
        [InlineData("Esc")]
        public void Cancel_RemovesTheTemporaryFolderAndCloses(string strHow)
        {
            WithWindow((form, doc) =>
            {
                // The path is read and normalised while the folder still exists.
                string strTemp = Ui.Field<string>(form, "m_strAimSaveFilePath").Replace('\\', '/');
                // 确定后不选文件夹：窗口留着，什么也不链接
                Ui.Drag(form, 0, 0);
                // Cancelling the folder dialog must leave the form open and the temporary folder
                // in place.
                Ui.Answer(Ui.Click("Cancel"));
                Ui.Field<Button>(form, "btnOK").PerformClick();
                Assert.True(form.Visible);
                Assert.True(Directory.Exists(strTemp));
                if (strHow == "Esc")
                {
                    // Character 27 is the Escape key.
                    Ui.Raise(form, "OnKeyPress", new KeyPressEventArgs((char)27));
                }
                else
                {
                    Ui.Field<Button>(form, "btnCancel").PerformClick();
                }
                Assert.True(form.IsDisposed || !form.Visible);
                Assert.False(Directory.Exists(strTemp));
                // Neither cancel path may create any ImportInstance.
                Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(ImportInstance)).ToElements());
            });
        }

        /// <summary>
        /// 像命令那样打开拆图窗口（启动Teigha服务、每次重新加载图纸、回答计时框），操作后关闭。
        /// </summary>
        private static void WithWindow(Action<DWG2RevitLevelConfigForm, Document> action, Action<Document> prepare = null)
        {
            Ui.Run(() =>
            {
                ExternalCommandData data = Ui.NewDocument();
                Document doc = data.Application.ActiveUIDocument.Document;
                // Prepare runs before Teigha starts and before the form reads the document.
                prepare?.Invoke(doc);
                App.TeighaServices.TeighaServicesInstance.InitTeighaService(true);
                try
                {
                    // Clearing the static DrawingLoaded flag makes every test load the drawing
                    // again.
                    DWG2RevitLevelConfigForm.DrawingLoaded = false;
                    Ui.Answer(Ui.Click("Yes"));
                    // The sample path is given with backslashes, the separator the form receives
                    // in these tests.
                    using (DWG2RevitLevelConfigForm form = new DWG2RevitLevelConfigForm(data, Ui.SamplePath.Replace('/', '\\')))
                    {
                        form.Show();
                        Application.DoEvents();
                        action(form, doc);
                        form.Close();
                    }
                }
                finally
                {
                    // Running in finally shuts Teigha down even when an assertion inside the
                    // action throws.
                    App.TeighaServices.TeighaServicesInstance.InitTeighaService(false);
                }
            });
        }

        private static List<ViewImpDWGInfo> Sheets(DWG2RevitLevelConfigForm form)
        {
            return Ui.Field<List<ViewImpDWGInfo>>(form, "m_lstViewDWGInfo");
        }

        private static List<ViewBindingDWG> Floors()
        {
            // m_lstView is static, so it is read with BindingFlags.Static and a null target.
            return (List<ViewBindingDWG>)typeof(DWG2RevitLevelConfigForm).GetField("m_lstView", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        private static OdGePoint3d Center(ViewImpDWGInfo info)
        {
            // Points 0 and 2 are taken as opposite corners. For example (0,0) and (42000,29700)
            // give a center of (21000,14850).
            return new OdGePoint3d((info.m_ArPoint3d[0].x + info.m_ArPoint3d[2].x) / 2, (info.m_ArPoint3d[0].y + info.m_ArPoint3d[2].y) / 2, 0);
        }

        /// <summary>上方只显示第nSheet张图纸，下方全图中它的图框画成红色。</summary>
        private static void AssertPreview(DWG2RevitLevelConfigForm form, int nSheet)
        {
            ViewImpDWGInfo info = Sheets(form)[nSheet];
            OdGsView viewOne = Ui.Field<DwgPreview>(form, "m_viewSingleDrawing")._hDevice.viewAt(0);
            // The single-sheet view must be centred within 1 unit of the sheet's center, and its
            // field width must stay under 100000.
            Assert.True(viewOne.target().distanceTo(Center(info)) < 1, "上方预览不是所选图纸");
            Assert.True(viewOne.fieldWidth() < 100000);
            OdGsView viewAll = Ui.Field<DwgPreview>(form, "m_viewAllDrawing")._hDevice.viewAt(0);
            // m_drawables holds the highlighted entities; there must be one per curve of the
            // sheet.
            var lstRed = ((System.Collections.IList)Ui.Field<object>(viewAll, "m_drawables")).Cast<OdDbEntity>().ToList();
            Assert.Equal(info.m_lstCurve.Count, lstRed.Count);
            List<OdGePoint3d> lstMin = new List<OdGePoint3d>();
            foreach (OdDbEntity ent in lstRed)
            {
                // Color index 1 is red in the AutoCAD color index.
                Assert.Equal((ushort)1, Ui.Field<ushort>(ent, "m_colorIndex"));
                OdGeExtents3d ext = new OdGeExtents3d();
                ent.getGeomExtents(ext);
                lstMin.Add(ext.minPoint());
            }
            // 图框 = 图纸范围缩回2500
            OdGePoint3d pntMin = new OdGePoint3d(lstMin.Min(p => p.x), lstMin.Min(p => p.y), 0);
            // The lowest corner of the red frame must sit 2500 inside the sheet's first point in
            // both x and y.
            Assert.True(pntMin.distanceTo(new OdGePoint3d(info.m_ArPoint3d[0].x + 2500, info.m_ArPoint3d[0].y + 2500, 0)) < 1, "红框不是所选图纸的图框");
        }

        /// <summary>双击图纸名称开始编辑并输入新名字。</summary>
        private static bool StartRename(DWG2RevitLevelConfigForm form, int nSheet, string strName)
        {
            ListView lvwSheets = Ui.Field<ListView>(form, "lvwDrawingList");
            Rectangle rec = lvwSheets.Items[nSheet].GetBounds(ItemBoundsPortion.Entire);
            // The x position goes 20 pixels past the first column, so the double-click hits the
            // name subitem.
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 2, rec.Left + lvwSheets.Columns[0].Width + 20, rec.Top + rec.Height / 2, 0);
            Ui.Raise(lvwSheets, "OnMouseMove", e);
            Ui.Raise(lvwSheets, "OnMouseDoubleClick", e);
            TextBox tbxName = Ui.Field<TextBox>(form, "tbxEditDrawingName");
            tbxName.Text = strName;
            return tbxName.Visible;
        }

        /// <summary>改名并按回车。</summary>
        private static void Rename(DWG2RevitLevelConfigForm form, int nSheet, string strName)
        {
            Assert.True(StartRename(form, nSheet, strName));
            Ui.Raise(Ui.Field<TextBox>(form, "tbxEditDrawingName"), "OnKeyDown", new KeyEventArgs(Keys.Enter));
        }

        /// <summary>在文件夹对话框中选择文件夹并确定。</summary>
        private static Func<Form, bool> ChooseFolder(string strPath)
        {
            return f =>
            {
                // The dialog's FolderBrowserDialog is read from the non-public owner field. Any
                // other form gets false and no click.
                FolderBrowserDialog dlg = f.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) as FolderBrowserDialog;
                if (dlg == null) { return false; }
                dlg.SelectedPath = strPath;
                // After the path is set, the OK click answer is reused so the dialog returns that
                // folder.
                return Ui.Click("OK")(f);
            };
        }
    }
}
