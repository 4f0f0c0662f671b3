/*
 * Drives DwgPreview's picking, layer switching, cursor and colour calls against a small drawing
 * shown in a real form on the shared UI thread. OnPreview writes the records to a temporary .dwg
 * path, loads and shows the control, runs one test body, then disposes the control and stops the
 * Teigha service even if the body throws. Feed returns at once, so its queued clicks and Esc
 * presses can only run while the pick call that follows it is still in progress on that same
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DwgPreviewLib;
using Teigha.Core;
using Teigha.TD;
using Xunit;

namespace RENSANOR.Tests
{
    public class PreviewTests
    {
        // 一张 A1 图框，里面一条墙线和一条两段的轴线多段线
        private const string Drawing = "PLINE 图框 closed 4 0 0 0 84100 0 0 84100 59400 0 0 59400 0\n"
            + "LINE 墙 10000 10000 30000 10000\n"
            + "PLINE 轴线 open 3 40000 10000 0 60000 10000 0 60000 40000 0\n";

        /// <summary>
        /// The wall line runs from x 10000 to 30000 at y 10000, so (20000, 10000) hits it.
        /// PickPoint gets a 300-unit tolerance because Click rounds the projected position to whole
        /// pixels, so the returned world point only approximates the target.
        /// </summary>
        [Fact]
        public void Preview_PickElementReturnsTheEntityUnderTheClick()
        {
            OnPreview(view =>
            {
                OdGePoint3d pt = OdGePoint3d.kOrigin;
                Feed(view, Click(view, 20000, 10000));
                Assert.Equal(DwgPreview.EUiStatus.eOk, view.PickPoint(ref pt));
                Assert.True(pt.distanceTo(new OdGePoint3d(20000, 10000, 0)) < 300, pt.x + " " + pt.y);

                OdDbEntity ent = null;
                Feed(view, Click(view, 20000, 10000));
                Assert.Equal(DwgPreview.EUiStatus.eOk, view.pickElement(ref ent));
                // Only the wall line passes through that point in Drawing, so the layer name shows
                // which entity came back.
                Assert.Equal("墙", ent.layer());
            });
        }

        [Fact]
        public void Preview_PickElementsNamesLayersRefusesRepeatsAndEscEnds()
        {
            OnPreview(view =>
            {
                // Messages is a static list shared by all tests, so the count is taken first and
                // only the entries added after it are compared.
                int nMessages = Ui.Messages.Count;
                // One OK answer for each of the three clicks, since each is expected to raise a
                // message box that must be closed before picking continues.
                Ui.Answer(Ui.Click("OK"), Ui.Click("OK"), Ui.Click("OK"));
                List<OdDbObjectId> lstId = new List<OdDbObjectId>();
                Feed(view, Click(view, 20000, 10000), Click(view, 20000, 10000), Click(view, 50000, 10000), Esc(view));
                // The second click repeats the first spot and is refused, the third hits the axis
                // polyline's first segment, and Esc ends the loop; the result is eCancel even
                // though two ids were collected.
                Assert.Equal(DwgPreview.EUiStatus.eCancel, view.pickElements(ref lstId));
                Assert.Equal(2, lstId.Count);
                Assert.Equal(new[] { "选中图层为: 墙 ,请继续选择或退出", "不能重复点选同一位置，请重新选择", "选中图层为: 轴线 ,请继续选择或退出" }, Ui.Messages.Skip(nMessages));

                // Esc 取消点选，点不变
                OdGePoint3d pt = new OdGePoint3d(1, 2, 0);
                Feed(view, Esc(view));
                Assert.Equal(DwgPreview.EUiStatus.eCancel, view.PickPoint(ref pt));
                // x still being 1 shows that a cancelled PickPoint leaves the ref argument
                // unchanged.
                Assert.Equal(1, pt.x);
            });
        }

        [Fact]
        public void Preview_PickLineElementTakesTheLineOrTheNearestPolylineSegment()
        {
            OnPreview(view =>
            {
                // 先点空白处（不算），再点多段线的第二段
                Autodesk.Revit.DB.Line line = null;
                // (20000, 30000) lies on no entity and is expected to be skipped; (60000, 25000)
                // lies on the polyline's vertical second segment, and the returned line is that
                // segment alone, from (60000, 10000) to (60000, 40000).
                Feed(view, Click(view, 20000, 30000), Click(view, 60000, 25000));
                Assert.Equal(DwgPreview.EUiStatus.eOk, view.pickLineElement(ref line));
                Assert.Equal(new[] { 60000.0, 10000, 60000, 40000 }, new[] { line.GetEndPoint(0).X, line.GetEndPoint(0).Y, line.GetEndPoint(1).X, line.GetEndPoint(1).Y });

                Feed(view, Click(view, 25000, 10000));
                Assert.Equal(DwgPreview.EUiStatus.eOk, view.pickLineElement(ref line));
                Assert.Equal(30000, line.GetEndPoint(1).X);
            });
        }

        [Fact]
        public void Preview_LayerOffEmptyDrawingColorAndCursor()
        {
            OnPreview(view =>
            {
                OdDbEntity ent = null;
                Feed(view, Click(view, 20000, 10000));
                view.pickElement(ref ent);
                DwgPreview.SetOffLayer(ent, true);
                Assert.Contains("LAYER 墙 off", Saved(view._db));

                view.SetCursor(new Bitmap(16, 16), new Point(8, 8));
                Assert.NotEqual(Cursors.Default, view.Cursor);

                view.NewFilePath();
                view.SetColor(Color.Black);
                view.RefreshView();
                // NewFilePath is expected to leave an empty drawing; checking for LINE also rules
                // out PLINE records, since LINE is a substring of PLINE.
                Assert.DoesNotContain("LINE", Saved(view._db));
                // Reads the device's private m_background field, which is expected to be 0 after
                // SetColor(Color.Black) and a refresh.
                Assert.Equal(0u, Ui.Field<uint>(view._hDevice, "m_background"));
            });
        }

        [Fact]
        public void Preview_MouseBeforeAnyDrawingIsIgnored()
        {
            // No file is loaded, so this only checks that the protected mouse handlers return
            // without throwing on a control with nothing drawn.
            Ui.Run(() =>
            {
                using (DwgPreview view = new DwgPreview())
                {
                    Call(view, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 10, 10, 0));
                    Call(view, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Middle, 2, 10, 10, 0));
                }
            });
        }

        private static string Saved(OdDbDatabase db)
        {
            // A unique temp path per call keeps several saves in one test apart; reading the file
            // back as text lets tests use plain string checks.
            string strPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dwg");
            db.writeFile(strPath, SaveType.kDwg, DwgVersion.kDHL_CURRENT);
            return File.ReadAllText(strPath);
        }

        // 像 DWG2RevitLevelConfigForm.CreateViews 那样把图纸放进窗体里的预览控件
        private static void OnPreview(Action<DwgPreview> action)
        {
            Ui.Run(() =>
            {
                // The service is started before the control loads the file and is stopped in
                // finally after DisposeAll.
                App.TeighaServices.TeighaServicesInstance.InitTeighaService(true);
                string strPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dwg");
                File.WriteAllText(strPath, Drawing);
                using (Form form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), ClientSize = new Size(420, 300) })
                {
                    DwgPreview view = new DwgPreview();
                    view.SetFilePath(strPath);
                    view.RefreshView();
                    view.Dock = DockStyle.Fill;
                    form.Controls.Add(view);
                    form.Show();
                    Ui.WaitFor(() => view.Visible);
                    try { action(view); }
                    finally { view.DisposeAll(); App.TeighaServices.TeighaServicesInstance.InitTeighaService(false); }
                }
            });
        }

        // 控件等着点选时依次送出动作
        private static void Feed(DwgPreview view, params Action[] actions)
        {
            Queue<Action> queue = new Queue<Action>(actions);
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Each 50 ms tick sends at most one action, and only while the control's private
                // m_bUiProc flag is set and the static m_uiStatus is still eUnknown, so an action
                // never lands between two pick calls or after a result is decided. The tick after
                // the queue empties disposes the timer.
                if (queue.Count == 0) { timer.Dispose(); }
                else if (Ui.Field<bool>(view, "m_bUiProc") && DwgPreview.m_uiStatus == DwgPreview.EUiStatus.eUnknown) { queue.Dequeue()(); }
            };
            timer.Start();
        }

        // 把鼠标移到世界点上并左键单击
        private static Action Click(DwgPreview view, double x, double y)
        {
            return () =>
            {
                // Projects the world point through viewport 0's world-to-device matrix and rounds
                // it to client pixels; the real cursor is moved there too, so code reading
                // Cursor.Position sees the same point as the event arguments.
                OdGePoint3d pt = view._hDevice.viewAt(0).worldToDeviceMatrix() * new OdGePoint3d(x, y, 0);
                Point ptClient = new Point((int)Math.Round(pt.x), (int)Math.Round(pt.y));
                Cursor.Position = view.PointToScreen(ptClient);
                Call(view, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, ptClient.X, ptClient.Y, 0));
            };
        }

        private static Action Esc(DwgPreview view)
        {
            return () => Call(view, "OnKeyDown", new KeyEventArgs(Keys.Escape));
        }

        private static void Call(Control control, string strMethod, EventArgs args)
        {
            control.GetType().GetMethod(strMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args });
        }
    }
}
