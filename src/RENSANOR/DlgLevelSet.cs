/*
 * Runs a modal Revit dialog that loads every Level of the active document into an editable list.
 * The user can rename, retype, re-elevate, insert and delete levels, and the changes are written
 * back only when OK is pressed. The working copy lives in systemLevelsDatum, whose indices match
 * the rows of lvLevels. Every edit recalculates neighbouring elevations from each row's
 * LevelHeight, then rebuilds the list and the preview. Edits are tracked in separate lists
 * (original ids, modified ids, deleted ids, new entries), so btnOK_Click can delete, update and
 * create levels in that order. A Previewer control draws one line and one head symbol per level
 * and shows selected levels in blue.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using Assist;
using YC.Revit;
using ycl = YCLIB.Controls;
namespace RENSANOR
{
    /// <summary>
    /// Within this dialog the document is changed only in btnOK_Click, so Cancel closes it with the
    /// document as it was.
    /// </summary>
    public class DlgLevelSet : System.Windows.Forms.Form
    {
        /// <summary>
        /// Records how the number in a level name is written, which decides whether the inner
        /// CalculatorReferencInfo converts it from Chinese numerals before parsing.
        /// </summary>
        enum LevelNumberType
        {
            LNT_Invalid = -1,
            LNT_Arabic = 0,
            LNT_Chinese = 1
        };
        /// <summary>
        /// Passed on to DlgMultAddLevels and DlgMultModify when those dialogs are opened.
        /// </summary>
        private UIApplication m_application;
        private Autodesk.Revit.DB.Document m_docment;
        /// <summary>
        /// Length display unit read in InitLevelListView; LEVEL_ELEV values are converted with it
        /// before they enter the list.
        /// </summary>
        private DisplayUnitType UnitType;

        //实际Revit系统的全部楼层的属性
        private List<LevelsDataSource> systemLevelsDatum;
        /// <summary>
        /// Ids of the levels that existed when the dialog opened. Only entries whose id is here are
        /// recorded in modifiedLevelIds or deletedLevelIds; entries added in this session are
        /// carried by newCreateLevels instead.
        /// </summary>
        private List<int> orignalLevelIds;
        /// <summary>
        /// Entries added through the insert buttons. btnOK_Click creates one Revit level per entry,
        /// and btnDel_Click drops entries that are removed before OK.
        /// </summary>
        private List<LevelsDataSource> newCreateLevels;
        /// <summary>
        /// Original level ids removed in the dialog; they are deleted together in one transaction
        /// on OK.
        /// </summary>
        private List<int> deletedLevelIds;
        /// <summary>
        /// Original level ids whose values changed. Every add site checks Contains, so an id
        /// appears only once. Ids whose entry was later deleted are skipped on OK because
        /// GetLevelInfoById no longer finds them.
        /// </summary>
        private List<int> modifiedLevelIds;

        /// <summary>
        /// Owner form whose view data is re-read at the end of btnOK_Click.
        /// </summary>
        DWG2RevitLevelConfigForm m_form = null;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Reads the document's levels and the available head types first. The previewer is then
        /// placed exactly over panelPreview and the panel is hidden, so the designer panel only
        /// reserves the space.
        /// </summary>
        public DlgLevelSet(UIApplication app, DWG2RevitLevelConfigForm form)
        {
            m_application = app;
            m_docment = app.ActiveUIDocument.Document;

            systemLevelsDatum = new List<LevelsDataSource>();
            orignalLevelIds = new List<int>();
            newCreateLevels = new List<LevelsDataSource>();
            deletedLevelIds = new List<int>();
            modifiedLevelIds = new List<int>();

            m_form = form;

            InitializeComponent();

            InitLevelListView();
      
            //界面的“楼层样式”
            InitLevelType();
            //初始化预览处理
			m_MainPreviewer = new Previewer(1) { Name = "RvtCvsPreviewer", BackColor = System.Drawing.Color.White
                                                 , BorderStyle = BorderStyle.FixedSingle
                                                 , Location = panelPreview.Location, Size = panelPreview.Size
                                                 , SizeMode = PictureBoxSizeMode.AutoSize
                                                 , TabIndex = 9, TabStop = false};
			// Each paint rebuilds the curve and text lists from the current rows, so other
			// handlers only need to call Refresh() to show a change.
			m_MainPreviewer.Paint += new PaintEventHandler(Previewer_Paint);
			m_MainPreviewer.InitData();
            panelPreview.Visible = false;
			this.Controls.Add(m_MainPreviewer);
        }
		/// <summary>
		/// Preview control created in the constructor and repainted after every edit.
		/// </summary>
		private Previewer m_MainPreviewer = null;
		private void Previewer_Paint(object sender, PaintEventArgs e)
		{
            RefreshPreviewItemArray();
        }

        /// <summary>
        /// Builds the preview geometry from the list rows, walking from the last row to the first.
        /// Each row's elevation text is read back from column 1, while its head type comes from
        /// systemLevelsDatum at the same index, so both collections must stay in step. If an
        /// exception occurs, the previewer keeps its previous curves and texts.
        /// </summary>
        private void RefreshPreviewItemArray()
        {
            try
            {
                List<CurveInfo> curveList = new List<CurveInfo>();
                List<TextNoteInfo> textList = new List<TextNoteInfo>();
                XYZ ptLeftBottom = XYZ.Zero;
                for (int i = (lvLevels.Items.Count - 1); i > -1; i--)
                {
                    ListViewItem item = lvLevels.Items[i];
                    ListViewItem.ListViewSubItem sItem = item.SubItems[1];
                    // Column 1 holds the Elevation.ToString() text written by
                    // RefreshLevelListView.
                    double dElevation = Convert.ToDouble(sItem.Text);
                    PenColor color = PenColor.PC_Black;
                    LevelsDataSource ds = systemLevelsDatum.ElementAt(i);
                    short nType = 0;
                    // Head style names map to a drawing code. Codes 0 and 2 put the symbol above
                    // the line and code 1 below it; code 2 also replaces the label with a fixed
                    // zero-level text.
                    switch (ds.Type)
                    {
                        case "上标头":
                            nType = 0;
                            break;
                        case "下标头":
                            nType = 1;
                            break;
                        default:
                            nType = 2;
                            break;
                    }
                    // A row is drawn blue when its elevation matches, within 0.001, that of any
                    // selected row, so two levels at the same elevation are both highlighted even
                    // if only one is selected.
                    for (int j = 0; j < lvLevels.SelectedItems.Count; j++)
                    {
                        int nListIndex = lvLevels.SelectedItems[j].Index;
                        LevelsDataSource curDs = systemLevelsDatum.ElementAt(nListIndex);
                        if (YCCodeBase.Math.MathUtility.IsEqual(dElevation, curDs.Elevation, 0.001))
                        {
                            color = PenColor.PC_Blue;
                            break;
                        }
                    }
                    DrawSingleLevelInfo(nType, ptLeftBottom, dElevation, color, ref curveList, ref textList);
                }
                m_MainPreviewer.Curves = curveList;
                m_MainPreviewer.TextNotes = textList;
            }
            catch (System.Exception ex)
            {
            }
        }
        private void DrawSingleLevelInfo(short nType, XYZ ptLeftBottom, double dElevation, PenColor color, ref List<CurveInfo> curveInfoList, ref List<TextNoteInfo> textNoteInfoList)
        {
            double dBaseLineLen = AssistFunc.mmToFeet(3000);
            double dEleOffset = AssistFunc.mmToFeet(600);
            XYZ ptBase = ptLeftBottom + XYZ.BasisY * AssistFunc.mmToFeet(dElevation);
            XYZ endPt = ptBase + XYZ.BasisX * dBaseLineLen;
            Line levelLine = Line.CreateBound(ptBase - XYZ.BasisX * dEleOffset, endPt + XYZ.BasisX * dEleOffset);
            curveInfoList.Add(new CurveInfo(levelLine, color, 0));
            DrawSingleLevelSymbol(nType, ptBase, color, dElevation, dBaseLineLen, ref curveInfoList, ref textNoteInfoList);
        }
        /// <summary>
        /// The label is the elevation divided by 1000 with two decimals, so 3000 becomes 3.00; type
        /// 2 always shows ±0.00.
        /// </summary>
        private void DrawSingleLevelSymbol(short nType, XYZ ptBase, PenColor color, double dElevation, double dBaseLineLen, ref List<CurveInfo> curveInfoList, ref List<TextNoteInfo> textNoteInfoList)
        {
            double dLevelSymbolH = AssistFunc.mmToFeet(750);
            bool isLeft = (nType != 1);
            string strItem = string.Format("{0:N2}", dElevation / 1000);
            if (nType == 2)
            {
                strItem = "±0.00";
            }
            double dChildTextBoxHeight = dLevelSymbolH;
            // The computed direction flag goes into the isUpward position and isLeft is fixed at
            // false. So the tail always runs to the right, and only the side of the line changes
            // with the head type. The text height equals the 750 mm symbol size.
            DrawLevelSymbol(ptBase + dBaseLineLen * XYZ.BasisX, color,
                dLevelSymbolH, strItem, dChildTextBoxHeight, false, isLeft, ref curveInfoList, ref textNoteInfoList);
        }
        /// <summary>
        /// Draws a V-shaped head: two legs from ptBase to points one symbol size above (or below)
        /// and one symbol size to each side, plus a straight tail. With H = 750 mm and isLeft
        /// false, the legs end at (-750, ±750) and (750, ±750). The tail runs from the left leg end
        /// to 3000 mm beyond the right one.
        /// </summary>
        private void DrawLevelSymbol(XYZ ptBase, PenColor color, double dLevelSymbolH, string strItem, double dTextH, bool isLeft, Boolean isUpward, ref List<CurveInfo> curveInfoList, ref List<TextNoteInfo> textNoteInfoList)
        {
            XYZ ptOffset = XYZ.BasisY;
            if (!isUpward)
            {
                ptOffset = -XYZ.BasisY;
            }
            XYZ pt1 = ptBase + ptOffset * dLevelSymbolH;
            pt1 -= XYZ.BasisX * dLevelSymbolH;
            XYZ pt2 = pt1 + XYZ.BasisX * dLevelSymbolH * 2;
            Line line1 = Line.CreateBound(ptBase, pt1);
            Line line2 = Line.CreateBound(ptBase, pt2);

            curveInfoList.Add(new CurveInfo(line1, color, 0));
            curveInfoList.Add(new CurveInfo(line2, color, 0));

            Line line3 = null;
            XYZ ptTemp = null;
            XYZ ptTextMid = null;
            // The label goes at the middle of the tail part that extends past the legs; with H =
            // 750 mm and the tail on the right, that is 1500 mm right of pt2.
            if (isLeft)
            {
                ptTemp = pt1 - XYZ.BasisX * 4 * dLevelSymbolH;
                ptTextMid = YCRGeometry.Geometry.CalculatMidPoint(ptTemp, pt1);               
                line3 = Line.CreateBound(pt2, ptTemp);
            }
            else
            {
                ptTemp = pt2 + XYZ.BasisX * 4 * dLevelSymbolH;
                ptTextMid = YCRGeometry.Geometry.CalculatMidPoint(pt2, ptTemp); 
                line3 = Line.CreateBound(pt1, ptTemp);
            }

            curveInfoList.Add(new CurveInfo(line3, color, 0));

            // The label is moved one more text height away from the line, on the same side as the
            // legs, so it clears the tail.
            if (!isUpward)
            {
                ptTextMid -= XYZ.BasisY * dTextH;
            }
            else
            {
                ptTextMid += XYZ.BasisY * dTextH;
            }
            DrawLevelSymbolText(strItem, dTextH, ptTextMid, color, ref textNoteInfoList);
        }
        /// <summary>
        /// The text box is estimated at 1.2 text heights wide per character and 1.2 text heights
        /// tall. For ±0.00 (5 characters) at 750 mm, that is 4500 mm by 900 mm, centred on
        /// ptTextPos.
        /// </summary>
        private void DrawLevelSymbolText(string strItem, double dTextH, XYZ ptTextPos, PenColor color, ref List<TextNoteInfo> textNoteInfoList)
        {
            TextNoteInfo ti = new TextNoteInfo(strItem, color, dTextH, ptTextPos, dTextH * strItem.Length * 1.2, dTextH * 1.2);
            ti.m_AlignV = TextNoteInfo.AlignVType.AVT_Middle;
            ti.m_AlignH = TextNoteInfo.AlignHType.AHT_Center; 
            textNoteInfoList.Add(ti);
        }
        /// <summary>
        /// Wired to Load by the designer code; all setup is done in the constructor.
        /// </summary>
        private void DlgLevelSet_Load(object sender, EventArgs e)
        {

        }
       
        //初始化楼层列表,得到楼层信息
        private void InitLevelListView()
        {
            // Collects every Level, converts LEVEL_ELEV to the display unit and sorts with
            // LevelsDataComparer. Each row's LevelHeight is then the previous row's elevation
            // minus its own, and all later edit handlers rely on that relation. Any exception
            // stops loading and leaves the rows added so far.
            try
            {
                UnitType = RevitVersionFuncs.GetDisplayUnitType(m_docment, Autodesk.Revit.DB.UnitType.UT_Length);

                FilteredElementCollector levelCollector = new FilteredElementCollector(m_docment);
                ICollection<Element> elems = levelCollector.OfClass(typeof(Level)).ToElements();
                for (int i = 0; i < elems.Count; i++)
                {
                    Level lvl = elems.ElementAt(i) as Level;
                    LevelsDataSource curLevelInfo = new LevelsDataSource();
                    curLevelInfo.LevelIDValue = lvl.Id.IntegerValue;
                    curLevelInfo.Name = lvl.Name;

                    Parameter p = lvl.get_Parameter(BuiltInParameter.LEVEL_ELEV);
                    double d = Unit.CovertFromAPI(UnitType, p.AsDouble());
                    // Rounds to one decimal by formatting and parsing again, so 3000.04 becomes
                    // 3000. Later comparisons, including the preview's 0.001 match, work on these
                    // rounded values.
                    double dd = Double.Parse(d.ToString("#.0"));
                    curLevelInfo.Elevation = dd;
                    curLevelInfo.Type = lvl.GetLevelType(m_docment).Name;
                    systemLevelsDatum.Add(curLevelInfo);
                    // Recording the id makes later edits to this level count as modifications
                    // rather than creations.
                    this.orignalLevelIds.Add(curLevelInfo.LevelIDValue);
                }

                LevelsDataComparer comparer = new LevelsDataComparer();
                this.systemLevelsDatum.Sort(comparer);

                //补充楼层高度数据
                for (int i = 0; i < this.systemLevelsDatum.Count; i++)
                {
                    LevelsDataSource curInfo = this.systemLevelsDatum.ElementAt(i);
                    if (i == 0)
                    {
                        curInfo.LevelHeight = 0;//首项layer的层高设置为0有必要,在“应用”底层每层信息的时候用到了！
                    }
                    else
                    {
                        LevelsDataSource formerInfo = this.systemLevelsDatum.ElementAt(i - 1);
                        // Example: sorted elevations 6000, 3000 and 0 give heights 0, 3000 and
                        // 3000; row i's height is the gap up to row i-1.
                        double dd = formerInfo.Elevation - curInfo.Elevation;
                        curInfo.LevelHeight = dd;
                    }
                }

                RefreshLevelListView();

                // The first row is selected and its values are copied into the edit boxes.
                if (lvLevels.Items.Count > 0)
                {
                    lvLevels.Items[0].Selected = true;//首楼层号应该显示在底图数据层列表的0号位置
                    RefreshLevelInfo(this.systemLevelsDatum.ElementAt(0));
                }
            }
            catch
            {

            }
        }
       
        //根据levelInfoArray数组,refresh列表框
        private void RefreshLevelListView()
        {
            // Rebuilds every row from systemLevelsDatum, so row index equals list index. Row 0's
            // height is forced to 0 again here, because inserts and deletes can move another entry
            // to the top. The columns are name, elevation, height and head type, matching the four
            // designer headers.
            lvLevels.Items.Clear();
            for (int i = 0; i < systemLevelsDatum.Count; i++)
            {
                LevelsDataSource curInfo = this.systemLevelsDatum.ElementAt(i);
                if (i == 0)
                {
                    curInfo.LevelHeight = 0;//首项layer的层高设置为0有必要,在“应用”底层每层信息的时候用到了！
                }

                ListViewItem lvi1 = new ListViewItem();
                lvi1.Text = curInfo.Name;
                
                ListViewItem.ListViewSubItem lvsi1 = new ListViewItem.ListViewSubItem();
                lvsi1.Text = curInfo.Elevation.ToString();//这列数据列的列名为“底标高”

                lvi1.SubItems.Add(lvsi1);

                ListViewItem.ListViewSubItem lvsi2 = new ListViewItem.ListViewSubItem();
                lvsi2.Text = curInfo.LevelHeight.ToString();//这列数据列的列名为“层高”

                lvi1.SubItems.Add(lvsi2);

                ListViewItem.ListViewSubItem lvsi3 = new ListViewItem.ListViewSubItem();
                lvsi3.Text = curInfo.Type;

                lvi1.SubItems.Add(lvsi3);


                lvLevels.Items.Add(lvi1);
            }
            // The preview lists are rebuilt here, but callers still call Refresh() on the
            // previewer to repaint.
            RefreshPreviewItemArray();
        }

        //根据“层列表框”的动作，刷新“层属性界面”
        private void RefreshLevelInfo(LevelsDataSource info)
        {
            // Fills the edit boxes with one decimal; btnApply_Click later reads the values back
            // from these boxes.
            tbName.Text = info.Name;
            tbEle.Text = info.Elevation.ToString("0.0");
            tbHeight.Text = info.LevelHeight.ToString("0.0");
            cmbSymType.Text = info.Type;
        }

        //修改已存在层数据
        public bool SetLevel(int levelIDValue, string levelName, double levelElevation, string type)
        {
            // Applies one level's stored values in a transaction of its own. The elevation is
            // written as text through SetValueString, so it is read in the document's display
            // units; then the name and head type are set. On any exception it rolls back and
            // returns false, which btnOK_Click uses to detect a name still held by another level.
            using (Transaction transaction = new Transaction(m_docment, "SetLevel"))
            {
                try
                {
                    transaction.Start();

                    ElementId levelId = new ElementId(levelIDValue);
                    Level level = RevitVersionFuncs.GetElement(m_docment,levelId) as Level;
                    Parameter p = level.get_Parameter(BuiltInParameter.LEVEL_ELEV);
                    p.SetValueString(levelElevation.ToString());
                    level.Name = levelName;

                    //改变层样式
                    LevelType newType = RevitVersionFuncs.GetElement(m_docment,GetLevelTypeId(type)) as LevelType;
                    level.ChangeLevelType(newType);

                    transaction.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    transaction.RollBack();
                    return false;
                }
            }
        }

        //检查同名楼层是否存在！
        private bool LevelExist(String name)
        {
            // Checks only the working list, not the document, so names of levels deleted in this
            // session count as free.
            foreach(LevelsDataSource ds in systemLevelsDatum)
            {
                if(name.CompareTo(ds.Name) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        //增加新层
        public void CreateLevel(String levelName,double levelElevation, String type)
        {
            // Creates the level, sets its name, sets its head type when the name resolves to a
            // type, and adds a floor plan with the same name, all in one transaction. If any step
            // throws, the whole level and its plan are rolled back and a message is shown; the
            // loop in btnOK_Click then goes on to the next entry.
            using (Transaction transaction = new Transaction(m_docment, "CreateLevel"))
            {
                try
                {
                    transaction.Start();

                    Level level = m_docment.YCNewLevel(levelElevation);

                    //修改新增楼层的属性
                    Parameter p = level.get_Parameter(BuiltInParameter.LEVEL_ELEV);
                    // The elevation is set again as display-unit text, so the level ends at the
                    // value stored in the list.
                    p.SetValueString(levelElevation.ToString());
                    level.Name = levelName;

                    //改变层样式（项目中没有该样式时保留默认样式）
                    ElementId typeId = GetLevelTypeId(type);
                    if (typeId != null)
                    {
                        LevelType newType = RevitVersionFuncs.GetElement(m_docment, typeId) as LevelType;
                        level.ChangeLevelType(newType);
                    }

                    //创建相对应的plan!
                    ViewPlan pView = RevitVersionFuncs.NewViewPlan(m_docment, levelName, level, ViewPlanType.FloorPlan);
                    if (pView != null)
                    {
                        // Turns on annotation crop for the new plan. When the plan has the
                        // grouping parameter, its value is copied from an existing floor plan.
                        pView.get_Parameter(BuiltInParameter.VIEWER_ANNOTATION_CROP_ACTIVE).Set(1);
                        Parameter pt1 = pView.GetParameter("视图分类-父");
                        if (pt1 != null)
                        {
                            string strParent = "";
                            if (GetPlanViewDirParent(ref strParent))
                            {
                                pt1.Set(strParent);
                            }
                        }
                    }
                    transaction.Commit();
                }
                catch
                {
                    transaction.RollBack();
                    ycl.YCMessageBox.Show("楼层" + levelName + "创建失败！");
                }
            }
        }
        /// <summary>
        /// Returns the parameter value from the first floor plan, in collector order, that has the
        /// parameter. It returns false only when no floor plan has it.
        /// </summary>
        private bool GetPlanViewDirParent(ref string strParent)
        {
            FilteredElementCollector collector = new FilteredElementCollector(m_docment);
            FilteredElementCollector ViewCollect = collector.OfCategory(BuiltInCategory.OST_Views)
                .OfClass( typeof(ViewPlan));

            ICollection<ElementId> ids = ViewCollect.ToElementIds();
            foreach (ElementId i in ids)
            {
                ViewPlan ptPlan = m_docment.GetElement(i) as ViewPlan;
                if (ptPlan == null)
                    continue;
                if (ptPlan.ViewType != ViewType.FloorPlan)
                {
                    continue;
                }

                Parameter pt1 = ptPlan.GetParameter("视图分类-父");
                if (pt1 == null)
                    continue;
                strParent = pt1.AsString();
                return true;
            }
            return false;
        }

        //删除层号
        public void DeleteLevel(int IDValueOfLevel)
        {
            // Starts no transaction of its own; the caller must already have one open, as
            // btnOK_Click does.
            ElementId levelId = new ElementId(IDValueOfLevel);
            m_docment.Delete(levelId);
        }

        /// <summary>
        /// 添加新的层样式"上标头"、"下标头"、"正负零"
        /// </summary>
        public void InitLevelType()
        {
            // Offers only the three named head types, and only those that exist in the project; a
            // repeated name is added once. The first one added becomes the default selection.
            IList<Element> levelTypes = YCRevitCode.ElementFilterUtility.ElementFilter.FindSpecialElements(m_docment, typeof(LevelType), BuiltInCategory.OST_Levels);
            foreach (Element ele in levelTypes)
            {
                LevelType level = ele as LevelType;
                string s = level.Name;
				if (s=="上标头" || s=="下标头" || s=="正负零标高")
                {
                    if (!cmbSymType.Items.Contains(s))
                    {
                        cmbSymType.Items.Add(s);
                    }
                }
            }
            if(cmbSymType.Items.Count > 0)
                cmbSymType.SelectedIndex = 0;
        }

        //根据层样式名,得到相应的层样式编码 
        public ElementId GetLevelTypeId(String levelTypeName)
        {
            // Returns the type id of the first level type whose name matches exactly, or null if
            // none matches. CreateLevel checks for that null before changing the type.
            IList<Element> levelTypes = YCRevitCode.ElementFilterUtility.ElementFilter.FindSpecialElements(m_docment, typeof(LevelType), BuiltInCategory.OST_Levels);
            foreach (Element ele in levelTypes)
            {
                LevelType level = ele as LevelType;
                string s = level.Name;
                if (s.Equals(levelTypeName))
                {
                    return level.get_Parameter(BuiltInParameter.SYMBOL_ID_PARAM).AsElementId();
                }
            }
            return null;
        }

        //根据id号获取相关楼层属性信息
        private LevelsDataSource GetLevelInfoById(int id)
        {
            // Returns null for ids whose entry has been removed from the working list; this is how
            // btnOK_Click skips levels that were edited and then deleted.
            foreach(LevelsDataSource ds in systemLevelsDatum)
            {
                if (ds.LevelIDValue == id)
                    return ds;
            }
            return null;
        }
        
        private void btnMultAdd_Click(object sender, EventArgs e)
        {

        }

        //应用
        private void btnApply_Click(object sender, EventArgs e)
        {
            // Validates in this order: height, elevation, name, selection, then name uniqueness
            // among the other rows, stopping at the first failure. The height check is skipped
            // while tbHeight is read-only, which is the case for row 0.
            if (!tbHeight.ReadOnly && !Assist.StringUtil.IsPositiveReal(tbHeight.Text))
            {
                ycl.YCMessageBox.Show("楼层高度只能是正实数！");
                tbHeight.Focus();
            }
            else
            {
                double elevation;
                if (!Double.TryParse(tbEle.Text, out elevation))
                {
                    ycl.YCMessageBox.Show("底标高只能为实数！");
                    tbEle.Focus();
                }
                else
                {
                    if (tbName.Text == "")
                    {
                        ycl.YCMessageBox.Show("楼层名不能为空！");
                        tbName.Focus();
                    }
                    else
                    {
                        if (lvLevels.SelectedItems.Count <= 0)
                            return;
                        int selIdx = lvLevels.SelectedItems[0].Index;
                        for (int i = 0; i < systemLevelsDatum.Count; i++)
                        {
                            if (i == selIdx)
                                continue;
                            LevelsDataSource compareDs = systemLevelsDatum.ElementAt(i);
                            if (compareDs.Name.CompareTo(tbName.Text) == 0)
                            {
                                ycl.YCMessageBox.Show("楼层名已存在，请重新设置楼层名称！");
                                tbName.Focus();
                                return;
                            }
                        }

                        // The selected entry is updated in place. Entries in newCreateLevels are
                        // the same objects that were inserted into systemLevelsDatum, so a new
                        // level takes the edit without being listed in modifiedLevelIds.
                        LevelsDataSource ds = systemLevelsDatum.ElementAt(selIdx);
                        ds.Name = tbName.Text;
                        ds.Elevation = Convert.ToDouble(tbEle.Text);
                        ds.LevelHeight = Convert.ToDouble(tbHeight.Text);
                        ds.Type = cmbSymType.Text;

                        if (this.orignalLevelIds.Contains(ds.LevelIDValue) && (!modifiedLevelIds.Contains(ds.LevelIDValue)))
                        {//原始的数据,做修改标记
                            modifiedLevelIds.Add(ds.LevelIDValue);
                        }

                        //先调整在当前层之下(底层)的楼层信息！
                        for (int i = selIdx - 1; i >= 0; i--)
                        {
                            // Rows before the selection are rebuilt one at a time from the row
                            // after them: elevation = that row's elevation + that row's height.
                            // Example: rows A 6000, B 3000 with height 3000, C 0 with height 3000;
                            // setting B's height to 3500 moves A to 6500.
                            LevelsDataSource curLevelInfo = systemLevelsDatum.ElementAt(i);
                            curLevelInfo.Elevation = ds.Elevation + ds.LevelHeight;
                            if (this.orignalLevelIds.Contains(curLevelInfo.LevelIDValue) && (!modifiedLevelIds.Contains(curLevelInfo.LevelIDValue)))
                            {//原始的数据,做修改标记
                                modifiedLevelIds.Add(curLevelInfo.LevelIDValue);
                            }
                            ds = curLevelInfo;
                        }
                        //再调整在当前层之上的楼层信息！(这样的结果统一)
                        ds = systemLevelsDatum.ElementAt(selIdx);
                        for (int i = selIdx + 1; i < systemLevelsDatum.Count; i++)
                        {
                            LevelsDataSource curLevelInfo = systemLevelsDatum.ElementAt(i);
                            // Rows after the selection are rebuilt from the row before them:
                            // elevation = previous elevation − own height. In the example, C stays
                            // at 3000 − 3000 = 0, so only the edited row's gap changes.
                            curLevelInfo.Elevation = ds.Elevation - curLevelInfo.LevelHeight;
                            if (this.orignalLevelIds.Contains(curLevelInfo.LevelIDValue) && (!modifiedLevelIds.Contains(curLevelInfo.LevelIDValue)))
                            {//原始的数据,做修改标记
                                modifiedLevelIds.Add(curLevelInfo.LevelIDValue);
                            }
                            ds = curLevelInfo;
                        }

                        //刷新楼层列表界面
                        RefreshLevelListView();
                      
                        // Rebuilding the list clears the selection, so the edited row is selected
                        // again.
                        lvLevels.Focus();
                        lvLevels.Items[selIdx].Selected = true;
                    }
                }
            }
        }

        //向上添加
        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Inserting upward needs a selected row. The naming seed comes from tbName and is
            // handed, with the current elevation, to DlgMultAddLevels; the levels it returns are
            // inserted before the selected row.
            if (lvLevels.SelectedItems.Count <= 0)
            {
                ycl.YCMessageBox.Show("请先在楼层列表中选定要插入的楼层位置！");
                return;
            }
            int index = lvLevels.SelectedItems[0].Index;//得到当前层的index值
            double existElevation = Convert.ToDouble(tbEle.Text);

            string strPrefix = "";
            string strSuffix = "";
            string strNewNumber = "";
            bool isChinese = false;

            CalculatorReferencInfo(true, ref strPrefix, ref strSuffix, ref strNewNumber, ref isChinese);

            using (DlgMultAddLevels dlgMultAdd = new DlgMultAddLevels(m_application, systemLevelsDatum, existElevation, 0,
                strPrefix,strSuffix,strNewNumber,isChinese))
            {
                DialogResult result = dlgMultAdd.ShowDialog();
                if (result == DialogResult.OK)
                {
                    int orignalCurIndex = index;
                    // Height swap: the selected row takes the first new level's height. After the
                    // inserts, the entry at the original index, which is then the first new one,
                    // takes the selected row's old height.
                    double dCurHeight = systemLevelsDatum.ElementAt(index).LevelHeight;
                    {//插入位置的楼层层高改为新增楼层的层高，其原层高归新增楼层的最上一层（在首层插入时为0）！
                        LevelsDataSource curDs = systemLevelsDatum.ElementAt(index);
                        curDs.LevelHeight = dlgMultAdd.newLevelsDatum.ElementAt(0).LevelHeight;
                    }

                    foreach (LevelsDataSource ds in dlgMultAdd.newLevelsDatum)
                    {
                        // A name that clashes gets apostrophes appended until it is unique in the
                        // working list, for example 3F becomes 3F' and then 3F''.
                        while (LevelExist(ds.Name))
                        {
                            ds.Name += "'";
                        }
                        // Each new entry is inserted at the running index, so the new entries keep
                        // their dialog order and the selected row moves down by their count.
                        systemLevelsDatum.Insert(index, ds);
                        newCreateLevels.Add(ds);
                        index += 1;
                    }

                    //调正后续楼层信息
                    for (int i = 0; i < orignalCurIndex; i++)
                    {
                        // Every row before the original position is raised by the total height of
                        // the new levels; the selected row and the rows after it keep their
                        // elevations.
                        LevelsDataSource ds = systemLevelsDatum.ElementAt(i);
                        ds.Elevation = ds.Elevation + dlgMultAdd.totalH;
                        if (this.orignalLevelIds.Contains(ds.LevelIDValue) && (!modifiedLevelIds.Contains(ds.LevelIDValue)))
                        {
                            modifiedLevelIds.Add(ds.LevelIDValue);
                        }

                    }
                    {//跟上句一致的理由
                        // After the inserts, this index holds the first new entry.
                        LevelsDataSource curDs = systemLevelsDatum.ElementAt(orignalCurIndex);
                        curDs.LevelHeight = dCurHeight;
                    }
                    //刷新楼层列表界面
                    RefreshLevelListView();

                    lvLevels.Focus();
                    // index now points at the originally selected row, which is selected again.
                    lvLevels.Items[index].Selected = true;
                    m_MainPreviewer.Refresh();
                }
            }
        }
        //向下添加
        private void btnAddDown_Click(object sender, EventArgs e)
        {
            if (lvLevels.SelectedItems.Count <= 0)
            {
                ycl.YCMessageBox.Show("请先在楼层列表中选定要插入的楼层位置！");
                return;
            }
            int index = lvLevels.SelectedItems[0].Index;//得到当前层的index值
            // New levels go right after the selected row. When that row is the last one they are
            // appended, which is the same position.
            int insertIndex = index + 1;
            double existElevation = Convert.ToDouble(tbEle.Text);

            string strPrefix = "";
            string strSuffix = "";
            string strNewNumber = "";
            bool isChinese = false;

            CalculatorReferencInfo(false, ref strPrefix, ref strSuffix, ref strNewNumber, ref isChinese);

            using (DlgMultAddLevels dlgMultAdd = new DlgMultAddLevels(m_application, systemLevelsDatum, existElevation, 1,
                strPrefix, strSuffix, strNewNumber, isChinese))
            {
                DialogResult result = dlgMultAdd.ShowDialog();
                if (result == DialogResult.OK)
                {
                    bool isLast = index == (lvLevels.Items.Count - 1);
                    foreach (LevelsDataSource ds in dlgMultAdd.newLevelsDatum)
                    {
                        while (LevelExist(ds.Name))
                        {
                            ds.Name += "'";
                        }
                        if (isLast)
                        {
                            systemLevelsDatum.Add(ds);
                        }
                        else
                        {
                            systemLevelsDatum.Insert(insertIndex, ds);
                        }
                        newCreateLevels.Add(ds);
                        insertIndex += 1;
                    }

                    //调整后续楼层信息
                    for (int i = insertIndex; i < systemLevelsDatum.Count; i++)
                    {
                        // insertIndex now points just past the inserted block. Every later row is
                        // lowered by the total height of the new levels; rows up to the selection
                        // keep their elevations.
                        LevelsDataSource ds = systemLevelsDatum.ElementAt(i);
                        ds.Elevation = ds.Elevation - dlgMultAdd.totalH;
                        if (this.orignalLevelIds.Contains(ds.LevelIDValue) && (!modifiedLevelIds.Contains(ds.LevelIDValue)))
                        {
                            modifiedLevelIds.Add(ds.LevelIDValue);
                        }
                    }

                    //刷新楼层列表界面
                    RefreshLevelListView();

                    lvLevels.Focus();
                    // The originally selected row keeps its index, because all inserts were made
                    // after it.
                    lvLevels.Items[index].Selected = true;
                    m_MainPreviewer.Refresh();
                }
            }
        }
        //计算待插入的楼层信息
        private void CalculatorReferencInfo(bool isUpward, ref string strPrefix, ref string strSuffix, ref string strNewNumber, ref bool isChinese)
        {
            // Finds the number in the current level name to seed new names. It tries, in turn, the
            // span from the first to the last Arabic digit, the span of Chinese numeral
            // characters, and the position of 首层 after replacing 首 with 1. The span runs from
            // first to last match, so any characters between them are included.
            string currentName = tbName.Text;
            string arabicNumerals = "0123456789";
            string chineseDigital = "零一二三四五六七八九十百千万亿";

            LevelNumberType numType = LevelNumberType.LNT_Invalid;
            int i = 0;
            int startIndex = -1;
            int endIndex = -1;
            for (i = 0; i < currentName.Length; i++)
            {
                if (arabicNumerals.IndexOf(currentName[i]) == -1)
                    continue;
                if (startIndex == -1)
                {
                    startIndex = i;
                    endIndex = i;
                }
                else
                {
                    endIndex = i;
                }
            }
            numType = LevelNumberType.LNT_Arabic;
            if ((startIndex == -1) || (endIndex == -1))
            {
                for (i = 0; i < currentName.Length; i++)
                {
                    if (chineseDigital.IndexOf(currentName[i]) == -1)
                        continue;
                    if (startIndex == -1)
                    {
                        startIndex = i;
                        endIndex = i;
                    }
                    else
                    {
                        endIndex = i;
                    }
                }
                numType = LevelNumberType.LNT_Chinese;
            }
            if ((startIndex == -1) || (endIndex == -1))
            {
                // With no digits of either kind, a name containing 首层 is treated as level 1; for
                // example 首层 becomes 1层, with start and end at 0.
                int position = currentName.IndexOf("首层");
                if (position != -1)
                {
                    currentName = currentName.Replace('首', '1');
                }
                startIndex = position;
                endIndex = position;
                numType = LevelNumberType.LNT_Arabic;
            }
            // When nothing was found, the outputs keep the caller's empty strings and isChinese
            // stays false.
            if ((startIndex != -1) || (endIndex != -1))
            {
                CalculatorReferencInfo(currentName, startIndex, endIndex, isUpward, numType, ref strPrefix, ref strSuffix, ref strNewNumber, ref isChinese);
            }
        }
        /// <summary>
        /// Splits the name into prefix, number and suffix and computes the neighbouring number. The
        /// prefix, suffix and number outputs are written only on success. Any exception, such as a
        /// span that does not parse as an integer, returns false; by then isChinese may already
        /// have been set.
        /// </summary>
        private bool CalculatorReferencInfo(string currentName, int startIndex, int endIndex, bool isUpward,LevelNumberType numType, 
            ref string strRealPrefix, ref string strRealSuffix, ref string strRealNewNumber, ref bool isChinese)
        {
            try
            {
                //根据isUp确定楼层的增加方向：true---向上,false---向下
                int plusFlag = 1;
                // Going up adds 1 to the signed number and going down subtracts 1.
                if (!isUpward)
                {
                    plusFlag = -1;
                }

                string strPrefix = "";
                string strSuffix = "";
                string strNumber = "";
                strPrefix = currentName.Substring(0, startIndex);

                //将strPrefix准备好：去掉"地下""负","B",否则留下
                int flag = 1;
                // A basement marker in the prefix (负, then B, then 地下, checked in that order)
                // makes the number negative. The marker and everything after it in the prefix are
                // cut off.
                if (strPrefix.IndexOf("负") != -1)
                {
                    flag = -1;
                    strPrefix = strPrefix.Substring(0, strPrefix.IndexOf("负"));
                }
                else if (strPrefix.IndexOf("B") != -1)
                {
                    flag = -1;
                    strPrefix = strPrefix.Substring(0, strPrefix.IndexOf("B"));
                }
                else if (strPrefix.IndexOf("地下") != -1)
                {
                    flag = -1;
                    strPrefix = strPrefix.Substring(0, strPrefix.IndexOf("地下"));
                }
                //准备好strNumber
                strNumber = currentName.Substring(startIndex, endIndex - startIndex + 1);
                
                if (numType == LevelNumberType.LNT_Arabic)
                {
                    isChinese = false;
                }
                else if (numType == LevelNumberType.LNT_Chinese)
                {
                    isChinese = true;
                    strNumber = ArabicNumeralsConvertChineseDigitalKit.ChnToNum(strNumber).ToString();
                }
                int intNum = Convert.ToInt32(strNumber);
                // Example: B2 going down gives an empty prefix, number 2, and 2·(−1) − 1 = −3. 3层
                // going up gives 4 with suffix 层.
                intNum = (intNum * flag) + plusFlag;
                // Zero is skipped. Going up from B1 gives −1 + 1 = 0, which becomes 1; going down
                // from 1 gives 0, which becomes −1.
                if (intNum == 0)
                {
                    intNum = isUpward ? 1 : -1;
                }
                strRealNewNumber = intNum.ToString();
                //准备好strSuffix
                strSuffix = currentName.Substring(endIndex + 1);

                strRealPrefix = strPrefix;
                strRealSuffix = strSuffix;
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        
        //批量修改
        private void btnMultModify_Click(object sender, EventArgs e)
        {
            // Gathers the selected entries and passes them to DlgMultModify. After OK, each entry
            // is marked modified, located in the working list with IsEqual and used as the anchor
            // for recalculating its neighbours.
            List<LevelsDataSource> selectedItemList = new List<LevelsDataSource>();
            for (int i = 0; i < lvLevels.SelectedItems.Count; i++)
            {
                int index = lvLevels.SelectedItems[i].Index;
                LevelsDataSource ds = systemLevelsDatum.ElementAt(index);
                selectedItemList.Add(ds);
            }

            using (DlgMultModify form = new DlgMultModify(m_application, ref selectedItemList))
            {
                DialogResult result = form.ShowDialog();
                if (result == DialogResult.OK)
                {
                    //替换原systemLevelsDatum中相应的楼层数据,实现批量修改！
                    for (int i = 0; i < selectedItemList.Count; i++)
                    {
                        LevelsDataSource curDs = selectedItemList.ElementAt(i);
                        if (this.orignalLevelIds.Contains(curDs.LevelIDValue) && (!modifiedLevelIds.Contains(curDs.LevelIDValue)))
                        {
                            modifiedLevelIds.Add(curDs.LevelIDValue);
                        }
                        // If no entry matches, arIndex stays 0 and recalculation starts from the
                        // top row.
                        int arIndex = 0;
                        for (int idx = 0; idx < systemLevelsDatum.Count; idx++)
                        {
                            if (curDs.IsEqual(systemLevelsDatum.ElementAt(idx)))
                            {
                                arIndex = idx;
                                if (arIndex == 0)
                                {//如果如果修改的数据为值最低楼层的数据，必须修改其层高为0！
                                    curDs.LevelHeight = 0;
                                }
                                break;
                            }
                        }

                        // Type 0 keeps the heights and recomputes the rows before the entry. Type
                        // 1 recomputes the rows after it from their own heights. Any other value
                        // changes no neighbours.
                        if (form.type == 0)
                        {//按层高修改底标高
                            for (int k = arIndex - 1; k >= 0; k--)
                            {//先调整在当前层之下(底层)的楼层信息！
                                LevelsDataSource curLevelInfo = systemLevelsDatum.ElementAt(k);
                                curLevelInfo.Elevation = curDs.Elevation + curDs.LevelHeight;
                                if (this.orignalLevelIds.Contains(curLevelInfo.LevelIDValue) && (!modifiedLevelIds.Contains(curLevelInfo.LevelIDValue)))
                                {//原始的数据,做修改标记
                                    modifiedLevelIds.Add(curLevelInfo.LevelIDValue);
                                }
                                curDs = curLevelInfo;
                            }
                        }
                        else if (form.type == 1)
                        {//按底标高修改层高
                         //再调整在当前层之上的楼层信息！(这样的结果统一)
                            for (int k = arIndex + 1; k < systemLevelsDatum.Count; k++)
                            {
                                LevelsDataSource curLevelInfo = systemLevelsDatum.ElementAt(k);
                                curLevelInfo.Elevation = curDs.Elevation - curLevelInfo.LevelHeight;
                                if (this.orignalLevelIds.Contains(curLevelInfo.LevelIDValue) && (!modifiedLevelIds.Contains(curLevelInfo.LevelIDValue)))
                                {//原始的数据,做修改标记
                                    modifiedLevelIds.Add(curLevelInfo.LevelIDValue);
                                }
                                curDs = curLevelInfo;
                            }
                        }
                    }

                    //刷新楼层列表界面
                    RefreshLevelListView();
                    lvLevels.Focus();
                    // The list ends with row 0 selected and the controls in single-selection
                    // state, with the height box disabled as for row 0.
                    lvLevels.Items[0].Selected = true;
                    tbEle.Enabled = true;
                    tbHeight.Enabled = false;
                    tbName.Enabled = true;
                    cmbSymType.Enabled = true;
                    btnApply.Enabled = true;
                    btnAdd.Enabled = true;
                    btnAddDown.Enabled = true;
                    btnMultModify.Enabled = false;
                    m_MainPreviewer.Refresh();
                }
            }
        }
        //删除层
        private void btnDel_Click(object sender, EventArgs e)
        {
            // At least one row must remain, and no selected row may be the level that
            // GetCurrentViewLevel returns while a floor plan is the current view. All checks
            // finish before anything changes.
            if (lvLevels.SelectedItems.Count <= 0)
            {
                ycl.YCMessageBox.Show("请先在楼层列表中选定要删除的楼层！");
                return;
            }
            if (lvLevels.SelectedItems.Count == systemLevelsDatum.Count)
            {//至少留下一层
                ycl.YCMessageBox.Show("不允许删除唯一的楼层！");
                return;
            }

            //先检查全部选中楼层，再做改动
            for (int i = 0; i < lvLevels.SelectedItems.Count; i++)
            {
                LevelsDataSource ds = systemLevelsDatum.ElementAt(lvLevels.SelectedItems[i].Index);
                if (AssistFunc.GetCurrentViewType(m_docment) == ViewType.FloorPlan)
                {
                    if (ds.LevelIDValue == AssistFunc.GetCurrentViewLevel(m_docment).Id.IntegerValue)
                    {
                        ycl.YCMessageBox.Show("不允许删除当前打开的楼层！");
                        return;
                    }
                }
            }

            List<LevelsDataSource> removedItems = new List<LevelsDataSource>();
            int index = 0;
            for (int i = 0; i < lvLevels.SelectedItems.Count; i++)
            {
                index = lvLevels.SelectedItems[i].Index;
                LevelsDataSource ds = systemLevelsDatum.ElementAt(index);

                // Removing the entry from newCreateLevels means a level added and deleted in the
                // same session is never created.
                if (newCreateLevels.Contains(ds))// 唯一的新建楼层就是当前添加的或本次新建！
                {
                    //在newCreateLevels中移除记录
                    newCreateLevels.Remove(ds);
                }

                //调整向上的楼层的信息
                for (int k = (index - 1); k >= 0; k--)
                {
                    // Every row before the deleted one is lowered by its height, closing the gap.
                    // Example: deleting B (3000, height 3000) from A 6000, B, C 0 brings A down to
                    // 3000. C's height of 3000 then still matches the new gap between A and C.
                    LevelsDataSource curLevelInfo = systemLevelsDatum.ElementAt(k);
                    curLevelInfo.Elevation = curLevelInfo.Elevation - ds.LevelHeight;
                    if (this.orignalLevelIds.Contains(curLevelInfo.LevelIDValue) && (!modifiedLevelIds.Contains(curLevelInfo.LevelIDValue)))
                    {//原始的数据,做修改标记
                        modifiedLevelIds.Add(curLevelInfo.LevelIDValue);
                    }
                }

                removedItems.Add(ds);

                // Only levels that exist in the document are queued for deletion.
                if (this.orignalLevelIds.Contains(ds.LevelIDValue))
                {
                    deletedLevelIds.Add(ds.LevelIDValue);
                }
            }

            // Entries are removed after the loop, because the selected indices refer to the list
            // before any removal.
            foreach (LevelsDataSource ds in removedItems)
            {
                systemLevelsDatum.Remove(ds);
            }

         
            //刷新楼层列表界面
            RefreshLevelListView();

            lvLevels.Focus();
            // index is the last selected row processed. The row above it is selected, clamped to
            // the new row count.
            int newIndex = (index == 0) ? 0 : (index - 1);
            if (newIndex >= lvLevels.Items.Count)
            {
                newIndex = lvLevels.Items.Count - 1;
            }
            lvLevels.Items[newIndex].Selected = true;

            // Height editing is disabled for row 0, matching the read-only rule in
            // lvLevels_ItemSelectionChanged.
            tbHeight.Enabled = (newIndex == 0) ? false : true;
            tbEle.Enabled = true;

            tbName.Enabled = true;
            cmbSymType.Enabled = true;
            btnApply.Enabled = true;
            btnAdd.Enabled = true;
            btnAddDown.Enabled = true;
            btnMultModify.Enabled = false;
            m_MainPreviewer.Refresh();
        }

        //确定
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Closes the dialog first, then changes the document in this order: deletions,
            // modifications, creations. Deleting first frees the names of removed levels before
            // other levels are renamed or created.
            this.Close();
            using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(m_docment, "DeleteLevel"))
            {
                try
                {
                    transaction.Start();
                    // All deletions share one transaction, so a single failure rolls them all
                    // back.
                    foreach (int id in deletedLevelIds)
                    {
                        DeleteLevel(id);
                    }
                    transaction.Commit();
                }
                catch
                {
                    transaction.RollBack();
                    ycl.YCMessageBox.Show("删除楼层失败！");
                }
            }

            List<LevelsDataSource> sameIDLayerList = new List<LevelsDataSource>();
            foreach (int id in modifiedLevelIds)
            {
                LevelsDataSource ds = GetLevelInfoById(id);
                if (ds != null)
                {
                    // A failed update, such as a name still held by a level that is renamed later
                    // in this loop, is retried with the TempName prefix, so the elevation and type
                    // still apply.
                    if (!SetLevel(ds.LevelIDValue, ds.Name, ds.Elevation, ds.Type))
                    {
                        ds.Name = "TempName" + ds.Name;
                        sameIDLayerList.Add(ds);
                        SetLevel(ds.LevelIDValue, ds.Name, ds.Elevation, ds.Type);
                    }
                }
            }

            foreach(LevelsDataSource sameIDLayerDs in sameIDLayerList)
            {
                // The second pass strips the 8-character TempName prefix and sets the real name
                // once every other level has its new name. This resolves swaps, such as two levels
                // exchanging names.
                sameIDLayerDs.Name = sameIDLayerDs.Name.Remove(0, 8);
                SetLevel(sameIDLayerDs.LevelIDValue, sameIDLayerDs.Name, sameIDLayerDs.Elevation, sameIDLayerDs.Type);
            }

            foreach (LevelsDataSource ds in newCreateLevels)
            {
                // Each new entry is created in its own transaction and shows its own failure
                // message.
                CreateLevel(ds.Name, ds.Elevation, ds.Type);
            }

            {
                // The owner form is flagged as having a drawing loaded and rebinds its view data,
                // which now includes the floor plans created above.
                DWG2RevitLevelConfigForm.DrawingLoaded = true;
                var lstView = m_form.GetDocSortValidViews();
                m_form.RebindingViewInfosAndUpdateDataShow(lstView);
            }
        }
        //选中项改变
        private void lvLevels_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Runs on both selection and deselection of a row and loads that row either way. Row
            // 0's height is read-only because it is always 0.
            int index = e.ItemIndex;
            LevelsDataSource selItemInfo = systemLevelsDatum.ElementAt(index);
            RefreshLevelInfo(selItemInfo);
            if (index == 0)
            {//首楼层不能更改层高
                this.tbHeight.ReadOnly = true;
            }
            else
            {
                this.tbHeight.ReadOnly = false;
            }
            // Rebuilds the preview so the blue highlight follows the selection.
            RefreshPreviewItemArray();
            m_MainPreviewer.Refresh();
        }

        private void tbName_Leave(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Both radio buttons are hidden in the designer code; rbSetHeight starts checked, matching
        /// tbEle starting read-only.
        /// </summary>
        private void rbSetEle_CheckedChanged(object sender, EventArgs e)
        {
            this.tbEle.ReadOnly = false;
            this.tbHeight.ReadOnly = true;
        }

        private void rbSetHeight_CheckedChanged(object sender, EventArgs e)
        {
            this.tbEle.ReadOnly = true;
            this.tbHeight.ReadOnly = false;
        }

        private void tbHeight_Leave(object sender, EventArgs e)
        {
        }

        private void tbEle_Leave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Selection captured on MouseDown, so MouseUp can restore it when a click on empty space
        /// clears every row.
        /// </summary>
        private List<int> arSelectedIndex = null;
        private void lvLevels_MouseDown(object sender, MouseEventArgs e)
        {
            arSelectedIndex = new List<int>();
            if (lvLevels.SelectedItems.Count > 0)
            {
                arSelectedIndex.Clear();
                for (int i = 0; i < lvLevels.SelectedItems.Count; i++)
                {
                    int index = lvLevels.SelectedItems[i].Index;
                    arSelectedIndex.Add(index);
                }
            }
        }

        /// <summary>
        /// Editing is enabled only when one row is selected, with the height box disabled on row 0;
        /// with several rows selected, only batch modify stays available.
        /// </summary>
        private void lvLevels_MouseUp(object sender, MouseEventArgs e)
        {
            if (lvLevels.SelectedItems.Count == 0)
            {
                for (int i = 0; i < this.arSelectedIndex.Count; i++)
                {
                    int index = this.arSelectedIndex.ElementAt(i);
                    lvLevels.Items[index].Selected = true;
                }
                return;
            }
            else if (lvLevels.SelectedItems.Count == 1)
            {
                int selIdx = lvLevels.SelectedItems[0].Index;

                tbHeight.Enabled = (selIdx == 0) ? false : true;
                tbEle.Enabled = true;

                tbName.Enabled = true;
                cmbSymType.Enabled = true;
                btnApply.Enabled = true;
                btnAdd.Enabled = true;
                btnAddDown.Enabled = true;
                btnMultModify.Enabled = false;
            }
            else
            {
                tbEle.Enabled = false;
                tbHeight.Enabled = false;
                tbName.Enabled = false;
                cmbSymType.Enabled = false;
                btnApply.Enabled = false;
                btnAdd.Enabled = false;
                btnAddDown.Enabled = false;
                btnMultModify.Enabled = true;
            }
        }


        /// <summary>
        /// Releases the designer components before the base form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The four list columns match the four sub-item texts written by RefreshLevelListView.
        /// btnOK and btnCancel carry DialogResult values and serve as the Accept and Cancel
        /// buttons. HideSelection is off, so selected rows stay visible while the edit boxes have
        /// focus.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgLevelSet));
            this.lvLevels = new System.Windows.Forms.ListView();
            this.LevelName = new System.Windows.Forms.ColumnHeader();
            this.Elevation = new System.Windows.Forms.ColumnHeader();
            this.ColumnHeaderHeight = new System.Windows.Forms.ColumnHeader();
            this.SymType = new System.Windows.Forms.ColumnHeader();
            this.label1 = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbHeight = new System.Windows.Forms.TextBox();
            this.groupBox1 = new ycl.YCGroupBoxBlackSide();
            this.btnMultModify = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.cmbSymType = new System.Windows.Forms.ComboBox();
            this.tbEle = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnDel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.rbSetEle = new System.Windows.Forms.RadioButton();
            this.rbSetHeight = new System.Windows.Forms.RadioButton();
            this.btnAddDown = new System.Windows.Forms.Button();
            this.panelPreview = new System.Windows.Forms.Panel();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvLevels
            // 
            this.lvLevels.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.LevelName,
            this.Elevation,
            this.ColumnHeaderHeight,
            this.SymType});
            this.lvLevels.FullRowSelect = true;
            this.lvLevels.GridLines = true;
            this.lvLevels.HideSelection = false;
            this.lvLevels.Location = new System.Drawing.Point(12, 12);
            this.lvLevels.Name = "lvLevels";
            this.lvLevels.ShowItemToolTips = true;
            this.lvLevels.Size = new System.Drawing.Size(403, 223);
            this.lvLevels.TabIndex = 0;
            this.lvLevels.UseCompatibleStateImageBehavior = false;
            this.lvLevels.View = System.Windows.Forms.View.Details;
            this.lvLevels.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lvLevels_ItemSelectionChanged);
            this.lvLevels.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lvLevels_MouseDown);
            this.lvLevels.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lvLevels_MouseUp);
            // 
            // LevelName
            // 
            this.LevelName.Text = "层名";
            this.LevelName.Width = 103;
            // 
            // Elevation
            // 
            this.Elevation.Text = "底标高";
            this.Elevation.Width = 55;
            // 
            // ColumnHeaderHeight
            // 
            this.ColumnHeaderHeight.Text = "层高";
            this.ColumnHeaderHeight.Width = 65;
            // 
            // SymType
            // 
            this.SymType.Text = "标头样式";
            this.SymType.Width = 122;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "楼层名称";
            // 
            // tbName
            // 
            this.tbName.Location = new System.Drawing.Point(69, 20);
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(100, 21);
            this.tbName.TabIndex = 2;
            this.tbName.Leave += new System.EventHandler(this.tbName_Leave);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(175, 55);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.TabIndex = 1;
            this.label2.Text = "楼层高度";
            // 
            // tbHeight
            // 
            this.tbHeight.Location = new System.Drawing.Point(238, 51);
            this.tbHeight.Name = "tbHeight";
            this.tbHeight.Size = new System.Drawing.Size(85, 21);
            this.tbHeight.TabIndex = 2;
            this.tbHeight.Leave += new System.EventHandler(this.tbHeight_Leave);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnMultModify);
            this.groupBox1.Controls.Add(this.btnApply);
            this.groupBox1.Controls.Add(this.cmbSymType);
            this.groupBox1.Controls.Add(this.tbEle);
            this.groupBox1.Controls.Add(this.tbHeight);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.tbName);
            this.groupBox1.Location = new System.Drawing.Point(12, 241);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(403, 81);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "楼层信息";
            // 
            // btnMultModify
            // 
            this.btnMultModify.Enabled = false;
            this.btnMultModify.Location = new System.Drawing.Point(325, 20);
            this.btnMultModify.Name = "btnMultModify";
            this.btnMultModify.Size = new System.Drawing.Size(75, 23);
            this.btnMultModify.TabIndex = 8;
            this.btnMultModify.Text = "批量修改";
            this.btnMultModify.UseVisualStyleBackColor = true;
            this.btnMultModify.Click += new System.EventHandler(this.btnMultModify_Click);
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(325, 49);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 6;
            this.btnApply.Text = "应用";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // cmbSymType
            // 
            this.cmbSymType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSymType.FormattingEnabled = true;
            this.cmbSymType.Location = new System.Drawing.Point(69, 51);
            this.cmbSymType.Name = "cmbSymType";
            this.cmbSymType.Size = new System.Drawing.Size(100, 20);
            this.cmbSymType.TabIndex = 4;
            // 
            // tbEle
            // 
            this.tbEle.Location = new System.Drawing.Point(238, 20);
            this.tbEle.Name = "tbEle";
            this.tbEle.ReadOnly = true;
            this.tbEle.Size = new System.Drawing.Size(85, 21);
            this.tbEle.TabIndex = 2;
            this.tbEle.Leave += new System.EventHandler(this.tbEle_Leave);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(175, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(53, 12);
            this.label4.TabIndex = 1;
            this.label4.Text = "底 标 高";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 55);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 12);
            this.label3.TabIndex = 1;
            this.label3.Text = "标头样式";
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(12, 328);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 4;
            this.btnAdd.Text = "向上添加";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnDel
            // 
            this.btnDel.Location = new System.Drawing.Point(176, 328);
            this.btnDel.Name = "btnDel";
            this.btnDel.Size = new System.Drawing.Size(75, 23);
            this.btnDel.TabIndex = 4;
            this.btnDel.Text = "删除楼层";
            this.btnDel.UseVisualStyleBackColor = true;
            this.btnDel.Click += new System.EventHandler(this.btnDel_Click);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(258, 328);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(340, 328);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // rbSetEle
            // 
            this.rbSetEle.AutoSize = true;
            this.rbSetEle.Location = new System.Drawing.Point(58, 181);
            this.rbSetEle.Name = "rbSetEle";
            this.rbSetEle.Size = new System.Drawing.Size(59, 16);
            this.rbSetEle.TabIndex = 7;
            this.rbSetEle.Text = "设标高";
            this.rbSetEle.UseVisualStyleBackColor = true;
            this.rbSetEle.Visible = false;
            this.rbSetEle.CheckedChanged += new System.EventHandler(this.rbSetEle_CheckedChanged);
            // 
            // rbSetHeight
            // 
            this.rbSetHeight.AutoSize = true;
            this.rbSetHeight.Checked = true;
            this.rbSetHeight.Location = new System.Drawing.Point(119, 181);
            this.rbSetHeight.Name = "rbSetHeight";
            this.rbSetHeight.Size = new System.Drawing.Size(59, 16);
            this.rbSetHeight.TabIndex = 7;
            this.rbSetHeight.TabStop = true;
            this.rbSetHeight.Text = "设层高";
            this.rbSetHeight.UseVisualStyleBackColor = true;
            this.rbSetHeight.Visible = false;
            this.rbSetHeight.CheckedChanged += new System.EventHandler(this.rbSetHeight_CheckedChanged);
            // 
            // btnAddDown
            // 
            this.btnAddDown.Location = new System.Drawing.Point(94, 328);
            this.btnAddDown.Name = "btnAddDown";
            this.btnAddDown.Size = new System.Drawing.Size(75, 23);
            this.btnAddDown.TabIndex = 7;
            this.btnAddDown.Text = "向下添加";
            this.btnAddDown.UseVisualStyleBackColor = true;
            this.btnAddDown.Click += new System.EventHandler(this.btnAddDown_Click);
            // 
            // panelPreview
            // 
            this.panelPreview.Location = new System.Drawing.Point(421, 12);
            this.panelPreview.Name = "panelPreview";
            this.panelPreview.Size = new System.Drawing.Size(181, 339);
            this.panelPreview.TabIndex = 8;
            // 
            // DlgLevelSet
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(614, 363);
            this.Controls.Add(this.panelPreview);
            this.Controls.Add(this.btnAddDown);
            this.Controls.Add(this.rbSetHeight);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.rbSetEle);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnDel);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.lvLevels);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgLevelSet";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "楼层设置";
            this.Load += new System.EventHandler(this.DlgLevelSet_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Designer-created controls; throughout the handlers, the row order of lvLevels is tied to
        /// the indices of systemLevelsDatum.
        /// </summary>
        private System.Windows.Forms.ListView lvLevels;
        private System.Windows.Forms.ColumnHeader LevelName;
        private System.Windows.Forms.ColumnHeader Elevation;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbHeight;
        private ycl.YCGroupBoxBlackSide groupBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cmbSymType;
        private ColumnHeader ColumnHeaderHeight;
        private ColumnHeader SymType;
        private Button btnAdd;
        private Button btnDel;
        private Button btnOK;
        private Button btnCancel;
        private Button btnApply;
        private System.Windows.Forms.TextBox tbEle;
        private Label label4;
        private RadioButton rbSetHeight;
        private RadioButton rbSetEle;
        private Button btnAddDown;
        private Button btnMultModify;
        private Panel panelPreview;
    }

}
