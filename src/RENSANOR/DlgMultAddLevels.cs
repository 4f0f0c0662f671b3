/*
 * Gathers settings for adding a run of Revit levels and turns them into LevelsDataSource entries
 * for the caller. The constructor stores the starting elevation and direction, fills the
 * head-style combo from the document's level types, and keeps optional prefix, suffix,
 * start-number and Chinese-numbering overrides. The Load handler applies those overrides on top of
 * saved user settings. Edits to the prefix, start number or suffix, and toggling the
 * Chinese-numbering box, refresh a one-line name preview. On OK the inputs are validated, new
 * levels are appended to newLevelsDatum from highest to lowest elevation, totalH is set, and
 * DialogResult becomes OK so the caller can read both fields.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using YCRevitCode.ElementFilterUtility;

namespace RENSANOR
{
    public partial class DlgMultAddLevels : Form
    {
        #region 自定义变量

        Autodesk.Revit.UI.UIApplication m_application;
        Document m_docment;
        List<LevelsDataSource> systemLevelsDatum;
        /// <summary>
        /// Reference elevation that new levels are stacked on (type 0) or hung below (other types);
        /// btnOK_Click shifts it in place before computing elevations.
        /// </summary>
        double startEle;
        /// <summary>
        /// Direction flag: 0 builds upward from startEle, 1 builds downward with zero-skipping, and
        /// any other value builds downward without skipping zero.
        /// </summary>
        int type;
        /// <summary>
        /// Output list filled by btnOK_Click; the caller reads it after the dialog returns OK.
        /// </summary>
        public List<LevelsDataSource> newLevelsDatum;

        /// <summary>
        /// Combined height of the added levels, default height times count, e.g. 3000 × 3 = 9000.
        /// </summary>
        public double totalH;

        #endregion

        string m_StrPrefix = "";
        string m_StrSuffix = "";
        string m_StrNewNumber = "";
        bool m_IsChinese = false;

        #region 窗体方法

        public DlgMultAddLevels()
        {
            InitializeComponent();
        }

        public DlgMultAddLevels(UIApplication app, List<LevelsDataSource> srcData, double srcEle, int addType
            , string strPrefix, string strSuffix, string strNewNumber, bool isChinese)
        {
            m_application = app;
            m_docment = app.ActiveUIDocument.Document;
            systemLevelsDatum = srcData;
            startEle = srcEle;
            type = addType;
            newLevelsDatum = new List<LevelsDataSource>();
            totalH = 0;
            // Controls must exist before InitLevelType fills cmbSymType.
            InitializeComponent();
            InitLevelType();
            // Kept only until DlgMultAddLevels_Load, where a non-empty value replaces the saved
            // setting.
            m_StrPrefix = strPrefix;
            m_StrSuffix = strSuffix;
            m_StrNewNumber = strNewNumber;
            m_IsChinese = isChinese;
        }

        public bool StringIsNumber(string s)
        {
            return false;
        }

        /// <summary>
        /// 加载楼层标高类型
        /// </summary>
        public void InitLevelType()
        {
            // 获取楼层标高类型
            IList<Element> levelTypes = ElementFilter.FindSpecialElements(m_docment, typeof(LevelType), BuiltInCategory.OST_Levels);
            foreach (Element ele in levelTypes)
            {
                LevelType levelType = ele as LevelType;
                string nameOfType = levelType.Name;
                // Only these three head styles are offered; any other level type name is ignored.
                if (nameOfType == "上标头" || nameOfType == "下标头" || nameOfType == "正负零标高")
                {
                    // Several level types can share a name, so duplicates are skipped to keep the
                    // list distinct.
                    if (!cmbSymType.Items.Contains(nameOfType))
                    {
                        cmbSymType.Items.Add(nameOfType);
                    }
                }
            }
            // With no matching type the combo stays empty and its Text is empty, which later flows
            // into each new level's Type.
            if (cmbSymType.Items.Count > 0)
            {
                cmbSymType.SelectedIndex = 0;
            }
        }

        #endregion

        private void btnOK_Click(object sender, EventArgs e)
        {
            int startNum = 0;
            // An empty start number is allowed and means a single unnumbered level named prefix +
            // suffix.
            if (tbStartNum.Text != "")
            {
                if (int.TryParse(tbStartNum.Text, out startNum) == false)
                {
                    YCLIB.Controls.YCMessageBox.Show("起始编号只能是整数！");
                    tbStartNum.Focus();
                    return;
                }
            }


            if (Assist.StringUtil.IsPositiveReal(tbDefaultH.Text) == false)
            {
                YCLIB.Controls.YCMessageBox.Show("楼层高度只能是正实数！");
                tbDefaultH.Focus();
            }
            else if (Assist.StringUtil.IsPositiveInteger(tbSameNum.Text) == false)
            {
                YCLIB.Controls.YCMessageBox.Show("楼层数量只能为正整数！");
                tbSameNum.Focus();
            }
            else if (tbSameNum.Text == "" || tbDefaultH.Text == "")
            {
                YCLIB.Controls.YCMessageBox.Show("楼层数量、默认层高不能为空");
            }
            else
            {
                if (tbStartNum.Text == "")
                {
                    int sameNum = Convert.ToInt32(tbSameNum.Text);
                    // Without a number, names would all be identical, so only a count of 1 is
                    // accepted.
                    if (sameNum != 1)
                    {
                        YCLIB.Controls.YCMessageBox.Show("起始编号为空时只能有一个相同楼层！");
                        return;
                    }
                    LevelsDataSource lds = new LevelsDataSource()
                    {
                        Name = tbBefore.Text + tbAfter.Text,
                        Elevation = type == 0 ? startEle + Convert.ToDouble(tbDefaultH.Text) : startEle - Convert.ToDouble(tbDefaultH.Text),
                        LevelHeight = Convert.ToDouble(tbDefaultH.Text),
                        Type = cmbSymType.Text,//没有可选的标头样式时为空，新楼层取默认样式
                    };
                    newLevelsDatum.Add(lds);
                }
                else
                {
                    // bSkipZero is true when the numbered run would cross zero; numbering then
                    // jumps from 1 to -1 so no level is numbered 0.
                    bool bSkipZero;
                    if (type == 0)
                    {
                        // Upward: start -2 with count 3 gives -2 + 3 = 1 > 0, so the run crosses
                        // zero.
                        bSkipZero = Convert.ToInt32(tbStartNum.Text) < 0 && Convert.ToInt32(tbSameNum.Text) + Convert.ToInt32(tbStartNum.Text) > 0;
                    }
                    else if (type == 1)
                    {
                        // Downward: start 2 with count 3 gives 3 - 2 = 1 > 0, so the run crosses
                        // zero.
                        bSkipZero = Convert.ToInt32(tbStartNum.Text) > 0 && Convert.ToInt32(tbSameNum.Text) - Convert.ToInt32(tbStartNum.Text) > 0;
                    }
                    else
                    {
                        bSkipZero = false;
                    }
                    
                    // 相同楼层数量
                    int sameNum = Convert.ToInt32(tbSameNum.Text);

                    // 当前编号
                    int crtLevelsNumber = type == 0 ? Convert.ToInt32(tbStartNum.Text) + sameNum - 1 : Convert.ToInt32(tbStartNum.Text);
                    // 从 1层--》2层编号会跳过0层，需要进行处理，并且编号为0不显示
                    if (bSkipZero && type == 0)
                    {
                        // Skipping zero frees one slot, so the top number moves up: 0 becomes 1.
                        crtLevelsNumber++;
                    }
                    if (type == 0)
                    {
                        // Moves startEle to the topmost new level, e.g. 0 + 3000 × 3 = 9000, so
                        // the loop can subtract one height per level.
                        startEle += Convert.ToDouble(tbDefaultH.Text) * sameNum;
                    }
                    else
                    {
                        // Downward, the first new level sits one height below the reference.
                        startEle -= Convert.ToDouble(tbDefaultH.Text);
                    }

                    int numberIndex = crtLevelsNumber;
                    for (int i_level = 0; i_level < sameNum; i_level++)
                    {
                        LevelsDataSource lds = new LevelsDataSource();
                        if (bSkipZero)
                        {
                            // Continuing the upward example with crtLevelsNumber 1: i=0 gives 1,
                            // i=1 gives 0 then -1, i=2 gives -1 then -2. Downward from 2 gives 2,
                            // 1, then -1.
                            numberIndex = crtLevelsNumber - i_level;
                            if (numberIndex <= 0)
                            {
                                numberIndex--;
                            }
                        }
                        else
                        {
                            numberIndex = crtLevelsNumber - i_level;
                        }
                        string strNumber;
                        if (cbIndexUseCN.Checked)
                        {
                            // The Chinese conversion receives the signed number as text;
                            // ChangeUndergroundLevelName then rewrites any "负" it produces.
                            strNumber = ArabicNumeralsConvertChineseDigitalKit.NumToChn(numberIndex.ToString());
                        }
                        else
                        {
                            strNumber = numberIndex.ToString();
                        }
                        lds.Name = tbBefore.Text + ChangeUndergroundLevelName(strNumber) + tbAfter.Text;
                        // Elevations fall by one default height per step, e.g. 9000, 6000, 3000
                        // for the upward example.
                        lds.Elevation = startEle - Convert.ToDouble(tbDefaultH.Text) * i_level;
                        lds.LevelHeight = Convert.ToDouble(tbDefaultH.Text);
                        lds.Type = cmbSymType.Text;
                        newLevelsDatum.Add(lds);
                    }
                }
                // totalH is assigned on both branches, so the caller gets it even for a single
                // unnumbered level.
                totalH = Convert.ToDouble(tbDefaultH.Text) * Convert.ToDouble(tbSameNum.Text);

                // Setting DialogResult on a modally shown form closes it; the validation branches
                // above leave it unset, so the dialog stays open.
                DialogResult = System.Windows.Forms.DialogResult.OK;
            }
        }

        private void DlgMultAddLevels_Load(object sender, EventArgs e)
        {
            // Each field starts from the saved setting and is overridden only by a non-empty value
            // passed to the constructor.
            tbBefore.Text = Properties.Settings.Default.NLBefore;
            if(0 != m_StrPrefix.CompareTo(""))
            {
                tbBefore.Text = m_StrPrefix;
            }
            tbStartNum.Text = Properties.Settings.Default.NLStartNum.ToString();
            if (0 != m_StrNewNumber.CompareTo(""))
            {
                tbStartNum.Text = m_StrNewNumber;
            }
            tbAfter.Text = Properties.Settings.Default.NLAfter;
            if (0 != m_StrSuffix.CompareTo(""))
            {
                tbAfter.Text = m_StrSuffix;
            }
            tbSameNum.Text = Properties.Settings.Default.NLSameNum.ToString();
            tbDefaultH.Text = Properties.Settings.Default.NLHeight.ToString();
            // The saved index is applied only if the combo has that many items; otherwise the
            // first item chosen in InitLevelType remains.
            if (Properties.Settings.Default.NLSymType < cmbSymType.Items.Count)
            {
                cmbSymType.SelectedIndex = Properties.Settings.Default.NLSymType;
            }
            if (m_IsChinese)
            {
                cbIndexUseCN.Checked = true;
            }
            // Setting Text raises TextChanged only when the value differs, so the preview is
            // refreshed explicitly here.
            UpdatePreviewItem();
        }

        #region 编辑框敲击事件

        private void tbStartNum_Leave(object sender, EventArgs e)
        {
        }

        private void tbDefaultH_Leave(object sender, EventArgs e)
        {
        }

        private void tbSameNum_Leave(object sender, EventArgs e)
        {
        }
        #endregion

        private void tbBefore_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewItem();
        }

        private void tbStartNum_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewItem();
        }

        private void tbAfter_TextChanged(object sender, EventArgs e)
        {
            UpdatePreviewItem();
        }

        private void cbIndexUseCN_CheckedChanged(object sender, EventArgs e)
        {
            UpdatePreviewItem();
        }

        #region 点选文本框全选
        private void tbBefore_Enter(object sender, EventArgs e)
        {
            tbBefore.SelectAll();
        }

        private void tbStartNum_Enter(object sender, EventArgs e)
        {
            tbStartNum.SelectAll();
        }

        private void tbAfter_Enter(object sender, EventArgs e)
        {
            tbAfter.SelectAll();
        }

        private void tbDefaultH_Enter(object sender, EventArgs e)
        {
            tbDefaultH.SelectAll();
        }

        private void tbSameNum_Enter(object sender, EventArgs e)
        {
            tbSameNum.SelectAll();
        }

        /// <summary>
        /// Click re-selects because a mouse click after Enter moves the caret and would clear the
        /// selection made there.
        /// </summary>
        private void tbBefore_Click(object sender, EventArgs e)
        {
            tbBefore.SelectAll();
        }

        private void tbStartNum_Click(object sender, EventArgs e)
        {
            tbStartNum.SelectAll();
        }

        private void tbAfter_Click(object sender, EventArgs e)
        {
            tbAfter.SelectAll();
        }

        private void tbDefaultH_Click(object sender, EventArgs e)
        {
            tbDefaultH.SelectAll();
        }

        private void tbSameNum_Click(object sender, EventArgs e)
        {
            tbSameNum.SelectAll();
        }
        #endregion

        /// <summary>
        /// The preview shows only the start number's name, not every level in the run.
        /// </summary>
        private void UpdatePreviewItem()
        {
            try
            {
                string strNumber = tbStartNum.Text;
                if (cbIndexUseCN.Checked)
                {
                    strNumber = ArabicNumeralsConvertChineseDigitalKit.NumToChn(tbStartNum.Text);
                }
                strNumber = ChangeUndergroundLevelName(strNumber);
                lblPreview.Text = "层名预览：" + tbBefore.Text + strNumber + tbAfter.Text;
            }
            catch
            {
                // If building the preview throws, the number part falls back to "零".
                lblPreview.Text = "层名预览：" + tbBefore.Text + "零" + tbAfter.Text;
            }
        }

        /// <summary>
        /// 将地下层编号中的“负”替换为“地下”，“-”替换为“B”
        /// </summary>
        /// <returns></returns>
        string ChangeUndergroundLevelName(string oldName)
        {
            // For example "-1" becomes "B1", and "负一" becomes "地下一".
            string strNewName = oldName.Replace("负", "地下");
            strNewName = strNewName.Replace("-", "B");
            return strNewName;
        }
    }
}
