/*
 * Hosts a Teigha drawing database in a Windows Forms control. SetFilePath or NewFilePath fills the
 * database, RefreshView binds a GDI rendering device to the control's window, and the paint,
 * resize, wheel, drag and double-click handlers then redraw or move that device's first view. Each
 * mouse move converts the cursor to world coordinates, hit-tests a small square around it and
 * highlights the first entity found. PickPoint, and the pick methods built on it, wait by pumping
 * window messages until a left click or Escape sets the static status. GetRevitLineByObject turns
 * a picked DWG line or straight polyline segment into a Revit API Line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using App;
using YCLIB.Controls;
using Teigha.Core;
using Teigha.TD;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Graphics = System.Drawing.Graphics;


namespace DwgPreviewLib
{
    public partial class DwgPreview : UserControl
    {
        /// <summary>
        /// 当前控制器状态
        /// </summary>
        public enum EUiStatus
        {
            /// <summary>
            /// Set by a left click in OnMouseClick, or by key value 513 in DwgPreview_KeyDown,
            /// while a pick is running.
            /// </summary>
            eOk,
            /// <summary>
            /// Set by Escape in DwgPreview_KeyDown while a pick is running. It makes the pick loops
            /// in pickElements and pickLineElement stop.
            /// </summary>
            eCancel,
            /// <summary>
            /// Initial value, and the value any other key sets. PickPoint keeps waiting while the
            /// status is eUnknown.
            /// </summary>
            eUnknown
        }

        /// <summary>
        /// 当前控制器状态
        /// </summary>
        public static EUiStatus m_uiStatus = EUiStatus.eUnknown;

        /// <summary>
        /// 工具 
        /// </summary>
        public OdDbHostAppServices _hostApp = null;

        /// <summary>
        /// CAD 图形库文件
        /// </summary>
        public OdDbDatabase _db = null;

        /// <summary>
        /// 画笔色值
        /// </summary>
        private Color _Color = Color.White;

        /// <summary>
        /// 图片渲染器
        /// </summary>
        private System.Drawing.Graphics _graphics;

        /// <summary>
        /// 画笔渲染器
        /// </summary>
        private OdGiContextForDbDatabase _ctx;

        /// <summary>
        /// CAD渲染器
        /// </summary>
        public OdGsLayoutHelper _hDevice = null;

        /// <summary>
        /// 是否拖动图片
        /// </summary>
        private bool _isDraging = false;

        /// <summary>
        /// 开始拖动点
        /// </summary>
        private Point startDragPoint = new Point();

        /// <summary>
        /// The database stays null until SetFilePath or NewFilePath is called, so RefreshView draws
        /// nothing before then.
        /// </summary>
        public DwgPreview()
        {
            InitializeComponent();
            // The host services come from a shared singleton, so every DwgPreview instance reads
            // and creates databases through the same object.
            _hostApp = TeighaServices.TeighaServicesInstance.HostAppServices;
        }

        #region Main

        /// <summary>
        /// 卸载预览控件
        /// </summary>
        public void DisposeAll()
        {
            // Tears down what RefreshView and SetFilePath built, in reverse: the device and its
            // views first, then the database.
            if (_hDevice != null)
            {
                _hDevice.eraseAllViews();
                _hDevice.Dispose();
                _hDevice = null;
            }

            if (_db != null)
            {
                _db.Dispose();
                _db = null;
            }
        }

        /// <summary>
        /// On success the new database replaces _db. RefreshView must be called afterwards for it
        /// to be drawn.
        /// </summary>
        public void SetFilePath(string filePath)
        {
            try
            {
                _db = _hostApp.readFile(filePath);
                // TILEMODE true puts the drawing in model space. RefreshView later reads this flag
                // to decide which views get a border.
                _db.setTILEMODE(true);
            }
            catch (Exception ex)
            {
                // On failure the error is shown and _db keeps its previous value, which may still
                // be null.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The colour is used only when RefreshView next sets up the device, so a change needs a
        /// refresh to show.
        /// </summary>
        public void SetColor(Color color)
        {
            _Color = color;
        }

        public void NewFilePath()
        {
            try
            {
                // Creates an empty metric database, so the view can start with nothing loaded from
                // disk.
                _db = _hostApp.createDatabase(true, MeasurementValue.kMetric);
                _db.setTILEMODE(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the whole rendering pipeline from scratch. It is called after loading a
        /// database or changing the colour; the paint and mouse handlers only reuse the _hDevice it
        /// leaves behind.
        /// </summary>
        public void RefreshView()
        {
            // 释放上次刷新的设备和渲染器
            if (_hDevice != null)
            {
                // The old device is erased and disposed before a new one is made, so only one
                // device ever draws into this window handle.
                _hDevice.eraseAllViews();
                _hDevice.Dispose();
                _hDevice = null;
            }
            if (_graphics != null)
            {
                _graphics.Dispose();
            }
            // A fresh Graphics is taken from the control's handle each time. Its device context is
            // handed to the rendering device below.
            _graphics = Graphics.FromHwnd(this.Handle);
            _ctx = OdGiContextForDbDatabase.createObject();

            try
            {
                // Loads the GDI rendering module by file name and asks it for a new device. A load
                // failure that raises OdError is caught below.
                OdGsModule module = (OdGsModule)Teigha.Core.Globals.odrxDynamicLinker().loadModule("WinGDI_22.5_16.txv", false);
                OdGsDevice device = module.createDevice();

                OdRxDictionary properties = device.properties();
                // Each property is written only if the device reports it. This binds the device to
                // the window and device context and turns on double buffering, software
                // hidden-line removal and back-face discarding.
                if (properties != null)
                {
                    if (properties.has("WindowHWND"))
                        properties.putAt("WindowHWND", new OdRxVariantValue(this.Handle.ToInt32()));
                    if (properties.has("WindowHDC"))
                        properties.putAt("WindowHDC", new OdRxVariantValue(_graphics.GetHdc().ToInt32()));
                    if (properties.has("DoubleBufferEnabled"))
                        properties.putAt("DoubleBufferEnabled", new OdRxVariantValue(true));
                    if (properties.has("EnableSoftwareHLR"))
                        properties.putAt("EnableSoftwareHLR", new OdRxVariantValue(true));
                    if (properties.has("DiscardBackFaces"))
                        properties.putAt("DiscardBackFaces", new OdRxVariantValue(true));
                }

                _ctx.enableGsModel(true);
                // Covers the whole client area; OnResize later passes the same corners when the
                // control changes size.
                OdGsDCRect pRect = new OdGsDCRect(ClientRectangle.Left, ClientRectangle.Right, ClientRectangle.Bottom, ClientRectangle.Top);

                // If it's null then nothing have been opened so far
                if (_db == null)
                    return;

                // The context must hold the database before setupActiveLayoutViews, which builds
                // the views of the database's active layout on the device.
                _ctx.setDatabase(_db);
                _hDevice = TD_Db.setupActiveLayoutViews(device, _ctx);

                uint[] pPalette = AllPalettes.getLightPalette();
                // The background comes from _Color, packed by ParseRGB. The light palette supplies
                // 256 logical colours for the drawing.
                _hDevice.setBackgroundColor(ParseRGB(_Color));
                _hDevice.setLogicalPalette(pPalette, 256);
                bool model = _db.getTILEMODE();
                // The flag passed is the negation of TILEMODE, so in tile mode the border loop
                // starts at view 1 and view 0 gets no border. Palette entry 7 is used as the
                // border colour.
                SetViewportBorderProperties(_hDevice, !model, pPalette[7]);

                OdGsView pMainView = _hDevice.viewAt(0);
                OdGePoint3d pos = pMainView.position();

                // Keeps the view's current position and field size but makes it look straight down
                // the negative Z axis with Y up, giving a plan view before zooming.
                pMainView.setView(pos, pos - OdGeVector3d.kZAxis, OdGeVector3d.kYAxis, pMainView.fieldWidth(), pMainView.fieldHeight());

                OdGsView pView = _hDevice.viewAt(0);
                OdAbstractViewPE pAbsView = OdAbstractViewPE.cast(pView);
                // Zooms the first view to the drawing's extents, so the whole drawing fits when
                // first shown.
                pAbsView.zoomExtents(pView);
                _hDevice.onSize(pRect);
            }
            catch (OdError)
            {
                // Any Teigha error leaves _hDevice null. OnPaint, OnMouseWheel, OnResize and the
                // hit test then do nothing until a later RefreshView succeeds.
                _hDevice = null;
            }
        }

        /// <summary>
        /// 转换色值
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        private uint ParseRGB(Color color)
        {
            // Packs the colour as 0x00BBGGRR, red in the low byte. For example R=0x12, G=0x34,
            // B=0x56 gives 0x00563412.
            return ((((uint)color.B) << 16) | (((ushort)((color.G << 8) | color.R))));
        }

        /// <summary>
        /// 获取渲染器
        /// </summary>
        /// <returns></returns>
        public Graphics GetGraphic()
        {
            // Returns the Graphics created by the last RefreshView; it is null before the first
            // refresh.
            return _graphics;
        }
        #endregion


        #region 核心方法

        /// <summary>
        /// 加载渲染控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DwgPreview_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sets viewport border properties.
        /// </summary>
        /// <param name="pDevice">Pointer to Device.</param>
        /// <param name="bModel">Not true if Paperspace.</param>
        /// <param name="color7">Color to use as Color 7.</param>
        public void SetViewportBorderProperties(OdGsLayoutHelper pDevice, bool bModel, uint color7)
        {
            // A single view gets no border. With several views, the loop starts at index 0 when
            // bModel is true and at 1 otherwise.
            int i, nViews = pDevice.numViews();
            if (nViews > 1)
            {
                for (i = bModel ? 0 : 1; i < nViews; i++)
                {
                    // Each view wrapper from viewAt is disposed right after use.
                    using (OdGsView pView = pDevice.viewAt(i))
                    {
                        pView.setViewportBorderVisibility(true);
                        pView.setViewportBorderProperties(color7, 1); // Border is 1 pixel in screen space
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every paint and makes borders visible on all views, view 0 included, whenever
        /// there is more than one view.
        /// </summary>
        private void setViewportBorderProperties()
        {
            int i, nViews = _hDevice.numViews();
            if (nViews > 1)
            {
                for (i = 0; i < nViews; i++)
                {
                    using (OdGsView pView = _hDevice.viewAt(i))
                    {
                        pView.setViewportBorderVisibility(true);
                    }
                }
            }
        }
        #endregion

        #region 渲染

        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Nothing is drawn until RefreshView has built a device.
            if (_hDevice == null)
            {
                return;
            }

            setViewportBorderProperties();
            _hDevice.update();
        }

        /// <summary>
        /// Maps a device pixel to a world point on the plane through the view target, spanned by
        /// the view's side axis (view direction crossed with up, normalised) and its up vector.
        /// Three points on that plane are projected to device space, and the pixel is placed by
        /// linear ratios along device x and y separately.
        /// </summary>
        public OdGePoint3d getWorldCoordinateByScreen(OdGePoint2d screenPoint)
        {
            OdGePoint3d result;
            using (OdGsView pView = _hDevice.viewAt(0))
            {
                OdGePoint3d target = pView.target();
                OdGeVector3d viewVector = target - pView.position();
                OdGeVector3d upVector = pView.upVector();
                OdGeVector3d xAxis = viewVector.crossProduct(upVector).normal();
                OdGePoint3d planeOrigin = new OdGePoint3d(target);

                OdGePoint3d planeXAxis = target + xAxis;

                OdGePoint3d planeYAxis = target + upVector;

                OdGeMatrix3d worldToDeviceMatrix = pView.worldToDeviceMatrix();
                planeXAxis.transformBy(worldToDeviceMatrix);
                planeYAxis.transformBy(worldToDeviceMatrix);
                planeOrigin.transformBy(worldToDeviceMatrix);
                // Example: if the target projects to device x=200 and target+xAxis to x=210, then
                // screen x=250 gives xAmount 5, that is five world units along xAxis.
                double xAmount = (screenPoint.x - planeOrigin.x) / (planeXAxis.x - planeOrigin.x);
                double yAmount = (screenPoint.y - planeOrigin.y) / (planeYAxis.y - planeOrigin.y);
                result = target + xAxis * xAmount + upVector * yAmount;
            }
            return result;
        }

        /// <summary>
        /// 缩放图片
        /// </summary>
        /// <param name="steps"></param>
        private void zoom(double steps)
        {
            using (OdGsView pView = _hDevice.viewAt(0))
            {
                // A perspective view is zoomed by moving the eye and target together along the
                // view direction. The distance is the steps times half the smaller field
                // dimension, times the eye-to-target vector.
                if (pView.isPerspective())
                {
                    OdGePoint3d eye = pView.position();
                    OdGePoint3d target = pView.target();
                    OdGeVector3d zAxis = target - eye;
                    OdGeVector3d upVector = pView.upVector();
                    double width = pView.fieldWidth();
                    double height = pView.fieldHeight();

                    if (width < height)
                    {
                        steps *= width / 2.0;
                    }
                    else
                    {
                        steps *= height / 2.0;
                    }
                    zAxis *= steps;
                    eye += zAxis;
                    target += zAxis;
                    pView.setView(eye, target, upVector, width, height, OdGsView.Projection.kPerspective);
                }
                else
                {
                    // A parallel view is zoomed by a factor of 1.11 per step, for example 2 steps
                    // gives 1.2321 and -1 gives about 0.90.
                    pView.zoom(Math.Pow(1.11, steps));
                }
                _hDevice.update();
            }
        }

        /// <summary>
        /// 计算比例
        /// </summary>
        /// <returns></returns>
        private double GetScale()
        {
            double distance = 100;
            // get cad distance
            OdGePoint3d pointLeftCAD = getWorldCoordinateByScreen(new OdGePoint2d(0, 0));
            OdGePoint3d pointRightCAD = getWorldCoordinateByScreen(new OdGePoint2d(distance, 0));

            double dLengthCAD = pointRightCAD.distanceTo(pointLeftCAD);
            // Example: if pixels 0 and 100 map to world points 250 units apart, the scale is 2.5
            // units per pixel.
            double dScaleCADToScreen = dLengthCAD / distance;

            return dScaleCADToScreen;
        }

        /// <summary>
        /// 实现鼠标滚轮缩放
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Zooms about the cursor: the world point under the cursor before the zoom is kept
            // under the cursor afterwards.
            if (_hDevice == null)
            {
                return;
            }

            OdGePoint2d p = new OdGePoint2d(e.X, e.Y);
            OdGePoint3d pnt = getWorldCoordinateByScreen(p);
            // Integer division by the standard 120-unit wheel notch: a delta of 240 gives 2 steps,
            // and a delta below 120 gives 0, which leaves the view unchanged.
            zoom(e.Delta / 120);
            using (OdGsView pView = _hDevice.viewAt(0))
            {
                OdGeMatrix3d m = pView.worldToDeviceMatrix();
                // Finds where the world point that was under the cursor now sits on screen after
                // the zoom.
                OdGePoint3d pnt2 = m * pnt;
                OdGePoint3d worldPnt2 = getWorldCoordinateByScreen(new OdGePoint2d(pnt2.x, pnt2.y));
                OdGePoint3d worldPnt = getWorldCoordinateByScreen(p);
                OdGePoint3d pos = pView.position();
                OdGePoint3d target = pView.target();
                OdGeVector3d upVector = pView.upVector();
                double width = pView.fieldWidth();
                double height = pView.fieldHeight();
                bool perspective = pView.isPerspective();
                // Moving the camera by a world vector moves the world point under a fixed pixel by
                // the same vector. Shifting by worldPnt2 - worldPnt therefore brings the earlier
                // point back under the cursor.
                OdGeVector3d vec = worldPnt - worldPnt2;

                pos -= vec;
                target -= vec;
                // The projection type is passed back unchanged, so a parallel view stays parallel.
                pView.setView(pos, target, upVector, width, height, perspective?OdGsView.Projection.kPerspective:OdGsView.Projection.kParallel);
                _hDevice.update();
            }
        }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);     

            // 拖动
            if (_isDraging)
            {
                if (_hDevice == null)
                {
                    return;
                }
                using (OdGsView pView = _hDevice.viewAt(0))
                {
                    // The pixel delta since the last move event is turned into a view-space vector
                    // and dollied, which pans the camera.
                    OdGeVector3d vec = new OdGeVector3d((double)(startDragPoint.X - e.X), (double)(startDragPoint.Y - e.Y), 0);
                    vec.transformBy(pView.viewingMatrix() * pView.worldToDeviceMatrix().inverse());
                    pView.dolly(vec);
                    _hDevice.update();

                    // The start point is moved to the current point, so each move pans only by its
                    // own increment.
                    startDragPoint.X = e.X;
                    startDragPoint.Y = e.Y;
                }
            }
            
            OdGePoint3d ptPick;
            OdDbEntity testObject;
            // Hover hit test, run on every move whether or not a drag is in progress. It uses the
            // current cursor position rather than e.
            Point point = Control.MousePosition;
            point = this.PointToClient(point);          
            ptPick = toEyeToWorld(point.X, point.Y);
            testObject = null;
            TestOsnapPoints(ptPick, ref testObject);
        }

        /// <summary>
        /// 开始拖动
        /// </summary>
        /// <summary>
        /// 获取当前开始拖动点
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Any button starts a drag from the pressed point. The middle button also shows a
            // cross cursor.
            base.OnMouseDown(e);
            _isDraging = true;

            startDragPoint = e.Location;

            if (e.Button == MouseButtons.Middle)
            {
                this.Cursor = Cursors.Cross;
            }
        }

        /// <summary>
        /// 拖动停止
        /// </summary>
        /// <param name="e"></param>
        /// <summary>
        /// 结束拖动时将拖动控制字设为false
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Ends any drag and restores the default cursor.
            _isDraging = false;
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// 自适应图片位置
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {  
            // Middle double-click fits the drawing to the window again, as RefreshView does.
            if (e.Button == MouseButtons.Middle && _hDevice != null)
            {
                using (OdGsView pView = _hDevice.viewAt(0))
                {
                    OdAbstractViewPE pAbsView = OdAbstractViewPE.cast(pView);
                    pAbsView.zoomExtents(pView);
                    _hDevice.update();
                }
            }
            base.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// Resize窗体
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The device is resized and invalidated, and the next paint redraws it at the new
            // size.
            if (_hDevice != null)
            {
                // Update database and view
                _hDevice.onSize(new OdGsDCRect(new OdGsDCPoint(ClientRectangle.Left, ClientRectangle.Bottom),
                    new OdGsDCPoint(ClientRectangle.Right, ClientRectangle.Top)));
                _hDevice.invalidate();
            }
        }
        #endregion

        /// <summary>
        /// 按键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DwgPreview_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys change the pick status only while a pick is running, that is after PickPoint
            // set m_bUiProc.
            if (m_bUiProc)
            {
                switch (e.KeyValue)
                {
                    case (int)Keys.Escape:
                        m_uiStatus = EUiStatus.eCancel;
                        break;
                    case 513:
                        m_uiStatus = EUiStatus.eOk;
                        break;
                    default:
                        // Any other key sets eUnknown, which keeps PickPoint waiting.
                        m_uiStatus = EUiStatus.eUnknown;
                        break;
                }
            }
        }
        /// <summary>
        /// 左键点击确认
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // A left click during a pick ends the pick with eOk and clears m_bUiProc. Escape sets
            // eCancel but leaves m_bUiProc set.
            if (m_bUiProc)
            {
                if (e.Button == MouseButtons.Left)
                {
                    m_bUiProc = false;
                    m_uiStatus = EUiStatus.eOk;
                }
            }
        }

        /// <summary>
        /// 获取点击点
        /// </summary>
        /// <param name="ptPick"></param>
        /// <returns></returns>
        public EUiStatus PickPoint(ref OdGePoint3d ptPick)
        {
            // Focus makes key presses reach this control, so Escape can cancel the wait.
            Focus();

            m_bUiProc = true;
            m_uiStatus = EUiStatus.eUnknown;
            // Blocks the caller while still pumping window messages with DoEvents, so clicks and
            // keys can set m_uiStatus. The loop ends only on eOk or eCancel, so those are the only
            // values returned.
            while (true)
            {
                if (m_uiStatus == EUiStatus.eOk || m_uiStatus == EUiStatus.eCancel)
                {
                    break;
                }

                System.Windows.Forms.Application.DoEvents();
            }
            if (m_uiStatus == EUiStatus.eOk)
            {

                // The picked point is where the cursor is when the wait ends. On cancel ptPick is
                // left unchanged.
                Point point = Control.MousePosition;
                point = this.PointToClient(point);
                ptPick = toEyeToWorld(point.X, point.Y);
            }
            return m_uiStatus;
        }

        /// <summary>
        /// Hit-tests a square of plus and minus two pixels, converted to world units through
        /// GetScale, around ptPick. It first clears the previous highlight, then highlights the
        /// entity it finds and returns true. Returns false when there is no device or nothing
        /// crosses the square.
        /// </summary>
        bool TestOsnapPoints(OdGePoint3d ptPick,ref OdDbEntity testedObject)
        {
            if (_hDevice == null)
            {
                return false;
            }

            // 自动吸附半径 //
            double size = 2.0 * GetScale();
            
            // The four corners, in order, form a closed crossing polygon around the pick point.
            List<OdGePoint3d> points = new List<OdGePoint3d>();
            OdGeVector3d vecX = OdGeVector3d.kXAxis * size;
            OdGeVector3d vecY = OdGeVector3d.kYAxis * size;

            points.Add(ptPick - vecX - vecY);
            points.Add(ptPick + vecX - vecY);
            points.Add(ptPick + vecX + vecY);
            points.Add(ptPick - vecX + vecY);

            // 恢复默认光标 //
            this.Cursor = Cursors.Default;

            // 取消高亮实体 //
            HighlightEntity(false);

            // 清空向量 //
            if (m_idEnt != null)
            {
                // The old id is released and cleared before selecting, so a miss leaves no entity
                // recorded or highlighted.
                m_idEnt.Dispose();
                m_idEnt = null;
            }
            
            // A crossing-polygon selection in the active viewport picks every entity that lies
            // inside or crosses the square.
            OdDbSelectionSet ss = OdDbSelectionSet.select(_db.activeViewportId(), points.ToArray(), OdDbVisualSelection.Mode.kCPoly);
            if (ss.numEntities() != 0)
            {
                foreach (OdDbObjectId id in ss.objectIdArray())
                {
                    OdDbEntity ent = (OdDbEntity)id.safeOpenObject();
                    if (ent == null) continue;

                    // Whenever any selected entity opens, the stored id is always the first id of
                    // the selection, not necessarily the one just opened.
                    m_idEnt = ss.objectIdArray()[0];
                }

                // 高亮实体 //
                HighlightEntity(true);
                this.Cursor = Cursors.WaitCursor;

                OdDbObject objectFinded = m_idEnt.openObject();
                // testedObject is written only on a hit; on a miss the caller's variable keeps its
                // value.
                testedObject = OdDbEntity.cast(objectFinded);
                ss.clear();

                return true;
            }

            return false;
        }


        public void SetCursor(System.Drawing.Bitmap cursor, System.Drawing.Point hotPoint)
        {
            try
            {
                int x = hotPoint.X;
                int y = hotPoint.Y;
                // Pads the image on a transparent canvas. Example: a 32x32 image with hot point
                // (4,4) gives a 60x60 canvas with the image drawn at (28,28), so the hot point
                // pixel lands at (32,32).
                var tempCursor = new System.Drawing.Bitmap(cursor.Width * 2 - x, cursor.Height * 2 - y);
                var tempGraphics = System.Drawing.Graphics.FromImage(tempCursor);
                tempGraphics.Clear(System.Drawing.Color.FromArgb(0, 0, 0, 0));
                tempGraphics.DrawImage(cursor, cursor.Width - x, cursor.Height - y, cursor.Width, cursor.Height);
                this.Cursor = new System.Windows.Forms.Cursor(tempCursor.GetHicon());

                tempGraphics.Dispose();
                tempCursor.Dispose();
            }
            catch (Exception ex)
            {
                // Trace.Assert shows nothing when its condition is true, so a failure here leaves
                // the cursor unchanged without any message.
                Trace.Assert(true, ex.Message);
            }
        }

        /// <summary>
        /// 选择
        /// </summary>
        /// <param name="entPick">中心线</param>
        /// <returns></returns>
        public EUiStatus pickElement(ref OdDbEntity entPick)
        {
            // Returns the pick status whether or not the click hit an entity; entPick is set only
            // on a hit.
            OdGePoint3d ptPick = OdGePoint3d.kOrigin;
            EUiStatus uiStatus = PickPoint(ref ptPick);
            if (uiStatus == EUiStatus.eOk)
            {
                TestOsnapPoints(ptPick, ref entPick);
            }

            return uiStatus;
        }

        /// <summary>
        /// Repeats picks until Escape. Each hit entity not already in the list is added and its
        /// layer is reported. Because PickPoint returns only eOk or eCancel, the loop ends on
        /// Escape and the method returns eCancel.
        /// </summary>
        public EUiStatus pickElements(ref List<OdDbObjectId> lstSelectionObjectId)
        {
            m_lstTempObjectId = new List<OdDbObjectId>();
            EUiStatus uiStatus = EUiStatus.eOk;

            while (true)
            {
                OdGePoint3d ptPick = OdGePoint3d.kOrigin;
                uiStatus = PickPoint(ref ptPick);
                if (uiStatus == EUiStatus.eOk)
                {
                    OdDbEntity entPick = null;
                    if (TestOsnapPoints(ptPick, ref entPick))
                    {
                        if (!IsContains(entPick.objectId()))
                        {
                            m_lstTempObjectId.Add(entPick.objectId());
                            // The caller's list is the same object as m_lstTempObjectId, so later
                            // additions also appear in it.
                            lstSelectionObjectId = m_lstTempObjectId;
                            YCMessageBox.Show("选中图层为: " + OdDbEntity.cast(entPick).layer()+" ,请继续选择或退出");
                        }
                        else
                        {
                            YCMessageBox.Warning("不能重复点选同一位置，请重新选择");
                        }
                       
                    }
                }

                if (uiStatus == EUiStatus.eCancel)
                {
                    break;
                }
                if (uiStatus == EUiStatus.eUnknown)
                {
                    break;
                }
            }

            return uiStatus;
        }

        /// <summary>
        /// Ids collected by the current pickElements call. The list is replaced at the start of
        /// each call and used by IsContains to reject duplicates.
        /// </summary>
        private List<OdDbObjectId> m_lstTempObjectId = new List<OdDbObjectId>();

        /// <summary>
        /// True while a PickPoint wait is running. Only then do DwgPreview_KeyDown and OnMouseClick
        /// change m_uiStatus.
        /// </summary>
        private bool m_bUiProc = false;

        /// <summary>
        /// Linear search by IsEqual; an empty list always gives false.
        /// </summary>
        private bool IsContains(OdDbObjectId dbObjectId)
        {
            bool bContain = false;

            if (m_lstTempObjectId.Count != 0)
            {
                foreach (OdDbObjectId idObject in this.m_lstTempObjectId)
                {
                    if (idObject.IsEqual(dbObjectId))
                    {
                        bContain = true;
                        break;
                    }
                }
            }
            return bContain;
        }


        /// <summary>
        /// 线
        /// </summary>
        /// <param name="revitLine"></param>
        /// <returns></returns>
        public EUiStatus pickLineElement(ref Autodesk.Revit.DB.Line revitLine)
        {
            EUiStatus uiStatus = EUiStatus.eOk;

            OdGePoint3d ptPick = null;
            OdDbEntity entPick = null;
            while (true)
            {
                ptPick = OdGePoint3d.kOrigin;
                uiStatus = PickPoint(ref ptPick);
                if (uiStatus == EUiStatus.eOk)
                {
                    if (TestOsnapPoints(ptPick, ref entPick))
                    {
                        break;
                    }
                }

                if (uiStatus == EUiStatus.eCancel)
                {
                    break;
                }
                if (uiStatus == EUiStatus.eUnknown)
                {
                    break;
                }
            }

            revitLine = GetRevitLineByObject(entPick, ptPick);

            return uiStatus;
        }

        /// <summary>
        /// A DWG line becomes one bound line from start to end. A polyline yields its straight
        /// segment nearest to ptPick. Any other entity type yields null.
        /// </summary>
        private Line GetRevitLineByObject(OdDbObject dbObject, OdGePoint3d ptPick)
        {
            Line revitLine = null;
            OdDbLine dwgLine = OdDbLine.cast(dbObject);
            if (dwgLine == null)
            {
                OdDbPolyline dwgPolyline = OdDbPolyline.cast(dbObject);
                if (dwgPolyline == null)
                {
                    return null;
                }
                else
                {
                    OdGePoint3d startPt = new OdGePoint3d();
                    OdGePoint3d endPt = new OdGePoint3d();
                    XYZ start = new XYZ();
                    XYZ end = new XYZ();

                    uint num = dwgPolyline.numVerts();
                    List<Line> lstLine = new List<Line>();

                    // A two-vertex polyline has one segment, which is converted only if it is
                    // straight.
                    if (num == 2)
                    {
                        if (dwgPolyline.segType(0) != OdDbPolyline.SegType.kLine)
                        {
                            revitLine = null;
                        }
                        else
                        {
                            dwgPolyline.getPointAt(0, startPt);
                            dwgPolyline.getPointAt(1, endPt);

                            start = new XYZ(startPt.x, startPt.y, startPt.z);
                            end = new XYZ(endPt.x, endPt.y, endPt.z);
                            revitLine = Line.CreateBound(start, end);
                        }
                    }
                    else
                    {
                        // Builds a line for each straight segment from vertex i to i+1. Arc
                        // segments and the segment after the last vertex are not included.
                        // Example: vertices A, B, C, D with B to C an arc gives candidates A-B and
                        // C-D.
                        for (uint i = 0; i < num; i++)
                        {
                            if (dwgPolyline.segType(i) != OdDbPolyline.SegType.kLine)
                            {
                                continue;
                            }
                            if (i + 1 >= num)
                            {
                                break;
                            }
                            dwgPolyline.getPointAt(i, startPt);
                            dwgPolyline.getPointAt(i + 1, endPt);

                            start = new XYZ(startPt.x, startPt.y, startPt.z);
                            end = new XYZ(endPt.x, endPt.y, endPt.z);
                            Line line = Line.CreateBound(start, end);
                            lstLine.Add(line);
                        }

                        // Keeps the candidate with the smallest distance to the pick point. If no
                        // segment is straight, the result stays null.
                        double d = double.MaxValue;
                        XYZ pt = new XYZ(ptPick.x, ptPick.y, ptPick.z);
                        if (lstLine.Count != 0)
                        {
                            foreach (Line line in lstLine)
                            {
                                double d1 = line.Distance(pt);
                                if (d > d1)
                                {
                                    d = d1;
                                    revitLine = line;
                                }
                            }
                        }

                    }
                }
            }
            else
            {
                OdGePoint3d startPt = new OdGePoint3d();
                OdGePoint3d endPt = new OdGePoint3d();
                XYZ start = new XYZ();
                XYZ end = new XYZ();

                dwgLine.getStartPoint(startPt);
                dwgLine.getEndPoint(endPt);


                start = new XYZ(startPt.x, startPt.y, startPt.z);
                end = new XYZ(endPt.x, endPt.y, endPt.z);
                revitLine = Line.CreateBound(start, end);

            }

            return revitLine;
        }


        /// <summary>
        /// Id of the entity found by the last hit test. TestOsnapPoints sets and clears it, and
        /// HighlightEntity turns that entity's highlight on or off.
        /// </summary>
        private OdDbObjectId m_idEnt = OdDbObjectId.kNull;
        /// <summary>
        /// 强调高亮实体
        /// </summary>
        /// <param name="bHighlight"></param>
        void HighlightEntity(bool bHighlight)
        {
            try
            {
                // Returns quietly when no entity is recorded, the id is invalid, or the object
                // cannot be opened.
                if (m_idEnt == null)
                {
                    return;
                }

                if (!m_idEnt.isValid())
                {
                    return;
                }

                OdDbObject objectHightlight = m_idEnt.safeOpenObject();
                if (objectHightlight == null)
                {
                    return;
                }

                OdDbEntity ent = OdDbEntity.cast(objectHightlight);
                if (ent != null)
                {
                    ent.highlight(bHighlight);
                    // Redraws right away so the change in highlight is visible without waiting for
                    // a paint.
                    _hDevice.update();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed: Trace.Assert with a true condition reports nothing.
                Trace.Assert(true, ex.Message);
            }
        }


        /// <summary>
        /// 实现ESC清除高亮
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Escape removes the highlight but keeps m_idEnt, so a later hit test can still find
            // and clear it.
            if (e.KeyData == Keys.Escape)
            {
                HighlightEntity(false);
            }
        }
        /// <summary>
        /// 坐标转换
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public OdGePoint3d toEyeToWorld(int x, int y)
        {
            // Converts a client pixel to a world point on the view's eye plane. Without a device
            // it returns the origin.
            if (_hDevice == null)
            {
                return OdGePoint3d.kOrigin;
            }
            OdGePoint3d now = new OdGePoint3d(x, y, 0);
            OdGsView pView = _hDevice.viewAt(0);
            if (pView.isPerspective())
            {
                // For a perspective view the point is given the projection matrix's [2,3] element
                // as its depth before being unprojected.
                now.z = pView.projectionMatrix()[2, 3];
            }
            // Undoes the screen and projection matrices to reach eye coordinates. Setting z to 0
            // then puts the point on the view plane before eyeToWorld maps it to world
            // coordinates.
            now.transformBy((pView.screenMatrix() * pView.projectionMatrix()).inverse());
            now.z = 0;
            now.transformBy(OdAbstractViewPE.cast(pView).eyeToWorld(pView));
            return now;
        }

        /// <summary>
        /// Turns the layer of the given entity on or off inside a transaction from MemoryManager.
        /// </summary>
        public static void SetOffLayer(OdDbEntity entity, bool bIsOff)
        {
            var memT = MemoryManager.GetMemoryManager();
            var trans = memT.StartTransaction();
            OdDbObjectId layerId = entity.layerId();
            // The cast with as gives null if the opened object is not a layer record; in that case
            // nothing is changed.
            OdDbLayerTableRecord layerTableRecord = layerId.openObject(OpenMode.kForWrite) as OdDbLayerTableRecord;
            if (layerTableRecord != null)
                layerTableRecord.setIsOff(bIsOff);

            // The transaction is stopped, and then StopAll is called on the same manager.
            memT.StopTransaction(trans);

            memT.StopAll();
            trans = null;
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes only designer components. The device and database are released by
            // DisposeAll.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // DwgPreview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Name = "DwgPreview";
            this.Size = new System.Drawing.Size(539, 395);
            this.Load += new System.EventHandler(this.DwgPreview_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DwgPreview_KeyDown);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
