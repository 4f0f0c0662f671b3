namespace RENSANOR
{
    partial class DlgMultAddLevels
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgMultAddLevels));
            this.btnOK = new System.Windows.Forms.Button();
            this.cmbSymType = new System.Windows.Forms.ComboBox();
            this.tbAfter = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.tbBefore = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.tbDefaultH = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tbSameNum = new System.Windows.Forms.TextBox();
            this.lblPreview = new System.Windows.Forms.Label();
            this.cbIndexUseCN = new System.Windows.Forms.CheckBox();
            this.tbStartNum = new YCLIB.Controls.YCTextBox();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(14, 220);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(79, 23);
            this.btnOK.TabIndex = 8;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // cmbSymType
            // 
            this.cmbSymType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSymType.FormattingEnabled = true;
            this.cmbSymType.Location = new System.Drawing.Point(75, 144);
            this.cmbSymType.Name = "cmbSymType";
            this.cmbSymType.Size = new System.Drawing.Size(100, 20);
            this.cmbSymType.TabIndex = 6;
            // 
            // tbAfter
            // 
            this.tbAfter.Location = new System.Drawing.Point(75, 63);
            this.tbAfter.Name = "tbAfter";
            this.tbAfter.Size = new System.Drawing.Size(100, 21);
            this.tbAfter.TabIndex = 3;
            this.tbAfter.Click += new System.EventHandler(this.tbAfter_Click);
            this.tbAfter.TextChanged += new System.EventHandler(this.tbAfter_TextChanged);
            this.tbAfter.Enter += new System.EventHandler(this.tbAfter_Enter);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 12);
            this.label1.TabIndex = 8;
            this.label1.Text = "楼层前缀";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 148);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 12);
            this.label3.TabIndex = 6;
            this.label3.Text = "标头样式";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(99, 220);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(79, 23);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 67);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.TabIndex = 7;
            this.label2.Text = "楼层后缀";
            // 
            // tbBefore
            // 
            this.tbBefore.Location = new System.Drawing.Point(75, 9);
            this.tbBefore.Name = "tbBefore";
            this.tbBefore.Size = new System.Drawing.Size(100, 21);
            this.tbBefore.TabIndex = 1;
            this.tbBefore.Text = "楼层";
            this.tbBefore.Click += new System.EventHandler(this.tbBefore_Click);
            this.tbBefore.TextChanged += new System.EventHandler(this.tbBefore_TextChanged);
            this.tbBefore.Enter += new System.EventHandler(this.tbBefore_Enter);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 40);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(53, 12);
            this.label4.TabIndex = 8;
            this.label4.Text = "起始编号";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 93);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 12);
            this.label5.TabIndex = 7;
            this.label5.Text = "默认层高";
            // 
            // tbDefaultH
            // 
            this.tbDefaultH.Location = new System.Drawing.Point(75, 89);
            this.tbDefaultH.Name = "tbDefaultH";
            this.tbDefaultH.Size = new System.Drawing.Size(100, 21);
            this.tbDefaultH.TabIndex = 4;
            this.tbDefaultH.Text = "3000";
            this.tbDefaultH.Click += new System.EventHandler(this.tbDefaultH_Click);
            this.tbDefaultH.Enter += new System.EventHandler(this.tbDefaultH_Enter);
            this.tbDefaultH.Leave += new System.EventHandler(this.tbDefaultH_Leave);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 120);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(53, 12);
            this.label6.TabIndex = 7;
            this.label6.Text = "楼层数量";
            // 
            // tbSameNum
            // 
            this.tbSameNum.Location = new System.Drawing.Point(75, 116);
            this.tbSameNum.Name = "tbSameNum";
            this.tbSameNum.Size = new System.Drawing.Size(100, 21);
            this.tbSameNum.TabIndex = 5;
            this.tbSameNum.Text = "3";
            this.tbSameNum.Click += new System.EventHandler(this.tbSameNum_Click);
            this.tbSameNum.Enter += new System.EventHandler(this.tbSameNum_Enter);
            this.tbSameNum.Leave += new System.EventHandler(this.tbSameNum_Leave);
            // 
            // lblPreview
            // 
            this.lblPreview.AutoSize = true;
            this.lblPreview.Location = new System.Drawing.Point(12, 174);
            this.lblPreview.Name = "lblPreview";
            this.lblPreview.Size = new System.Drawing.Size(65, 12);
            this.lblPreview.TabIndex = 6;
            this.lblPreview.Text = "层名预览：";
            // 
            // cbIndexUseCN
            // 
            this.cbIndexUseCN.AutoSize = true;
            this.cbIndexUseCN.Location = new System.Drawing.Point(14, 196);
            this.cbIndexUseCN.Name = "cbIndexUseCN";
            this.cbIndexUseCN.Size = new System.Drawing.Size(84, 16);
            this.cbIndexUseCN.TabIndex = 7;
            this.cbIndexUseCN.Text = "用中文编号";
            this.cbIndexUseCN.UseVisualStyleBackColor = true;
            this.cbIndexUseCN.CheckedChanged += new System.EventHandler(this.cbIndexUseCN_CheckedChanged);
            // 
            // tbStartNum
            // 
            this.tbStartNum.Efficacious = -1;
            this.tbStartNum.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.tbStartNum.IsEmpty = false;
            this.tbStartNum.IsInputMinus = true;
            this.tbStartNum.IsInputPlus = false;
            this.tbStartNum.IsInt = YCLIB.Controls.NumberType.Int;
            this.tbStartNum.IsNumber = YCLIB.Controls.InputSelection.Number;
            this.tbStartNum.IsPositive = YCLIB.Controls.SymbolSelect.All;
            this.tbStartNum.IsRecord = false;
            this.tbStartNum.IsRemoveZero = false;
            this.tbStartNum.Location = new System.Drawing.Point(75, 36);
            this.tbStartNum.Name = "tbStartNum";
            this.tbStartNum.Prefix = "";
            this.tbStartNum.Size = new System.Drawing.Size(100, 21);
            this.tbStartNum.TabIndex = 2;
            this.tbStartNum.Text = "1";
            this.tbStartNum.Click += new System.EventHandler(this.tbStartNum_Click);
            this.tbStartNum.TextChanged += new System.EventHandler(this.tbStartNum_TextChanged);
            this.tbStartNum.Enter += new System.EventHandler(this.tbStartNum_Enter);
            this.tbStartNum.Leave += new System.EventHandler(this.tbStartNum_Leave);
            // 
            // DlgMultAddLevels
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(190, 249);
            this.Controls.Add(this.cbIndexUseCN);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.cmbSymType);
            this.Controls.Add(this.tbSameNum);
            this.Controls.Add(this.tbDefaultH);
            this.Controls.Add(this.tbAfter);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.lblPreview);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbStartNum);
            this.Controls.Add(this.tbBefore);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgMultAddLevels";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "添加楼层设置";
            this.Load += new System.EventHandler(this.DlgMultAddLevels_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.ComboBox cmbSymType;
        private System.Windows.Forms.TextBox tbAfter;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbBefore;
        private YCLIB.Controls.YCTextBox tbStartNum;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox tbDefaultH;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox tbSameNum;
        private System.Windows.Forms.Label lblPreview;
        private System.Windows.Forms.CheckBox cbIndexUseCN;
    }
}
