/*
 * Edits a batch of selected levels in place: every LevelsDataSource in the given list gets the
 * same storey height, or the same base elevation, plus the same level head style. The dialog
 * writes straight into the caller's objects, so the caller reads the changes from its own list and
 * from the public type field once ShowDialog returns OK. On cancel or invalid input nothing is
 * written.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using ycl = YCLIB.Controls;
namespace RENSANOR
{
    /// <summary>
    /// 批量修改选中楼层：统一层高或统一底标高，以及标头样式
    /// </summary>
    public class DlgMultModify : System.Windows.Forms.Form
    {
        private Document m_docment;

        //选中的楼层数据，直接修改其中的对象
        private List<LevelsDataSource> m_lstItems;

        /// <summary>
        /// 修改方式：0 按层高，1 按底标高
        /// </summary>
        public int type = 0;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The caller's list is kept by reference, not copied, so the edits made in btnOK_Click are
        /// seen by the caller. The first item only fills in the starting text. An empty list leaves
        /// the boxes blank, and OK then changes nothing.
        /// </summary>
        public DlgMultModify(UIApplication app, ref List<LevelsDataSource> items)
        {
            m_docment = app.ActiveUIDocument.Document;
            m_lstItems = items;

            // This must run before InitLevelType and before the prefill below, because the
            // controls are created here.
            InitializeComponent();

            InitLevelType();

            //以第一个选中楼层的数据作为初始值
            if (m_lstItems.Count > 0)
            {
                LevelsDataSource ds = m_lstItems[0];
                tbHeight.Text = ds.LevelHeight.ToString();
                tbEle.Text = ds.Elevation.ToString();
                // The item's style is selected only if it is one of the three names offered.
                // Otherwise the first offered style, chosen by InitLevelType, stays selected.
                if (cmbSymType.Items.Contains(ds.Type))
                {
                    cmbSymType.SelectedItem = ds.Type;
                }
            }
        }

        /// <summary>
        /// 添加层样式"上标头"、"下标头"、"正负零标高"
        /// </summary>
        public void InitLevelType()
        {
            // Only types named exactly 上标头, 下标头 or 正负零标高 are listed. A name that appears more than
            // once is added only once.
            IList<Element> levelTypes = YCRevitCode.ElementFilterUtility.ElementFilter.FindSpecialElements(m_docment, typeof(LevelType), BuiltInCategory.OST_Levels);
            foreach (Element ele in levelTypes)
            {
                LevelType level = ele as LevelType;
                string s = level.Name;
                if (s == "上标头" || s == "下标头" || s == "正负零标高")
                {
                    if (!cmbSymType.Items.Contains(s))
                    {
                        cmbSymType.Items.Add(s);
                    }
                }
            }
            if (cmbSymType.Items.Count > 0)
                cmbSymType.SelectedIndex = 0;
        }

        //修改方式切换：按层高时只能输入层高，按底标高时只能输入底标高
        private void rbType_CheckedChanged(object sender, EventArgs e)
        {
            // Both radio buttons share this handler, so exactly one text box is enabled at a time.
            this.tbHeight.Enabled = rbHeight.Checked;
            this.tbEle.Enabled = rbEle.Checked;
        }

        //确定
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (rbHeight.Checked)
            {
                // Height must match the digits-and-dot pattern and be greater than zero. For
                // example, "3.5" and ".5" pass, while "0", "-3" and "1e3" fail.
                if (!Assist.StringUtil.IsPositiveReal(tbHeight.Text))
                {
                    ycl.YCMessageBox.Show("楼层高度只能是正实数！");
                    tbHeight.Focus();
                    return;
                }
                type = 0;
                double height = Convert.ToDouble(tbHeight.Text);
                foreach (LevelsDataSource ds in m_lstItems)
                {
                    ds.LevelHeight = height;
                }
            }
            else
            {
                double elevation;
                // Unlike height, any value that Double.TryParse accepts is allowed here, including
                // negatives such as "-0.45".
                if (!Double.TryParse(tbEle.Text, out elevation))
                {
                    ycl.YCMessageBox.Show("底标高只能为实数！");
                    tbEle.Focus();
                    return;
                }
                type = 1;
                foreach (LevelsDataSource ds in m_lstItems)
                {
                    ds.Elevation = elevation;
                }
            }

            foreach (LevelsDataSource ds in m_lstItems)
            {
                //没有可选的标头样式时保留原样式
                if (cmbSymType.SelectedItem != null)
                {
                    ds.Type = cmbSymType.SelectedItem.ToString();
                }
            }
            // Setting DialogResult closes the modal dialog. The invalid-input branches above
            // return without setting it, so the dialog stays open for correction.
            this.DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 界面布局

        private void InitializeComponent()
        {
            this.rbHeight = new System.Windows.Forms.RadioButton();
            this.rbEle = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.tbHeight = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tbEle = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cmbSymType = new System.Windows.Forms.ComboBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // rbHeight
            // 
            this.rbHeight.AutoSize = true;
            this.rbHeight.Checked = true;
            this.rbHeight.Location = new System.Drawing.Point(14, 12);
            this.rbHeight.Name = "rbHeight";
            this.rbHeight.Size = new System.Drawing.Size(59, 16);
            this.rbHeight.TabIndex = 0;
            this.rbHeight.TabStop = true;
            this.rbHeight.Text = "按层高";
            this.rbHeight.UseVisualStyleBackColor = true;
            this.rbHeight.CheckedChanged += new System.EventHandler(this.rbType_CheckedChanged);
            // 
            // rbEle
            // 
            this.rbEle.AutoSize = true;
            this.rbEle.Location = new System.Drawing.Point(99, 12);
            this.rbEle.Name = "rbEle";
            this.rbEle.Size = new System.Drawing.Size(71, 16);
            this.rbEle.TabIndex = 1;
            this.rbEle.Text = "按底标高";
            this.rbEle.UseVisualStyleBackColor = true;
            this.rbEle.CheckedChanged += new System.EventHandler(this.rbType_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 42);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.Text = "楼层高度";
            // 
            // tbHeight
            // 
            this.tbHeight.Location = new System.Drawing.Point(75, 38);
            this.tbHeight.Name = "tbHeight";
            this.tbHeight.Size = new System.Drawing.Size(100, 21);
            this.tbHeight.TabIndex = 2;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 69);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(53, 12);
            this.label4.Text = "底 标 高";
            // 
            // tbEle
            // 
            this.tbEle.Enabled = false;
            this.tbEle.Location = new System.Drawing.Point(75, 65);
            this.tbEle.Name = "tbEle";
            this.tbEle.Size = new System.Drawing.Size(100, 21);
            this.tbEle.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 96);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 12);
            this.label3.Text = "标头样式";
            // 
            // cmbSymType
            // 
            this.cmbSymType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSymType.FormattingEnabled = true;
            this.cmbSymType.Location = new System.Drawing.Point(75, 92);
            this.cmbSymType.Name = "cmbSymType";
            this.cmbSymType.Size = new System.Drawing.Size(100, 20);
            this.cmbSymType.TabIndex = 4;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(14, 124);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(79, 23);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(99, 124);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(79, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // DlgMultModify
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(190, 157);
            this.Controls.Add(this.rbHeight);
            this.Controls.Add(this.rbEle);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbHeight);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.tbEle);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cmbSymType);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgMultModify";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "批量修改";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.RadioButton rbHeight;
        private System.Windows.Forms.RadioButton rbEle;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbHeight;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbEle;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cmbSymType;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
