/*
 * Splits one DWG into sub-drawings, one per frame found in it, and lets the user bind each
 * sub-drawing to a Revit floor plan view before linking them into the document. The constructor
 * runs the split through DWGDataManager, fills the drawing list and the floor list, and loads two
 * DwgPreview controls: the whole drawing with the selected frame outlined in red, and the selected
 * sub-drawing on its own. The static m_lstView holds the floor-to-drawing bindings and is read and
 * changed by the drag-and-drop, rename, delete and rebinding code. List rows map to m_lstView and
 * m_lstViewDWGInfo by row position or by the 1-based number in their first column. On OK the files
 * are copied to a chosen folder, each bound drawing is linked into its view in its own transaction
 * and moved by its recorded point, and the split folder is then kept or deleted.
 */
namespace RENSANOR
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using DwgPreviewLib;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;
    using Teigha.Core;
    using Teigha.TD;
    using Transfer.Utils;
    using YC.LIB;
    using YC.Revit;
    using YCCodeBase.StringUtility;
    using YCLIB.Controls;
    using YCLIB.ProgressBar;
    using YCRevitCode.FormUtility;
    using Color = System.Drawing.Color;
    using Form = System.Windows.Forms.Form;
    using Point = System.Drawing.Point;
    using View = Autodesk.Revit.DB.View;

    /// <summary>
    /// 图纸拆分对话框。
    /// </summary>
    public class DWG2RevitLevelConfigForm : Form
    {
        /// <summary>
        /// 图纸数据是否已加载标识。
        /// </summary>
        private static bool m_bDrawingLoaded = false;

        /// <summary>
        /// 图纸数据是否已加载标识。
        /// </summary>

        public static bool DrawingLoaded { set { m_bDrawingLoaded = value; } }

        /// <summary>
        /// 操作是否取消标识。
        /// </summary>
        public static bool bOK { get; set; } = true;

        #region 私有成员变量

        #region 单独预览的预览窗口

        /// <summary>
        /// 选中图纸的预览窗口。
        /// </summary>
        private DwgPreviewLib.DwgPreview m_viewSingleDrawing = new DwgPreviewLib.DwgPreview();

        #endregion 单独预览的预览窗口

        #region 集体预览的预览窗口

        /// <summary>
        /// 全部图图纸预览窗口。
        /// </summary>
        private DwgPreviewLib.DwgPreview m_viewAllDrawing = new DwgPreviewLib.DwgPreview();

        #endregion 集体预览的预览窗口

        /// <summary>
        /// Revit文档句柄。
        /// </summary>
        private Document m_doc = null;

        /// <summary>
        /// Revit应用程序句柄。
        /// </summary>
        private UIApplication m_app = null;

        #region m_viewPreview

        /// <summary>
        /// 原始DWG图纸路径。
        /// </summary>
        private string m_OdDbDataBasePath = null;

        #endregion

        /// <summary>
        /// 预览窗口绘图句柄。
        /// </summary>
        private OdGsView m_gsView = null;

        /// <summary>
        /// Floor row outlined in the last DragOver. Comparing against it lets the list be
        /// invalidated only when the pointer reaches a different row, which erases the previous red
        /// outline.
        /// </summary>
        private ListViewItem m_lvItemLast = null;

        /// <summary>
        /// 预览窗口绘图对象句柄。
        /// </summary>
        private OdGsModel m_gsModelBlockFrame = null;

        /// <summary>
        /// Red clones of frame curves currently added to the whole-drawing preview.
        /// SelectCurViewPreviewObjs erases and disposes these before it adds the next frame, so
        /// only one frame is outlined at a time.
        /// </summary>
        private List<OdDbCurve> m_lstOdGiDrawable = new List<OdDbCurve>();

        /// <summary>
        /// Split results, one entry per sub-drawing, in the same order as the rows of
        /// lvwDrawingList. The row numbered n in the first column maps to index n-1. It stays null
        /// until the constructor's split succeeds.
        /// </summary>
        private List<ViewImpDWGInfo> m_lstViewDWGInfo = null;

        /// <summary>
        /// Revit楼层列表。
        /// </summary>
        private static List<ViewBindingDWG> m_lstView = null;

        /// <summary>
        /// Clone created most recently in SelectCurViewPreviewObjs. DisposeMember disposes only
        /// this one; the full set is held in m_lstOdGiDrawable.
        /// </summary>
        private OdDbCurve m_cvClone = null;

        #region 在单张预览窗口中点击显示图框。

        /// <summary>
        /// 鼠标在预览窗口中点击获取的视图显示坐标。
        /// </summary>
        private Point m_pntMousePos = new Point(0, 0);

        /// <summary>
        /// Drawing-list row chosen by a double-click for renaming. ApplyNewDrawingName reads it to
        /// find the row and its index, and clears it after a successful rename.
        /// </summary>
        private ListViewItem m_lviDoubleSelect = null;

        #endregion 在单张预览窗口中点击显示图框。

        /// <summary>
        /// 拆分后全部图文件保存路径。
        /// </summary>
        private string m_SaveFilePath = Product.UserDataLocation + @"\图纸预处理\All.dwg";

        /// <summary>
        /// 拆分后的列表列宽度最小值。
        /// </summary>
        private int m_nDrawingListViewColumnWidthMin = 0;

        /// <summary>
        /// 拆分后图纸保存路
        /// </summary>
        private string m_strAimSaveFilePath = null;

        /// <summary>
        /// 控件信息管理类句柄。
        /// </summary>
        private ControlInfoManager m_ctrlManager = null;

        #endregion 私有成员变量

        /// <param name="cmdData"></param>
        /// <param name="OdDbDataBasePath"></param>
        public DWG2RevitLevelConfigForm(ExternalCommandData cmdData, string OdDbDataBasePath)
        {
            // The controls must exist before the control manager and the column measurements below
            // use them.
            this.InitializeComponent();
            #region 初始化控件信息管理器

            // The list is empty, so no control is given special handling by the control manager.
            List<KeyValuePair<Control, bool>> lstSpecialControl = new List<KeyValuePair<Control, bool>> { };

            this.m_ctrlManager = new ControlInfoManager(this, lstSpecialControl, null, null);

            #endregion 初始化控件信息管理器
            // Sizing column 1 to its header records the narrowest width the drawing-name column
            // may take. RestDrawingListViewColumnWidth never shrinks the column below this value.
            this.lvwDrawingList.Columns[1].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
            this.m_nDrawingListViewColumnWidthMin = this.lvwDrawingList.Columns[1].Width;
            // A left click in the whole-drawing preview selects the frame under the pointer in the
            // drawing list.
            this.m_viewAllDrawing.MouseClick += this.viewAllDrawing_MouseClick;
            // The rename box is reparented onto the list, so item bounds taken from the list place
            // it directly over a cell.
            this.tbxEditDrawingName.Parent = this.lvwDrawingList;

            this.m_app = cmdData.Application;
            this.m_doc = cmdData.Application.ActiveUIDocument.Document;
            this.m_OdDbDataBasePath = OdDbDataBasePath;
            // This is reset on every construction. It is static, so its value is shared by all
            // dialog instances.
            bOK = true;
            // m_bDrawingLoaded is static. Once a split has loaded, later instances skip the split
            // and the preview setup until DrawingLoaded is set back to false.
            if (!m_bDrawingLoaded)
            {
                using (DWGDataManager dataManager = new DWGDataManager(cmdData))
                {
                    // GetPolygonInnerValidObjs fills this list with the frames found in the
                    // drawing at m_OdDbDataBasePath.
                    List<LoopInfo> tmpInValidObjs = new List<LoopInfo>();

                    TimeSpan ts1 = new TimeSpan(DateTime.Now.Ticks);
                    dataManager.GetPolygonInnerValidObjs(this.m_OdDbDataBasePath, ref tmpInValidObjs);
                    // With no frames the constructor returns early. The lists stay empty,
                    // m_lstViewDWGInfo stays null and m_bDrawingLoaded stays false.
                    if (tmpInValidObjs.IsEmpty())
                    {
                        YCMessageBox.Show("未检索到图框。");
                        return;
                    }
                    TimeSpan ts2 = new TimeSpan(DateTime.Now.Ticks);
                    // Duration makes the elapsed time positive whatever the order of subtraction.
                    // For example, ticks covering 2.5 s give 2.5.
                    TimeSpan ts = ts1.Subtract(ts2).Duration();

                    // The seconds spent searching are shown in a Yes/No box, and No abandons the
                    // split.
                    if (YCMessageBox.Show(ts.TotalSeconds.ToString(), MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        return;
                    }

                    // Each frame is written to its own file and its info is returned. The out
                    // parameter receives the folder the files were written to; that folder also
                    // receives All.dwg, and DeleteTmpFiles later deletes it as a whole.
                    this.m_lstViewDWGInfo = dataManager.ExportBlockFrameDatabase2Files(tmpInValidObjs, this.m_OdDbDataBasePath, out this.m_strAimSaveFilePath);
                    if (this.m_lstViewDWGInfo.IsEmpty()) { throw new Exception("拆图失败。"); }
                    // m_SaveFilePath now points at All.dwg inside the split folder, replacing the
                    // default under the user data location.
                    this.m_SaveFilePath = this.m_strAimSaveFilePath + @"\All.dwg";

                    // The drawing list is filled first, so its row numbers match m_lstViewDWGInfo
                    // order.
                    this.BindingDWGAndUpdateDataShow(this.m_lstViewDWGInfo);
                    #region 预览窗口中加载图., 控件使用TableLayoutPanel的界面布局。

                    // The floor list is built from the Revit document and stored statically, so
                    // every handler sees the same bindings.
                    DWG2RevitLevelConfigForm.m_lstView = this.GetDocSortValidViews();

                    this.BindingViewInfosAndUpdateDataShow(DWG2RevitLevelConfigForm.m_lstView); //绑定数据
                    // The whole-drawing preview is loaded from All.dwg and added to its panel,
                    // because m_bDrawingLoaded is still false here.
                    this.CreateViews(this.m_SaveFilePath, this.tableLayoutPanel2, ref this.m_viewAllDrawing);
                    // Index 0 exists because an empty split already threw above. The first frame
                    // is outlined in red.
                    this.SelectCurViewPreviewObjs(this.m_lstViewDWGInfo[0].m_lstCurve, this.m_viewAllDrawing);
                    this.InitBlockFrame(this.m_viewAllDrawing);

                    // The single-drawing preview starts on the first sub-drawing file.
                    this.CreateViews(this.m_lstViewDWGInfo[0].m_strDWGPath, this.tableLayoutPanel1, ref this.m_viewSingleDrawing);
                    this.InitBlockFrame(this.m_viewSingleDrawing);

                    #endregion 预览窗口中加载图., 控件使用TableLayoutPanel的界面布局。
                    // Set only after both previews are loaded. From then on CreateViews reuses the
                    // preview controls already in their panels.
                    m_bDrawingLoaded = true;
                }
            }
        }

        /// <summary>
        /// 窗体启动加载事件，加载上一次的界面显示。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DWG2RevitLevelConfigForm_Load(object sender, EventArgs e)
        {
            // Restores the layout that GetControlInfoToXml saved when the form last closed.
            if (this.m_ctrlManager != null)
            {
                this.m_ctrlManager.SetControlInfoToForm();
            }
        }

        /// <summary>
        /// 创建临时图纸显示窗口
        /// </summary>
        /// <param name="OdDbDataBasePath">DWG图纸路径</param>
        /// <param name="tableLayoutPanel">窗口父容器</param>
        private void CreateViews(string OdDbDataBasePath, TableLayoutPanel tableLayoutPanel, ref DwgPreviewLib.DwgPreview view)
        {
            // 释放图纸窗口中显示的图纸
            view.DisposeAll();
            // The code after this needs a fresh device for the new file: InitBlockFrame and
            // SelectCurViewPreviewObjs call viewAt on _hDevice after RefreshView has run.
            view._hDevice = null;
            // 加载图纸至普通窗口
            view.SetFilePath(OdDbDataBasePath);
            // 在普通窗口中刷新加载的图纸
            view.RefreshView();
            // 设置普通窗口自动填充父布局容器
            view.Dock = DockStyle.Fill;

            // 设置窗口左、上、右、下方空间为0
            view.Margin = new Padding(0);

            // The preview is added to its panel only during the first load. Later calls reload the
            // file into the control that is already in the panel.
            if (!m_bDrawingLoaded)
            {
                // 在父布局容器中添加指定的图纸预览窗口
                tableLayoutPanel.Controls.Add(view);
            }
            // 刷新父布局容器
            tableLayoutPanel.Refresh();
        }

        /// <summary>
        /// 加载图框。
        /// </summary>
        /// <param name="view"></param>
        public void InitBlockFrame(DwgPreviewLib.DwgPreview view)
        {
            // The view returned by viewAt(0) is disposed at once. The only lasting effect is
            // invalidating the preview, so it repaints with any frame outline that was added.
            using (view._hDevice.viewAt(0))
            {
                view.Invalidate();
            }
        }

        /// <summary>
        /// 获取楼层的集合。
        /// </summary>
        /// <returns>楼层集合</returns>
        public List<ViewBindingDWG> GetDocSortValidViews()
        {
            // Collects floor plan views that have a level, drops output views, sorts them by group
            // name and then by descending elevation, and wraps each one with no drawing bound.
            List<ViewBindingDWG> lstViewLevel = new List<ViewBindingDWG>();
            List<View> lstView = new List<View>();
            FilteredElementCollector fec = new FilteredElementCollector(this.m_doc);
            fec.OfClass(typeof(View));
            foreach (View v in fec)
            {
                // Views without an associated level are skipped, and so are views that are not
                // floor plans.
                if (v.GenLevel == null) { continue; }
                if (v.ViewType != ViewType.FloorPlan) { continue; }
                double dbElevation = v.GenLevel.Elevation;
                // This range test rejects NaN elevations, because every comparison with NaN is
                // false. Finite values always pass.
                if (!(dbElevation >= double.MinValue && dbElevation <= double.MaxValue))
                {
                    continue;
                }
                lstView.Add(v);
            }

            // Must run before sorting. It removes views in place from the same list.
            this.RemoveOutputDrawingView(lstView);  //出图的视图不加载到楼层。

            //楼层排序，按楼层标高从高—》低。 从属视图分类排序 第一字段楼层名字相同的，按标高排序。
            lstView.Sort(new ViewElevationComparer());
            // Each sorted view is wrapped with an empty binding, in sort order, which becomes the
            // floor row order.
            for (int i = 0; i < lstView.Count; i++)
            {
                ViewBindingDWG vbdwg = new ViewBindingDWG { m_view = lstView[i] };
                lstViewLevel.Add(vbdwg);
            }
            return lstViewLevel;
        }

        /// <summary>
        /// 去除出图的视图。
        /// </summary>
        /// <param name="lstView">视图列表。</param>
        private void RemoveOutputDrawingView(List<View> lstView)
        {
            // Any exception stops the scan and is swallowed. The list keeps the removals made up
            // to that point.
            try
            {
                for (int i = 0; i < lstView.Count; i++)
                {
                    View view = lstView[i];
                    // A view without this parameter is kept.
                    Parameter param = view.GetParameter("视图分类-子");
                    if (param == null) { continue; }
                    string strValue = param.AsString();
                    // A matching view is removed and the index steps back, so the item shifted
                    // into slot i is also checked. For example, removing at i=2 from 5 items
                    // leaves 4, and the next pass checks index 2 again.
                    if (strValue == "02出图")
                    {
                        lstView.RemoveAt(i);
                        i--;
                    }
                }
            }
            catch (Exception)
            {
                Trace.Assert(true, "楼层过滤异常。");
            }
        }

        /// <summary>
        /// 获取视图分类父、子名称合并后的完整名称。
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        private static string GetViewGroupNameFullString(View view)
        {
            // The parent name goes first and the child name second. A missing parameter is
            // skipped, so a view with only the child parameter is keyed by that value alone.
            List<string> lstStr = new List<string>();
            Parameter param = view.GetParameter("视图分类-父");
            if (param != null)
            {
                lstStr.Add(param.AsString());
            }
            param = view.GetParameter("视图分类-子");
            if (param != null)
            {
                lstStr.Add(param.AsString());
            }
            string strFullViewGroupName = StringUtilityMethod.MergeListString(lstStr);  //楼层表中楼层完整名字，这里合并父视图名字和子视图名字。
            return strFullViewGroupName;
        }

        #region DWG的精确预览

        /// <param name="lstOdDbCurve"></param>
        /// <returns></returns>
        public bool SelectCurViewPreviewObjs(List<OdDbCurve> lstOdDbCurve, DwgPreviewLib.DwgPreview view)
        {
            // A null list leaves the previous outline in place and returns false.
            if (lstOdDbCurve == null) { return false; }

            // The previous clones are erased from the m_gsView stored by the last call, before
            // m_gsView is reassigned below.
            if (this.m_lstOdGiDrawable.Count != 0)
            {
                foreach (OdDbCurve cv in this.m_lstOdGiDrawable)
                {
                    this.m_gsView.erase(cv);
                    cv.Dispose();
                }
                this.m_lstOdGiDrawable.Clear();  //清空集合。
            }
            // The model of the previous frame is disposed. A new model is created on the current
            // device for the new outline.
            if (this.m_gsModelBlockFrame != null)
            {
                this.m_gsModelBlockFrame.Dispose();  //释放上一次的图框模型。
            }
            this.m_gsModelBlockFrame = view._hDevice.createModel();
            this.m_gsView = view._hDevice.viewAt(0);
            // An RGB red is converted to a colour index for setColorIndex. The line weight
            // constant is 0.30 mm.
            OdCmEntityColor color = new OdCmEntityColor(255, 0, 0);
            LineWeight lineWeight = LineWeight.kLnWt030;

            foreach (OdDbCurve dbRect in lstOdDbCurve)
            {
                // Clones are drawn so the source curves stored in m_lstViewDWGInfo are not
                // recoloured. Each clone is kept for the erase on the next call.
                this.m_cvClone = OdDbCurve.cast(dbRect.clone());
                this.m_cvClone.setColorIndex((UInt16)color.colorIndex());
                this.m_cvClone.setLineWeight(lineWeight);

                this.m_gsView.add(this.m_cvClone, this.m_gsModelBlockFrame);
                this.m_lstOdGiDrawable.Add(this.m_cvClone);
            }
            // A repaint is requested. Callers also run InitBlockFrame, which invalidates again.
            view.Invalidate();
            return true;
        }

        #endregion DWG的精确预览

        #region 在ListView控件中绑定数据

        /// <summary>
        /// 在ListView控件中显示数据。
        /// </summary>
        /// <param name="lstViewDWGInfo">拆分后的图纸信息。</param>
        private void BindingDWGAndUpdateDataShow(List<ViewImpDWGInfo> lstViewDWGInfo)
        {
            this.lvwDrawingList.Items.Clear();
            // Row i (1-based) shows the number i and the drawing name. DragDrop and
            // ApplyNewDrawingName parse that number to index m_lstViewDWGInfo, so rows must stay
            // in list order.
            for (int i = 1; i <= lstViewDWGInfo.Count; i++)
            {
                ListViewItem item = new ListViewItem(i.ToString(), i);
                item.SubItems.Add(lstViewDWGInfo[i - 1].m_strDWGName);
                this.lvwDrawingList.Items.Add(item);
            }

            // The name column is refitted after every refill.
            this.RestDrawingListViewColumnWidth();
        }

        private void RestDrawingListViewColumnWidth()
        {
            // The column fits its content but is never narrower than the header width measured in
            // the constructor. For example, content needing 80 px with a minimum of 120 px gives
            // 120.
            this.lvwDrawingList.Columns[1].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
            if (this.lvwDrawingList.Columns[1].Width < this.m_nDrawingListViewColumnWidthMin)
            {
                this.lvwDrawingList.Columns[1].Width = this.m_nDrawingListViewColumnWidthMin;
            }
        }

        /// <summary>
        /// 在ListView控件中绑定数据。
        /// </summary>
        public void BindingViewInfosAndUpdateDataShow(List<ViewBindingDWG> lstView)
        {
            this.lvwFloorAndDrawing.Items.Clear();
            // Each floor row gets a 1-based number, the view name and an empty drawing cell.
            // Bindings already held in lstView are not shown, so the batch-delete button uses this
            // after rebuilding the floor list.
            for (int i = 1; i <= lstView.Count; i++)
            {
                ListViewItem item = new ListViewItem(i.ToString(), i);
                item.SubItems.Add(lstView[i - 1].m_view.Name);
                item.SubItems.Add("");
                this.lvwFloorAndDrawing.Items.Add(item);
            }
        }

        /// <summary>
        /// Shows lstView while carrying over bindings from the current static list by matching view
        /// Id. For example, if view A was bound to drawing X at row 3 and now sits at row 1, row 1
        /// shows X and lstView[0] receives X's info. The static list then becomes a copy of
        /// lstView.
        /// </summary>
        public void RebindingViewInfosAndUpdateDataShow(List<ViewBindingDWG> lstView)
        {
            this.lvwFloorAndDrawing.Items.Clear();
            for (int i = 1; i <= lstView.Count; i++)
            {
                ListViewItem item = new ListViewItem(i.ToString(), i);
                item.SubItems.Add(lstView[i - 1].m_view.Name);
                item.SubItems.Add("");
                for (int j = 0; j < DWG2RevitLevelConfigForm.m_lstView.Count; j++)
                {
                    try
                    {
                        if (lstView[i - 1].m_view.Id == DWG2RevitLevelConfigForm.m_lstView[j].m_view.Id)
                        {
                            // Only bindings with a non-empty path are carried over. The first
                            // matching view ends the inner search.
                            if (DWG2RevitLevelConfigForm.m_lstView[j].m_viewImpDWGInfo != null && (DWG2RevitLevelConfigForm.m_lstView[j].m_viewImpDWGInfo.m_strDWGPath != null && DWG2RevitLevelConfigForm.m_lstView[j].m_viewImpDWGInfo.m_strDWGPath != ""))
                            {
                                string strDetail = DWG2RevitLevelConfigForm.m_lstView[j].m_viewImpDWGInfo.m_strDWGName;
                                item.SubItems[2].Text = strDetail;
                                lstView[i - 1].m_viewImpDWGInfo = DWG2RevitLevelConfigForm.m_lstView[j].m_viewImpDWGInfo;
                                break;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                // The row is added whether or not a binding was found.
                this.lvwFloorAndDrawing.Items.Add(item);
            }
            // This is a new list holding the same ViewBindingDWG objects as the caller's list.
            // Binding changes made later through it therefore also show up in the caller's items.
            DWG2RevitLevelConfigForm.m_lstView = new List<ViewBindingDWG>();
            for (int i = 0; i < lstView.Count; i++)
            {
                DWG2RevitLevelConfigForm.m_lstView.Add(lstView[i]);
            }
        }

        #endregion 在ListView控件中绑定数据

        /// <summary>
        /// 释放窗口资源。
        /// </summary>
        public void DisposeMember()
        {
            // Releases the frame model and the last clone and nulls them. Clones still held in
            // m_lstOdGiDrawable are not touched here.
            if (m_gsModelBlockFrame != null)
            {
                m_gsModelBlockFrame.Dispose();
                m_gsModelBlockFrame = null;
            }
            if (m_cvClone != null)
            {
                m_cvClone.Dispose();
                m_cvClone = null;
            }
        }

        #region 工程名为dwgName.dwg

        /// <summary>
        /// 从图纸全路径中提取图纸名。
        /// </summary>
        /// <param name="str">图纸全路径。</param>
        /// <returns>图纸名。</returns>
        private string SplitString(string str)
        {
            string fileName = "";
            string[] info = null;
            string[] strInfos = null;

            // Takes the text after the last backslash, then the segment just before the last dot.
            // For example, C:\a\plan.dwg gives plan, and x.y.dwg gives y.
            info = str.Split('\\');
            fileName = info[info.Length - 1];

            strInfos = fileName.Split('.');
            fileName = strInfos[strInfos.Length - 2];
            return fileName;
        }

        #endregion 工程名为dwgName.dwg

        #region  拖拽事件

        /// <summary>
        /// A drag payload of this private type lets DragOver and DragDrop tell drags started from
        /// lvwDrawingList apart, by checking for its type's full name as the data format.
        /// </summary>
        private class DragDropItemData
        {
            public DragDropItemData(ListViewItem item)
            {
                this.Item = item;
            }

            public ListViewItem Item { get; set; }
        }

        /// <summary>
        /// Only the first selected item is dragged. DoDragDrop blocks until the drop ends, and then
        /// the loop breaks.
        /// </summary>
        private void lvwDrawingList_ItemDrag(object sender, ItemDragEventArgs e)
        {
            foreach (ListViewItem item in this.lvwDrawingList.SelectedItems)
            {
                DragDropItemData data = new DragDropItemData(item);
                this.lvwDrawingList.DoDragDrop(data, DragDropEffects.Move);
                break;
            }
        }

        private void lvwFloorAndDrawing_DragOver(object sender, DragEventArgs e)
        {
            // A custom object passed to DoDragDrop is stored under its type's full name, so this
            // format identifies drags started from the drawing list.
            string format = typeof(DragDropItemData).ToString();
            if (!e.Data.GetDataPresent(format))
            {
                return;
            }
            DragDropItemData data = e.Data.GetData(format) as DragDropItemData;
            if (data == null)
            {
                return;
            }
            Point targetPoint = this.lvwFloorAndDrawing.PointToClient(new Point(e.X, e.Y));
            ListViewItem toItem = this.lvwFloorAndDrawing.GetItemAt(targetPoint.X, targetPoint.Y);
            if (toItem != null)
            {
                e.Effect = DragDropEffects.Move;
                // Invalidating when the target row changes clears the old outline. The red
                // rectangle is drawn straight onto the control and is not kept across repaints.
                if (this.m_lvItemLast == null || (this.m_lvItemLast != null && this.m_lvItemLast != toItem))
                {
                    this.lvwFloorAndDrawing.Invalidate();
                }
                using (Graphics g = this.lvwFloorAndDrawing.CreateGraphics())
                using (Pen pen = new Pen(Color.Red, 2))
                {
                    g.DrawRectangle(pen, toItem.Bounds);
                }
                this.m_lvItemLast = toItem;
            }
        }

        private void lvwFloorAndDrawing_DragDrop(object sender, DragEventArgs e)
        {
            string format = typeof(DragDropItemData).ToString();
            // The stored drag item gives both the drawing name and the drawing's row number.
            DragDropItemData data = (DragDropItemData)e.Data.GetData(format);
            if (data == null)
            {
                return;
            }
            Point targetPoint = this.lvwFloorAndDrawing.PointToClient(new Point(e.X, e.Y));
            ListViewItem toItem = this.lvwFloorAndDrawing.GetItemAt(targetPoint.X, targetPoint.Y);
            if (toItem != null)
            {
                // The drawing name goes into the drawing cell of the floor row.
                string strFileName = data.Item.SubItems[1].Text;
                toItem.SubItems[2].Text = strFileName;
                // Both lists keep 1-based numbers in column 0. For example, dropping drawing row 2
                // on floor row 5 binds m_lstViewDWGInfo[1] to m_lstView[4]. The info object is
                // shared, so a later rename updates both.
                int levelConfigIndex = Convert.ToInt32(toItem.Text);
                int drawingIndex;
                if (int.TryParse(data.Item.SubItems[0].Text, out drawingIndex))
                {
                    DWG2RevitLevelConfigForm.m_lstView[levelConfigIndex - 1].m_viewImpDWGInfo = this.m_lstViewDWGInfo[drawingIndex - 1];
                }
            }
            // The repaint removes the drag outline.
            this.lvwFloorAndDrawing.Invalidate();
        }

        private void lvwFloorAndDrawing_DragLeave(object sender, EventArgs e)
        {
            this.lvwFloorAndDrawing.Invalidate();
        }

        #endregion 拖拽事件

        #region ListView选择改变事件

        private void lvwDrawingList_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Deselection events are ignored. Selecting a row reloads the single preview with its
            // file and outlines its frame in the whole-drawing preview, using the row position as
            // the index.
            if (e.IsSelected)
            {
                int nIndex = e.ItemIndex;
                this.CreateViews(this.m_lstViewDWGInfo[nIndex].m_strDWGPath, this.tableLayoutPanel1, ref this.m_viewSingleDrawing);
                this.InitBlockFrame(this.m_viewSingleDrawing);

                this.SelectCurViewPreviewObjs(this.m_lstViewDWGInfo[nIndex].m_lstCurve, this.m_viewAllDrawing);
                this.InitBlockFrame(this.m_viewAllDrawing);
            }
        }

        private void lvwFloorAndDrawing_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (e.IsSelected)
            {
                int nIndex = e.ItemIndex;
                // An empty drawing cell means the floor has no binding, and the previews stay as
                // they are.
                string strPreViewYCDrawName = this.lvwFloorAndDrawing.SelectedItems[0].SubItems[2].Text;
                if (strPreViewYCDrawName == "" || strPreViewYCDrawName == null)
                {
                    return;
                }
                // The row position indexes m_lstView directly, so the floor rows must be in the
                // same order as the static list.
                if (DWG2RevitLevelConfigForm.m_lstView == null || DWG2RevitLevelConfigForm.m_lstView[nIndex] == null || DWG2RevitLevelConfigForm.m_lstView[nIndex].m_viewImpDWGInfo == null) { return; }
                this.CreateViews(DWG2RevitLevelConfigForm.m_lstView[nIndex].m_viewImpDWGInfo.m_strDWGPath, this.tableLayoutPanel1, ref this.m_viewSingleDrawing);
                this.InitBlockFrame(this.m_viewSingleDrawing);

                this.SelectCurViewPreviewObjs(DWG2RevitLevelConfigForm.m_lstView[nIndex].m_viewImpDWGInfo.m_lstCurve, this.m_viewAllDrawing);
                this.InitBlockFrame(this.m_viewAllDrawing);
            }
        }

        #endregion ListView选择改变事件

        /// <summary>
        /// 删除拆分图纸。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeleteDrawing_Click(object sender, EventArgs e)
        {
            // Clears the binding of the selected floor row. With nothing selected,
            // SelectedItems[0] throws and the catch turns the click into a no-op.
            try
            {
                ListViewItem item = this.lvwFloorAndDrawing.SelectedItems[0];
                int nIndex = item.Index;
                item.SubItems[2].Text = "";
                DWG2RevitLevelConfigForm.m_lstView[nIndex].m_viewImpDWGInfo = null;
            }
            catch
            {
            }
        }

        private void btnFloorSetting_Click(object sender, EventArgs e)
        {
            // Shown modally with this form passed in. The button that opens it is hidden in the
            // layout.
            DlgLevelSet dialog = new DlgLevelSet(this.m_app, this);
            dialog.ShowDialog();
        }

        /// <summary>
        /// 批量删除事件处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeleteAllDrawing_Click(object sender, EventArgs e)
        {
            // Rebuilding the list from the document gives fresh bindings with no drawings, so
            // every assignment is dropped.
            DWG2RevitLevelConfigForm.m_lstView = this.GetDocSortValidViews();
            this.BindingViewInfosAndUpdateDataShow(DWG2RevitLevelConfigForm.m_lstView);
        }

        #region 保存SubDrawing，重命名并设置图纸名称图层。

        /// <summary>
        /// 保存拆分的子图纸到指定路径。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            bool bSaveDefault = false;   //默认为另外指定保存路径。
            // SaveSubDrawings returns false on a cancelled folder choice or a copy failure, and
            // then nothing is linked.
            if (!this.SaveSubDrawings(out bSaveDefault))
            {
                return;
            }
            Process p = Process.GetCurrentProcess();
            YCWindowHandle windowHandle = new YCWindowHandle(p.MainWindowHandle);
            // The progress form is owned by the main application window. Its maximum is one step
            // per floor plus two steps for the work after the loop.
            ProgressBarForm barForm = new ProgressBarForm(DWG2RevitLevelConfigForm.m_lstView.Count + 2, "正向楼层中载入图纸……", ProgressBarStyle.Blocks, true, false, false);
            barForm.Show(windowHandle);

            List<string> lstImpCategoryName = new List<string>();
            this.GetImpCategoryName(ref lstImpCategoryName);
            for (int i = 0; i < DWG2RevitLevelConfigForm.m_lstView.Count; i++)  //YC 排除未关联图纸的层
            {
                // Closing or stopping the progress form returns at once. Links already made stay,
                // and the temporary files and this dialog are left open as they are.
                if (barForm.IsDisposed || barForm.m_stopTag) { return; }
                barForm.RefreshProgressBar();
                ElementId elemIdDWG = null;

                // A floor without a drawing is skipped after its progress step has been counted.
                if (DWG2RevitLevelConfigForm.m_lstView[i].m_viewImpDWGInfo == null)
                {
                    continue;
                }
                // Each link runs in its own transaction, so a failure rolls back only that floor
                // and reports its view name.
                using (Transaction tran = new Transaction(this.m_doc, "LinkDWG"))
                {
                    try
                    {
                        tran.Start();
                        string impPath = DWG2RevitLevelConfigForm.m_lstView[i].m_viewImpDWGInfo.m_strDWGPath;
                        // The link uses the options from SetDWGImportOptions: centered placement,
                        // millimetre units, and only the target view.
                        this.m_doc.Link(impPath, this.SetDWGImportOptions(), DWG2RevitLevelConfigForm.m_lstView[i].m_view, out elemIdDWG);
                        // The first entry of m_ArPoint3d is taken as the drawing's reference point
                        // in millimetres. MoveDWGDesignatedSpot moves the link by its negation.
                        OdGePoint3d geDrawingCenterPoint = DWG2RevitLevelConfigForm.m_lstView[i].m_viewImpDWGInfo.m_ArPoint3d[0];

                        XYZ xyzCellRefer = new XYZ(geDrawingCenterPoint.x, geDrawingCenterPoint.y, geDrawingCenterPoint.z);

                        Element element = this.m_doc.GetElement(elemIdDWG);
                        // The link is unpinned before MoveElement moves it.
                        element.Pinned = false;
                        this.MoveDWGDesignatedSpot(xyzCellRefer, element.Id);
                        tran.Commit();
                    }
                    catch
                    {
                        tran.RollBack();
                        YCMessageBox.Show(DWG2RevitLevelConfigForm.m_lstView[i].m_view.Name + "链接图纸失败！");
                    }
                }
            }

            if (!barForm.IsDisposed && !barForm.m_stopTag) { barForm.RefreshProgressBar(); }

            //保存为自定义保存路径（指定保存拆分为图纸）。
            if (bSaveDefault)
            {
                #region 复制图纸为图名

                // This branch runs when the chosen folder lies inside the split folder.
                // Sub-drawings are copied there under sanitized names and the folder is kept. In
                // the other case SaveSubDrawings has already copied them out and the split folder
                // is deleted.
                try
                {
                    List<string> lstImpName = new List<string>();

                    foreach (ViewImpDWGInfo info in this.m_lstViewDWGInfo)
                    {
                        string strNewDrawName = this.ReplaceSpcialCharByUnderline(info.m_strDWGName);

                        string strTmpDrawName = strNewDrawName;
                        int n = 0;
                        // Duplicate names get a counter. For example, three drawings named A
                        // become A, A1 and A2.
                        while (lstImpName.Contains(strTmpDrawName))
                        {
                            n++;
                            strTmpDrawName = strNewDrawName + n.ToString();
                        }
                        lstImpName.Add(strTmpDrawName);

                        string strNewDrawFilePath = this.m_strAimSaveFilePath + @"\" + strTmpDrawName + ".dwg";

                        // File.Copy without overwrite throws if the target exists. That ends the
                        // copy loop for all remaining drawings and shows one message.
                        File.Copy(info.m_strDWGPath, strNewDrawFilePath);  //已链接的图纸留在原处，复制一份为图名。
                    }
                }
                catch (Exception)
                {
                    YCMessageBox.Show("保存拆分的图纸失败！");
                }

                #endregion 复制图纸为图名
            }
            else
            {
                //保存为默认保存路径。
                this.DeleteTmpFiles();
            }

            if (!barForm.IsDisposed && !barForm.m_stopTag) { barForm.RefreshProgressBar(); }
            // The progress form is disposed unless the user already closed it, and then the dialog
            // closes.
            if (!barForm.IsDisposed) { barForm.Dispose(); }
            this.Close();
        }

        #region 重命名图层
        /// <summary>
        /// 重命名源文件。
        /// </summary>
        /// <param name="strFileFullPath"></param>
        /// <param name="lstImpCategoryName"></param>
        /// <param name="strNewFileFullPath"></param>
        /// <returns></returns>
        private bool RenameDrawingFile(string strFileFullPath, ref List<string> lstImpCategoryName, ref string strNewFileFullPath)
        {
            try
            {
                // Splits the path into the folder, with its trailing backslash, and the name
                // without extension. For example, C:\t\A.dwg gives C:\t\ and A.
                int nIndex = strFileFullPath.LastIndexOf('\\');
                string strFilePath = strFileFullPath.Remove(nIndex + 1);
                string strDrawName = strFileFullPath.Substring(nIndex + 1);
                int nIndex1 = strDrawName.LastIndexOf('.');
                strDrawName = strDrawName.Remove(nIndex1);

                strNewFileFullPath = strFileFullPath;
                string strNewDrawName = strDrawName;

                int index = 0;
                // Tries A_0, A_1 and so on until the name is neither a known import category nor
                // an existing file. The first test uses the source path itself, so a source file
                // that exists always gets a suffix.
                while (lstImpCategoryName.Contains(strNewDrawName) || File.Exists(strNewFileFullPath))
                {
                    strNewDrawName = strDrawName + "_" + (index++).ToString();
                    strNewFileFullPath = strFilePath + strNewDrawName + ".dwg";
                }

                // The chosen name is recorded, so later calls with the same list avoid it.
                lstImpCategoryName.Add(strNewDrawName);

                // Returns true only when the file was moved. Keeping the same name, or any
                // exception, gives false.
                if (strNewDrawName != strDrawName)
                {
                    strNewFileFullPath = strFilePath + strNewDrawName + ".dwg";
                    File.Move(strFileFullPath, strNewFileFullPath);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Trace.Assert(true, ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Appends the category name of each ImportInstance in the document, skipping names the
        /// list already holds.
        /// </summary>
        private void GetImpCategoryName(ref List<string> lstImpCategoryName)
        {
            try
            {
                FilteredElementCollector fec = new FilteredElementCollector(this.m_doc);
                ICollection<Element> lstAllImpElem = fec.OfClass(typeof(ImportInstance)).ToElements();
                foreach (Element element in lstAllImpElem)
                {
                    if (!lstImpCategoryName.Contains(element.Category.Name))
                    {
                        lstImpCategoryName.Add(element.Category.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.Assert(true, ex.Message);
            }
        }

        #endregion 重命名图层

        /// <summary>
        /// 保存拆分的子图纸到自定义路径。
        /// </summary>
        /// <returns></returns>
        private bool SaveSubDrawings(out bool bSaveDefault)
        {
            bSaveDefault = false;

            string aimDirPath = string.Empty;

            try
            {
                // The folder browser starts in the user's Documents folder, or at the root of the
                // split folder's drive if that lookup throws.
                aimDirPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);  //MyDocuments
            }
            catch (Exception)
            {
                aimDirPath = Path.GetPathRoot(this.m_strAimSaveFilePath);
            }

            this.fbdDrawingSavePath.SelectedPath = aimDirPath;

            if (this.fbdDrawingSavePath.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The new folder takes the split folder's own name under the chosen path. For
                    // example, choosing D:\out with the split folder ...\S1 gives D:\out\S1\.
                    string newTmpDirName = this.GetTmpDrawingDirName();
                    string newTmpPath = this.fbdDrawingSavePath.SelectedPath + @"\" + newTmpDirName + @"\";
                    // If the new path contains the split folder path, nothing is copied here. This
                    // happens, for example, when the split folder's parent is chosen. bSaveDefault
                    // then tells btnOK to copy into the split folder itself and keep it.
                    if (!newTmpPath.Contains(this.m_strAimSaveFilePath))
                    {
                        if (Directory.Exists(newTmpPath))
                        {
                            // An existing folder with that name is deleted with all its contents,
                            // then recreated empty.
                            Directory.Delete(newTmpPath, true);
                        }
                        Directory.CreateDirectory(newTmpPath);

                        List<string> lstImpName = new List<string>();

                        foreach (ViewImpDWGInfo info in this.m_lstViewDWGInfo)
                        {
                            string strNewDrawName = this.ReplaceSpcialCharByUnderline(info.m_strDWGName);

                            string strTmpDrawName = strNewDrawName;
                            int n = 0;
                            while (lstImpName.Contains(strTmpDrawName))
                            {
                                n++;
                                strTmpDrawName = strNewDrawName + n.ToString();
                            }
                            lstImpName.Add(strTmpDrawName);

                            string strNewDrawFilePath = newTmpPath + @"\" + strTmpDrawName + ".dwg";

                            // Overwrite is allowed, but duplicate names are already made unique by
                            // the counter above.
                            File.Copy(info.m_strDWGPath, strNewDrawFilePath, true);

                            // The info now points at the copy, so linking uses the copied files
                            // and the split folder can be deleted afterwards. The list rows keep
                            // their displayed names.
                            info.m_strDWGPath = strNewDrawFilePath;

                            info.m_strDWGName = strTmpDrawName;
                        }
                    }
                    else
                    {
                        bSaveDefault = true;
                    }
                }
                catch (Exception)
                {
                    YCMessageBox.Show("保存拆分的图纸失败！");
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        private string GetTmpDrawingDirName()
        {
            // One trailing backslash is dropped, then the last path segment is returned. For
            // example, C:\t\S1\ gives S1.
            string dir = this.m_strAimSaveFilePath;
            if (dir.Last() == '\\')
            {
                dir = dir.Remove(this.m_strAimSaveFilePath.Count() - 1);
            }
            int nIndex = dir.LastIndexOf('\\');
            string strTmpDirName = dir.Substring(nIndex + 1);
            return strTmpDirName;
        }

        /// <summary>
        /// 替换部分字符成下划线。
        /// </summary>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        private string ReplaceSpcialCharByUnderline(string strFileName)
        {
            // Each character invalid in a file name becomes an underscore. For example, A/B:1
            // gives A_B_1.
            StringBuilder sb = new StringBuilder(strFileName);
            foreach (Char c in Path.GetInvalidFileNameChars())
            {
                sb.Replace(c.ToString(), "_");
            }
            return sb.ToString();
        }

        #endregion 保存SubDrawing，重命名并设置图纸名称图层。

        /// <summary>
        /// 窗口关闭，删除临时文件。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancel deletes the whole split folder before closing, so no sub-drawing files
            // remain.
            this.DeleteTmpFiles();
            this.Close();
        }

        private void DeleteTmpFiles()
        {
            try
            {
                // Removes the split folder with All.dwg and every sub-drawing. Failures are
                // swallowed.
                if (Directory.Exists(this.m_strAimSaveFilePath))
                {
                    Directory.Delete(this.m_strAimSaveFilePath, true);
                }
            }
            catch (Exception ex)
            {
                Trace.Assert(true, ex.Message);
            }
        }

        /// <summary>
        /// Joins every ASCII digit in order and parses the result. For example, F2-B10 gives 210.
        /// No digits, or a value too large for int, returns false with 0.
        /// </summary>
        internal bool GetDrawNum(string strDrawName, out int nDrawNum)
        {
            nDrawNum = 0;
            StringBuilder sb = new StringBuilder();
            try
            {
                char[] arChars = strDrawName.ToCharArray();
                foreach (char ch in arChars)
                {
                    if (this.IsNumberic(ch))
                    {
                        sb.Append(ch);
                    }
                }
                return int.TryParse(sb.ToString(), out nDrawNum);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool IsNumberic(char chText)
        {
            try
            {
                return (chText >= '0' && chText <= '9');
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 窗口关闭处理。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            // Releases both preview devices after the form closes. FormClosing has already saved
            // the layout by this point.
            this.m_viewSingleDrawing.DisposeAll();
            this.m_viewAllDrawing.DisposeAll();
            base.OnClosed(e);
        }

        /// <summary>
        /// 设置导入对象的属性。
        /// </summary>
        /// <returns></returns>
        private DWGImportOptions SetDWGImportOptions()
        {
            // The link is centered in the given view only, in millimetre units, with visible
            // layers only, inverted colours and near-orthogonal lines straightened.
            DWGImportOptions dwgImpOp = new DWGImportOptions
            {
                AutoCorrectAlmostVHLines = true,
                ColorMode = ImportColorMode.Inverted,
                Placement = ImportPlacement.Centered,  //如果设置为Origin，那么图纸选项OrientToView、ThisViewOnly还为true
                OrientToView = true,
                ThisViewOnly = true,
                Unit = ImportUnit.Millimeter,
                VisibleLayersOnly = true
            };
            return dwgImpOp;
        }

        /// <summary>
        /// 模型图元移动。
        /// </summary>
        /// <param name="refernecePt">参考点。</param>
        /// <param name="elemDWGId">模型图元对应id。</param>
        private void MoveDWGDesignatedSpot(XYZ refernecePt, ElementId elemDWGId)
        {
            // For example, a reference point of (1000, 0, 0) mm becomes about (3.2808, 0, 0) ft,
            // and the link is moved by (-3.2808, 0, 0).
            XYZ pntOrigin = new XYZ(Common.MMToFeet(refernecePt.X), Common.MMToFeet(refernecePt.Y), Common.MMToFeet(refernecePt.Z));  //坐标由毫米转换为英尺。
            XYZ moveOffset = XYZ.Zero - pntOrigin;
            ElementTransformUtils.MoveElement(this.m_doc, elemDWGId, moveOffset);
        }

        #region 在单张预览窗口中点击显示图框。

        private void DWG2RevitLevelConfigForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            // KeyPreview is on, so Esc anywhere in the form cancels. In the rename box, KeyDown
            // suppresses the Escape key press, so there it only hides the box.
            if (e.KeyChar == 27)  //ESC==27。仅限于窗体Keypreview==true的模式下才起作用。
            {
                this.btnCancel_Click(sender, e);
            }
        }

        /// <summary>
        /// 图纸列表双击事件处理，编辑图纸名称。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lvwDrawingList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Uses the pointer position saved by MouseMove to find the double-clicked row.
            this.m_lviDoubleSelect = this.lvwDrawingList.GetItemAt(this.m_pntMousePos.X, this.m_pntMousePos.Y);
            if (this.m_lviDoubleSelect == null) { return; }
            Rectangle rec = this.m_lviDoubleSelect.GetBounds(ItemBoundsPortion.Entire);
            int columnWidthLeft = rec.Left;

            int dSubitemId = 0;

            // Bar 0 is the horizontal scroll bar. Its offset is added so column edges are compared
            // in content coordinates.
            int horizPosition = GetScrollPos((int)this.lvwDrawingList.Handle, 0);

            // Counts the columns whose right edge lies left of the pointer. With widths 0 and 198,
            // no scroll and the pointer at x=50: 50 >= 0 gives index 1, and 50 < 198 stops there,
            // so the name column is picked.
            foreach (ColumnHeader colunmn in this.lvwDrawingList.Columns)
            {
                if (this.m_pntMousePos.X + horizPosition >= (columnWidthLeft + colunmn.Width))
                {
                    columnWidthLeft += colunmn.Width;
                    dSubitemId++;
                }
            }

            // Only the name column can be edited. The text box is placed over that cell and filled
            // with its current text.
            if (this.m_lviDoubleSelect != null && dSubitemId == 1)
            {
                rec.X = columnWidthLeft;
                rec.Width = this.lvwDrawingList.Columns[dSubitemId].Width;
                this.tbxEditDrawingName.Bounds = rec;

                this.tbxEditDrawingName.Text = this.m_lviDoubleSelect.SubItems[dSubitemId].Text;
                this.tbxEditDrawingName.Visible = true;
                this.tbxEditDrawingName.Focus();
            }
        }

        /// <summary>
        /// Win32 call that reads a window's scroll-bar position. The window handle is passed as an
        /// int.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int GetScrollPos([In] int hwnd, [In][MarshalAs(UnmanagedType.I4)] int nBar);

        /// <summary>
        /// Leaving the box commits the edit, just as Enter does.
        /// </summary>
        private void tbxEditDrawingName_Leave(object sender, EventArgs e)
        {
            this.ApplyNewDrawingName();
        }

        private void lvwDrawingList_MouseMove(object sender, MouseEventArgs e)
        {
            this.m_pntMousePos.X = e.X;
            this.m_pntMousePos.Y = e.Y;
        }

        private void ApplyNewDrawingName()
        {
            try
            {
                // The trimmed text is used only to reject blank input. The name that is stored is
                // the raw text from the box.
                string strNewDrawName = tbxEditDrawingName.Text.RemoveSpace();
                if (strNewDrawName.Length < 1)
                {
                    YCMessageBox.Show("请至少输入一个非空字符。");
                    this.tbxEditDrawingName.Focus();
                    return;
                }
                if (this.m_lviDoubleSelect != null)
                {
                    foreach (ListViewItem lvi in this.lvwDrawingList.Items)
                    {
                        // A name equal to another row's name is rejected, and the box stays open
                        // and focused.
                        if (lvi.Index != this.m_lviDoubleSelect.Index && lvi.SubItems[1].Text.CompareTo(this.tbxEditDrawingName.Text) == 0)
                        {
                            YCMessageBox.Show("当前输入的图名已存在，请重新输入。");
                            this.tbxEditDrawingName.Focus();
                            return;
                        }
                    }
                    this.m_lviDoubleSelect.SubItems[1].Text = this.tbxEditDrawingName.Text;
                    this.RestDrawingListViewColumnWidth();

                    int nIndex;
                    // The row number in column 0 maps to m_lstViewDWGInfo[n-1].
                    int.TryParse(this.m_lviDoubleSelect.SubItems[0].Text, out nIndex);
                    this.m_lstViewDWGInfo[nIndex - 1].m_strDWGName = this.m_lviDoubleSelect.SubItems[1].Text;

                    string strDWGPath = this.m_lstViewDWGInfo[nIndex - 1].m_strDWGPath;

                    // Floors bound to the same file, matched by path, also get the new name in
                    // their binding and in their drawing cell. This relies on floor row i matching
                    // m_lstView[i].
                    for (int i = 0; i < DWG2RevitLevelConfigForm.m_lstView.Count; i++)  //YC 排除未关联图纸的层
                    {
                        if (DWG2RevitLevelConfigForm.m_lstView[i] != null && DWG2RevitLevelConfigForm.m_lstView[i].m_viewImpDWGInfo != null)
                        {
                            if (DWG2RevitLevelConfigForm.m_lstView[i].m_viewImpDWGInfo.m_strDWGPath.CompareTo(strDWGPath) == 0)
                            {
                                DWG2RevitLevelConfigForm.m_lstView[i].m_viewImpDWGInfo.m_strDWGName = this.m_lviDoubleSelect.SubItems[1].Text;
                                this.lvwFloorAndDrawing.Items[i].SubItems[2].Text = this.m_lviDoubleSelect.SubItems[1].Text;
                            }
                        }
                    }

                    this.m_lviDoubleSelect = null;
                }
            }
            catch (Exception)
            {
                YCMessageBox.Show("图名更新失败！");
            }
            // The box is hidden after success or an exception. The validation failures above
            // return before this, which keeps it open.
            this.tbxEditDrawingName.Visible = false;
        }

        private void tbxEditDrawingName_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits the edit and is marked handled.
            if (e.KeyCode == Keys.Enter)
            {
                this.ApplyNewDrawingName();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                // Escape discards the edit, and SuppressKeyPress keeps the form's Esc handler from
                // cancelling the dialog.
                this.tbxEditDrawingName.Visible = false;
                e.SuppressKeyPress = true;
            }
        }

        private void viewAllDrawing_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) { return; }
            try
            {
                // The preview converts the screen pixel to drawing coordinates.
                OdGePoint2d geMousePointScreen = new OdGePoint2d(e.X, e.Y);

                OdGePoint3d geMousePointWorld = this.m_viewAllDrawing.getWorldCoordinateByScreen(geMousePointScreen);

                int nIndex = 0;

                bool bFound = false;
                // The first sub-drawing whose corner bounding box strictly contains the point
                // wins, and a point on an edge matches none. For example, corners spanning x 0–420
                // and y 0–297 contain (100, 50).
                for (int i = 0; i < this.m_lstViewDWGInfo.Count; i++)
                {
                    OdGePoint3d[] geDrawingCorners = this.m_lstViewDWGInfo[i].m_ArPoint3d;
                    OdGePoint3d geSortPnt = new OdGePoint3d();
                    this.m_lstViewDWGInfo[i].m_lstCurve[0].getStartPoint(geSortPnt);
                    double dbXMin = geDrawingCorners.Min(thisPnt => thisPnt.x);
                    double dbXMax = geDrawingCorners.Max(thisPnt => thisPnt.x);
                    double dbYMin = geDrawingCorners.Min(thisPnt => thisPnt.y);
                    double dbYMax = geDrawingCorners.Max(thisPnt => thisPnt.y);
                    if (geMousePointWorld.x > dbXMin && geMousePointWorld.x < dbXMax && geMousePointWorld.y > dbYMin && geMousePointWorld.y < dbYMax)
                    {
                        nIndex = i;
                        bFound = true;
                        break;
                    }
                }
                if (!bFound) { return; }
                // Selecting the row fires ItemSelectionChanged, which refreshes both previews.
                this.lvwDrawingList.Items[nIndex].Selected = true;
                this.lvwDrawingList.Items[nIndex].Checked = true;
            }
            catch (Exception ex)
            {
                Trace.Assert(true, ex.Message);
            }
        }

        #endregion 在单张预览窗口中点击显示图框。

        /// <summary>
        /// 按照列索引屏蔽图纸列表中的列伸缩。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lvwDrawingList_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            // Column 0 holds the row number at width 0, and every resize of it is cancelled.
            if (e.ColumnIndex == 0)
            {
                e.Cancel = true;
                e.NewWidth = 0;
            }
        }

        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DWG2RevitLevelConfigForm_ResizeBegin(object sender, EventArgs e)
        {
            // Layout is paused while the form is being resized, so the previews are not laid out
            // again on every step. ResizeEnd resumes layout and repaints.
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
        }

        private void DWG2RevitLevelConfigForm_ResizeEnd(object sender, EventArgs e)
        {
            this.tableLayoutPanel1.ResumeLayout();
            this.tableLayoutPanel2.ResumeLayout();

            this.tableLayoutPanel1.Refresh();
            this.tableLayoutPanel2.Refresh();
        }

        #region 保存窗口布局、控件信息。

        /// <summary>
        /// 保存当前窗体的树、列表及验证信息等控件信息。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DWG2RevitLevelConfigForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Saves the layout read back by the Load handler next time.
            if (this.m_ctrlManager != null)
            {
                this.m_ctrlManager.GetControlInfoToXml();
            }
        }

        #endregion 保存窗口布局、控件信息。

        /// <summary>
        /// 视图排序比较器：先按视图分类名称排序，名称相同时按标高从高到低排序。
        /// </summary>
        public class ViewElevationComparer : IComparer<View>
        {
            /// <summary>
            /// Compares group names first, then elevation, highest first. For example, with equal
            /// names, x at 3000 and y at 6000, 6000.CompareTo(3000) is 1, so y sorts first.
            /// GetDocSortValidViews passes only views whose GenLevel is set.
            /// </summary>
            public int Compare(View x, View y)
            {
                string strNameX = DWG2RevitLevelConfigForm.GetViewGroupNameFullString(x);
                string strNameY = DWG2RevitLevelConfigForm.GetViewGroupNameFullString(y);
                int nResult = strNameX.CompareTo(strNameY);
                return nResult != 0 ? nResult : y.GenLevel.Elevation.CompareTo(x.GenLevel.Elevation);
            }
        }

        #region 窗体设计器生成的代码

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the component container, then runs the base form cleanup.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a bottom row holding the hint text and the OK and Cancel buttons, above a
        /// three-column row: previews in a flexible column, the drawing list at 220 px and the
        /// floor list at 375 px. The single preview takes 60% of the left column's height. All
        /// event handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tlpBase = new System.Windows.Forms.TableLayoutPanel();
            this.gbxFloorAndDrawing = new YCLIB.Controls.YCGroupBoxBlackSide();
            this.tlpLevelAndDrawing = new System.Windows.Forms.TableLayoutPanel();
            this.lvwFloorAndDrawing = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.tlpDrawingButtons = new System.Windows.Forms.TableLayoutPanel();
            this.btnDeleteAllDrawing = new System.Windows.Forms.Button();
            this.btnDeleteDrawing = new System.Windows.Forms.Button();
            this.tlpDrawingPreView = new System.Windows.Forms.TableLayoutPanel();
            this.gbxOriginalDrawingPreview = new YCLIB.Controls.YCGroupBoxBlackSide();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.gbxSheetDrawingPreview = new YCLIB.Controls.YCGroupBoxBlackSide();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.gbxDrawingList = new YCLIB.Controls.YCGroupBoxBlackSide();
            this.tlpDrawingPreViewAndGuid = new System.Windows.Forms.TableLayoutPanel();
            this.lvwDrawingList = new System.Windows.Forms.ListView();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.tlpDisableControls = new System.Windows.Forms.TableLayoutPanel();
            this.btnFloorSetting = new System.Windows.Forms.Button();
            this.tbxEditDrawingName = new System.Windows.Forms.TextBox();
            this.lblDrawingList = new System.Windows.Forms.Label();
            this.tlpBottuns = new System.Windows.Forms.TableLayoutPanel();
            this.tlpPanel = new System.Windows.Forms.TableLayoutPanel();
            this.fbdDrawingSavePath = new System.Windows.Forms.FolderBrowserDialog();
            this.tlpBase.SuspendLayout();
            this.gbxFloorAndDrawing.SuspendLayout();
            this.tlpLevelAndDrawing.SuspendLayout();
            this.tlpDrawingButtons.SuspendLayout();
            this.tlpDrawingPreView.SuspendLayout();
            this.gbxOriginalDrawingPreview.SuspendLayout();
            this.gbxSheetDrawingPreview.SuspendLayout();
            this.gbxDrawingList.SuspendLayout();
            this.tlpDrawingPreViewAndGuid.SuspendLayout();
            this.tlpDisableControls.SuspendLayout();
            this.tlpBottuns.SuspendLayout();
            this.tlpPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnOK.Location = new System.Drawing.Point(731, 3);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(62, 23);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnCancel.Location = new System.Drawing.Point(831, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(62, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // tlpBase
            // 
            this.tlpBase.ColumnCount = 3;
            this.tlpBase.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpBase.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 220F));
            this.tlpBase.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 375F));
            this.tlpBase.Controls.Add(this.gbxFloorAndDrawing, 2, 0);
            this.tlpBase.Controls.Add(this.tlpDrawingPreView, 0, 0);
            this.tlpBase.Controls.Add(this.gbxDrawingList, 1, 0);
            this.tlpBase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpBase.Location = new System.Drawing.Point(3, 3);
            this.tlpBase.Name = "tlpBase";
            this.tlpBase.RowCount = 1;
            this.tlpBase.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpBase.Size = new System.Drawing.Size(944, 578);
            this.tlpBase.TabIndex = 9;
            // 
            // gbxFloorAndDrawing
            // 
            this.gbxFloorAndDrawing.Controls.Add(this.tlpLevelAndDrawing);
            this.gbxFloorAndDrawing.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbxFloorAndDrawing.Location = new System.Drawing.Point(572, 3);
            this.gbxFloorAndDrawing.Name = "gbxFloorAndDrawing";
            this.gbxFloorAndDrawing.Size = new System.Drawing.Size(369, 572);
            this.gbxFloorAndDrawing.TabIndex = 0;
            this.gbxFloorAndDrawing.TabStop = false;
            this.gbxFloorAndDrawing.Text = "楼层与图纸";
            // 
            // tlpLevelAndDrawing
            // 
            this.tlpLevelAndDrawing.ColumnCount = 1;
            this.tlpLevelAndDrawing.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpLevelAndDrawing.Controls.Add(this.lvwFloorAndDrawing, 0, 0);
            this.tlpLevelAndDrawing.Controls.Add(this.tlpDrawingButtons, 0, 1);
            this.tlpLevelAndDrawing.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpLevelAndDrawing.Location = new System.Drawing.Point(3, 17);
            this.tlpLevelAndDrawing.Name = "tlpLevelAndDrawing";
            this.tlpLevelAndDrawing.RowCount = 2;
            this.tlpLevelAndDrawing.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpLevelAndDrawing.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tlpLevelAndDrawing.Size = new System.Drawing.Size(363, 552);
            this.tlpLevelAndDrawing.TabIndex = 2;
            // 
            // lvwFloorAndDrawing
            // 
            this.lvwFloorAndDrawing.AllowDrop = true;
            this.lvwFloorAndDrawing.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.lvwFloorAndDrawing.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwFloorAndDrawing.FullRowSelect = true;
            this.lvwFloorAndDrawing.GridLines = true;
            this.lvwFloorAndDrawing.HideSelection = false;
            this.lvwFloorAndDrawing.Location = new System.Drawing.Point(3, 3);
            this.lvwFloorAndDrawing.MultiSelect = false;
            this.lvwFloorAndDrawing.Name = "lvwFloorAndDrawing";
            this.lvwFloorAndDrawing.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lvwFloorAndDrawing.Size = new System.Drawing.Size(357, 511);
            this.lvwFloorAndDrawing.TabIndex = 0;
            this.lvwFloorAndDrawing.UseCompatibleStateImageBehavior = false;
            this.lvwFloorAndDrawing.View = System.Windows.Forms.View.Details;
            this.lvwFloorAndDrawing.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lvwFloorAndDrawing_ItemSelectionChanged);
            this.lvwFloorAndDrawing.DragDrop += new System.Windows.Forms.DragEventHandler(this.lvwFloorAndDrawing_DragDrop);
            this.lvwFloorAndDrawing.DragOver += new System.Windows.Forms.DragEventHandler(this.lvwFloorAndDrawing_DragOver);
            this.lvwFloorAndDrawing.DragLeave += new System.EventHandler(this.lvwFloorAndDrawing_DragLeave);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "序列";
            this.columnHeader1.Width = 38;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "楼层名称";
            this.columnHeader2.Width = 163;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "对应图纸";
            this.columnHeader3.Width = 150;
            // 
            // tlpDrawingButtons
            // 
            this.tlpDrawingButtons.ColumnCount = 5;
            this.tlpDrawingButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpDrawingButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tlpDrawingButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDrawingButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tlpDrawingButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            this.tlpDrawingButtons.Controls.Add(this.btnDeleteAllDrawing, 3, 0);
            this.tlpDrawingButtons.Controls.Add(this.btnDeleteDrawing, 1, 0);
            this.tlpDrawingButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpDrawingButtons.Location = new System.Drawing.Point(3, 520);
            this.tlpDrawingButtons.Name = "tlpDrawingButtons";
            this.tlpDrawingButtons.RowCount = 1;
            this.tlpDrawingButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpDrawingButtons.Size = new System.Drawing.Size(357, 29);
            this.tlpDrawingButtons.TabIndex = 1;
            // 
            // btnDeleteAllDrawing
            // 
            this.btnDeleteAllDrawing.Location = new System.Drawing.Point(254, 3);
            this.btnDeleteAllDrawing.Name = "btnDeleteAllDrawing";
            this.btnDeleteAllDrawing.Size = new System.Drawing.Size(62, 23);
            this.btnDeleteAllDrawing.TabIndex = 8;
            this.btnDeleteAllDrawing.Text = "批量删除";
            this.btnDeleteAllDrawing.UseVisualStyleBackColor = true;
            this.btnDeleteAllDrawing.Click += new System.EventHandler(this.btnDeleteAllDrawing_Click);
            // 
            // btnDeleteDrawing
            // 
            this.btnDeleteDrawing.Location = new System.Drawing.Point(154, 3);
            this.btnDeleteDrawing.Name = "btnDeleteDrawing";
            this.btnDeleteDrawing.Size = new System.Drawing.Size(62, 23);
            this.btnDeleteDrawing.TabIndex = 7;
            this.btnDeleteDrawing.Text = "删除图纸";
            this.btnDeleteDrawing.UseVisualStyleBackColor = true;
            this.btnDeleteDrawing.Click += new System.EventHandler(this.btnDeleteDrawing_Click);
            // 
            // tlpDrawingPreView
            // 
            this.tlpDrawingPreView.ColumnCount = 1;
            this.tlpDrawingPreView.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpDrawingPreView.Controls.Add(this.gbxOriginalDrawingPreview, 0, 1);
            this.tlpDrawingPreView.Controls.Add(this.gbxSheetDrawingPreview, 0, 0);
            this.tlpDrawingPreView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpDrawingPreView.Location = new System.Drawing.Point(3, 3);
            this.tlpDrawingPreView.Name = "tlpDrawingPreView";
            this.tlpDrawingPreView.RowCount = 2;
            this.tlpDrawingPreView.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 60F));
            this.tlpDrawingPreView.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 40F));
            this.tlpDrawingPreView.Size = new System.Drawing.Size(343, 572);
            this.tlpDrawingPreView.TabIndex = 0;
            // 
            // gbxOriginalDrawingPreview
            // 
            this.gbxOriginalDrawingPreview.Controls.Add(this.tableLayoutPanel2);
            this.gbxOriginalDrawingPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbxOriginalDrawingPreview.Location = new System.Drawing.Point(3, 346);
            this.gbxOriginalDrawingPreview.Name = "gbxOriginalDrawingPreview";
            this.gbxOriginalDrawingPreview.Size = new System.Drawing.Size(337, 223);
            this.gbxOriginalDrawingPreview.TabIndex = 3;
            this.gbxOriginalDrawingPreview.TabStop = false;
            this.gbxOriginalDrawingPreview.Text = "原始图纸预览";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 94.73684F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 5.263158F));
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 17);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 97.14286F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 2.857143F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(331, 203);
            this.tableLayoutPanel2.TabIndex = 1;
            // 
            // gbxSheetDrawingPreview
            // 
            this.gbxSheetDrawingPreview.Controls.Add(this.tableLayoutPanel1);
            this.gbxSheetDrawingPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbxSheetDrawingPreview.Location = new System.Drawing.Point(3, 3);
            this.gbxSheetDrawingPreview.Name = "gbxSheetDrawingPreview";
            this.gbxSheetDrawingPreview.Size = new System.Drawing.Size(337, 337);
            this.gbxSheetDrawingPreview.TabIndex = 2;
            this.gbxSheetDrawingPreview.TabStop = false;
            this.gbxSheetDrawingPreview.Text = "单张图纸预览";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 17);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(331, 317);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // gbxDrawingList
            // 
            this.gbxDrawingList.Controls.Add(this.tlpDrawingPreViewAndGuid);
            this.gbxDrawingList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbxDrawingList.Location = new System.Drawing.Point(352, 3);
            this.gbxDrawingList.Name = "gbxDrawingList";
            this.gbxDrawingList.Size = new System.Drawing.Size(214, 572);
            this.gbxDrawingList.TabIndex = 1;
            this.gbxDrawingList.TabStop = false;
            this.gbxDrawingList.Text = "图纸列表";
            // 
            // tlpDrawingPreViewAndGuid
            // 
            this.tlpDrawingPreViewAndGuid.ColumnCount = 1;
            this.tlpDrawingPreViewAndGuid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpDrawingPreViewAndGuid.Controls.Add(this.lvwDrawingList, 0, 0);
            this.tlpDrawingPreViewAndGuid.Controls.Add(this.tlpDisableControls, 0, 1);
            this.tlpDrawingPreViewAndGuid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpDrawingPreViewAndGuid.Location = new System.Drawing.Point(3, 17);
            this.tlpDrawingPreViewAndGuid.Name = "tlpDrawingPreViewAndGuid";
            this.tlpDrawingPreViewAndGuid.RowCount = 2;
            this.tlpDrawingPreViewAndGuid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpDrawingPreViewAndGuid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tlpDrawingPreViewAndGuid.Size = new System.Drawing.Size(208, 552);
            this.tlpDrawingPreViewAndGuid.TabIndex = 2;
            // 
            // lvwDrawingList
            // 
            this.lvwDrawingList.AllowDrop = true;
            this.lvwDrawingList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader4,
            this.columnHeader5});
            this.lvwDrawingList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwDrawingList.FullRowSelect = true;
            this.lvwDrawingList.GridLines = true;
            this.lvwDrawingList.HideSelection = false;
            this.lvwDrawingList.Location = new System.Drawing.Point(3, 3);
            this.lvwDrawingList.MultiSelect = false;
            this.lvwDrawingList.Name = "lvwDrawingList";
            this.lvwDrawingList.Size = new System.Drawing.Size(202, 511);
            this.lvwDrawingList.TabIndex = 0;
            this.lvwDrawingList.UseCompatibleStateImageBehavior = false;
            this.lvwDrawingList.View = System.Windows.Forms.View.Details;
            this.lvwDrawingList.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.lvwDrawingList_ColumnWidthChanging);
            this.lvwDrawingList.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lvwDrawingList_ItemDrag);
            this.lvwDrawingList.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lvwDrawingList_ItemSelectionChanged);
            this.lvwDrawingList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lvwDrawingList_MouseDoubleClick);
            this.lvwDrawingList.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lvwDrawingList_MouseMove);
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "序列";
            this.columnHeader4.Width = 0;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "图纸列表";
            this.columnHeader5.Width = 198;
            // 
            // tlpDisableControls
            // 
            this.tlpDisableControls.ColumnCount = 2;
            this.tlpDisableControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpDisableControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpDisableControls.Controls.Add(this.btnFloorSetting, 0, 0);
            this.tlpDisableControls.Controls.Add(this.tbxEditDrawingName, 1, 0);
            this.tlpDisableControls.Location = new System.Drawing.Point(3, 520);
            this.tlpDisableControls.Name = "tlpDisableControls";
            this.tlpDisableControls.RowCount = 2;
            this.tlpDisableControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpDisableControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpDisableControls.Size = new System.Drawing.Size(190, 28);
            this.tlpDisableControls.TabIndex = 1;
            // 
            // btnFloorSetting
            // 
            this.btnFloorSetting.Location = new System.Drawing.Point(3, 3);
            this.btnFloorSetting.Name = "btnFloorSetting";
            this.btnFloorSetting.Size = new System.Drawing.Size(75, 8);
            this.btnFloorSetting.TabIndex = 6;
            this.btnFloorSetting.Text = "楼层设置";
            this.btnFloorSetting.UseVisualStyleBackColor = true;
            this.btnFloorSetting.Visible = false;
            this.btnFloorSetting.Click += new System.EventHandler(this.btnFloorSetting_Click);
            // 
            // tbxEditDrawingName
            // 
            this.tbxEditDrawingName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbxEditDrawingName.Location = new System.Drawing.Point(98, 3);
            this.tbxEditDrawingName.Name = "tbxEditDrawingName";
            this.tbxEditDrawingName.Size = new System.Drawing.Size(89, 14);
            this.tbxEditDrawingName.TabIndex = 7;
            this.tbxEditDrawingName.Text = "图纸名称编辑";
            this.tbxEditDrawingName.Visible = false;
            this.tbxEditDrawingName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbxEditDrawingName_KeyDown);
            this.tbxEditDrawingName.Leave += new System.EventHandler(this.tbxEditDrawingName_Leave);
            // 
            // lblDrawingList
            // 
            this.lblDrawingList.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDrawingList.AutoSize = true;
            this.lblDrawingList.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblDrawingList.Location = new System.Drawing.Point(3, 8);
            this.lblDrawingList.Name = "lblDrawingList";
            this.lblDrawingList.Size = new System.Drawing.Size(353, 12);
            this.lblDrawingList.TabIndex = 1;
            this.lblDrawingList.Text = "注：请拖动图纸列表中的一张图纸至楼层所对应图纸区域进行匹配";
            // 
            // tlpBottuns
            // 
            this.tlpBottuns.ColumnCount = 9;
            this.tlpBottuns.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 94.92901F));
            this.tlpBottuns.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 5.070994F));
            this.tlpBottuns.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpBottuns.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpBottuns.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 58F));
            this.tlpBottuns.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tlpBottuns.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpBottuns.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tlpBottuns.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 45F));
            this.tlpBottuns.Controls.Add(this.btnCancel, 7, 0);
            this.tlpBottuns.Controls.Add(this.btnOK, 5, 0);
            this.tlpBottuns.Controls.Add(this.lblDrawingList, 0, 0);
            this.tlpBottuns.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpBottuns.Location = new System.Drawing.Point(3, 587);
            this.tlpBottuns.Name = "tlpBottuns";
            this.tlpBottuns.RowCount = 1;
            this.tlpBottuns.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpBottuns.Size = new System.Drawing.Size(944, 29);
            this.tlpBottuns.TabIndex = 3;
            // 
            // tlpPanel
            // 
            this.tlpPanel.ColumnCount = 1;
            this.tlpPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpPanel.Controls.Add(this.tlpBottuns, 0, 1);
            this.tlpPanel.Controls.Add(this.tlpBase, 0, 0);
            this.tlpPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpPanel.Location = new System.Drawing.Point(0, 0);
            this.tlpPanel.Name = "tlpPanel";
            this.tlpPanel.RowCount = 2;
            this.tlpPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tlpPanel.Size = new System.Drawing.Size(950, 619);
            this.tlpPanel.TabIndex = 10;
            // 
            // fbdDrawingSavePath
            // 
            this.fbdDrawingSavePath.Description = "请选择拆分图纸的保存路径。";
            // 
            // DWG2RevitLevelConfigForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(950, 619);
            this.Controls.Add(this.tlpPanel);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(768, 435);
            this.Name = "DWG2RevitLevelConfigForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "图纸拆分";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DWG2RevitLevelConfigForm_FormClosing);
            this.Load += new System.EventHandler(this.DWG2RevitLevelConfigForm_Load);
            this.ResizeBegin += new System.EventHandler(this.DWG2RevitLevelConfigForm_ResizeBegin);
            this.ResizeEnd += new System.EventHandler(this.DWG2RevitLevelConfigForm_ResizeEnd);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.DWG2RevitLevelConfigForm_KeyPress);
            this.tlpBase.ResumeLayout(false);
            this.gbxFloorAndDrawing.ResumeLayout(false);
            this.tlpLevelAndDrawing.ResumeLayout(false);
            this.tlpDrawingButtons.ResumeLayout(false);
            this.tlpDrawingPreView.ResumeLayout(false);
            this.gbxOriginalDrawingPreview.ResumeLayout(false);
            this.gbxSheetDrawingPreview.ResumeLayout(false);
            this.gbxDrawingList.ResumeLayout(false);
            this.tlpDrawingPreViewAndGuid.ResumeLayout(false);
            this.tlpDisableControls.ResumeLayout(false);
            this.tlpDisableControls.PerformLayout();
            this.tlpBottuns.ResumeLayout(false);
            this.tlpBottuns.PerformLayout();
            this.tlpPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private YCLIB.Controls.YCGroupBoxBlackSide gbxFloorAndDrawing;
        private YCLIB.Controls.YCGroupBoxBlackSide gbxDrawingList;
        private YCLIB.Controls.YCGroupBoxBlackSide gbxSheetDrawingPreview;
        private YCLIB.Controls.YCGroupBoxBlackSide gbxOriginalDrawingPreview;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnDeleteAllDrawing;
        private System.Windows.Forms.Button btnDeleteDrawing;
        /// <summary>
        /// Hidden button that opens DlgLevelSet.
        /// </summary>
        private System.Windows.Forms.Button btnFloorSetting;
        /// <summary>
        /// Floor rows in m_lstView order: number, view name and bound drawing name. Drops are
        /// accepted here.
        /// </summary>
        private System.Windows.Forms.ListView lvwFloorAndDrawing;
        private System.Windows.Forms.Label lblDrawingList;
        /// <summary>
        /// Sub-drawing rows in m_lstViewDWGInfo order, with a zero-width number column. Drags start
        /// here.
        /// </summary>
        private System.Windows.Forms.ListView lvwDrawingList;
        /// <summary>
        /// Host panel for the single-drawing preview.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        /// <summary>
        /// Host panel for the whole-drawing preview.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tlpBase;
        private System.Windows.Forms.TableLayoutPanel tlpDrawingPreView;
        private System.Windows.Forms.TableLayoutPanel tlpDrawingPreViewAndGuid;
        private System.Windows.Forms.TableLayoutPanel tlpLevelAndDrawing;
        private System.Windows.Forms.TableLayoutPanel tlpBottuns;
        private System.Windows.Forms.TableLayoutPanel tlpDrawingButtons;
        /// <summary>
        /// Hidden rename box, reparented onto the drawing list and placed over the name cell when
        /// needed.
        /// </summary>
        private System.Windows.Forms.TextBox tbxEditDrawingName;
        private System.Windows.Forms.TableLayoutPanel tlpPanel;
        private System.Windows.Forms.TableLayoutPanel tlpDisableControls;
        /// <summary>
        /// Folder picker used by SaveSubDrawings to choose where sub-drawings are copied.
        /// </summary>
        private System.Windows.Forms.FolderBrowserDialog fbdDrawingSavePath;

        #endregion 窗体设计器生成的代码
    }
}
