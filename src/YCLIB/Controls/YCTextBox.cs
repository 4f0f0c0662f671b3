using System.Windows.Forms;

namespace YCLIB.Controls
{
    /// <summary>
    /// 数字类型：整数或实数
    /// </summary>
    public enum NumberType
    {
        /// <summary>
        /// 整数，不允许输入小数点
        /// </summary>
        Int,
        /// <summary>
        /// 实数，允许输入一个小数点
        /// </summary>
        Double
    }

    /// <summary>
    /// 输入内容：只能输入数字或任意字符
    /// </summary>
    public enum InputSelection
    {
        /// <summary>
        /// 只能输入数字
        /// </summary>
        Number,
        /// <summary>
        /// 任意字符
        /// </summary>
        All
    }

    /// <summary>
    /// 数字的符号：正负均可、只能为正、只能为负
    /// </summary>
    public enum SymbolSelect
    {
        /// <summary>
        /// 正负均可
        /// </summary>
        All,
        /// <summary>
        /// 只能为正，不能输入负号
        /// </summary>
        Positive,
        /// <summary>
        /// 只能为负，不能输入正号
        /// </summary>
        Negative
    }

    /// <summary>
    /// 按设定限制键盘输入的文本框
    /// </summary>
    public class YCTextBox : TextBox
    {
        /// <summary>
        /// 有效位数（保留设定值）
        /// </summary>
        public int Efficacious { get; set; } = -1;

        /// <summary>
        /// 是否允许为空（保留设定值）
        /// </summary>
        public bool IsEmpty { get; set; } = false;

        /// <summary>
        /// 是否允许输入负号
        /// </summary>
        public bool IsInputMinus { get; set; } = false;

        /// <summary>
        /// 是否允许输入正号
        /// </summary>
        public bool IsInputPlus { get; set; } = false;

        /// <summary>
        /// 整数或实数
        /// </summary>
        public NumberType IsInt { get; set; } = NumberType.Double;

        /// <summary>
        /// 只能输入数字或任意字符
        /// </summary>
        public InputSelection IsNumber { get; set; } = InputSelection.All;

        /// <summary>
        /// 数字的符号
        /// </summary>
        public SymbolSelect IsPositive { get; set; } = SymbolSelect.All;

        /// <summary>
        /// 是否记录输入（保留设定值）
        /// </summary>
        public bool IsRecord { get; set; } = false;

        /// <summary>
        /// 是否去掉末尾的零（保留设定值）
        /// </summary>
        public bool IsRemoveZero { get; set; } = false;

        /// <summary>
        /// 前缀（保留设定值）
        /// </summary>
        public string Prefix { get; set; } = "";

        /// <summary>
        /// 按键过滤：数字，非整数时一个小数点，允许时开头一个正负号
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (IsNumber != InputSelection.Number || char.IsControl(e.KeyChar))
            {
                return;
            }

            // 去掉选中部分后，光标前后的文字
            string strBefore = Text.Substring(0, SelectionStart);
            string strAfter = Text.Substring(SelectionStart + SelectionLength);
            string strRest = strBefore + strAfter;
            bool bSignAhead = strAfter.Length > 0 && strBefore.Length == 0 && (strAfter[0] == '-' || strAfter[0] == '+');

            char ch = e.KeyChar;
            if (ch >= '0' && ch <= '9')
            {
                // 数字不能放在正负号之前
                e.Handled = bSignAhead;
            }
            else if (ch == '.')
            {
                e.Handled = IsInt == NumberType.Int || strRest.Contains(".") || bSignAhead;
            }
            else if (ch == '-')
            {
                e.Handled = !IsInputMinus || IsPositive == SymbolSelect.Positive || strBefore.Length > 0 || bSignAhead;
            }
            else if (ch == '+')
            {
                e.Handled = !IsInputPlus || IsPositive == SymbolSelect.Negative || strBefore.Length > 0 || bSignAhead;
            }
            else
            {
                e.Handled = true;
            }
        }
    }
}
