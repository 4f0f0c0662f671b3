using Autodesk.Revit.DB;

namespace RENSANOR
{
    /// <summary>
    /// 预览中要写的一段文字
    /// </summary>
    public class TextNoteInfo
    {
        /// <summary>
        /// 水平对齐方式
        /// </summary>
        public enum AlignHType
        {
            AHT_Left,
            AHT_Center
        }

        /// <summary>
        /// 垂直对齐方式
        /// </summary>
        public enum AlignVType
        {
            AVT_Top,
            AVT_Middle,
            AVT_Bottom
        }

        /// <summary>
        /// 文字内容
        /// </summary>
        public string m_Text;

        /// <summary>
        /// 颜色
        /// </summary>
        public PenColor m_Color;

        /// <summary>
        /// 字高
        /// </summary>
        public double m_Height;

        /// <summary>
        /// 位置（对齐点）
        /// </summary>
        public XYZ m_Position;

        /// <summary>
        /// 外框宽度
        /// </summary>
        public double m_BoundingBoxWidth;

        /// <summary>
        /// 外框高度
        /// </summary>
        public double m_BoundingBoxHeight;

        /// <summary>
        /// 旋转角度（弧度）
        /// </summary>
        public double m_Angle = 0;

        /// <summary>
        /// 水平对齐方式
        /// </summary>
        public AlignHType m_AlignH = AlignHType.AHT_Left;

        /// <summary>
        /// 垂直对齐方式
        /// </summary>
        public AlignVType m_AlignV = AlignVType.AVT_Bottom;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="strText">文字内容</param>
        /// <param name="color">颜色</param>
        /// <param name="dTextHeight">字高</param>
        /// <param name="ptPosition">位置</param>
        /// <param name="dBoundingBoxWidth">外框宽度</param>
        /// <param name="dBoundingBoxHeight">外框高度</param>
        public TextNoteInfo(string strText, PenColor color, double dTextHeight, XYZ ptPosition, double dBoundingBoxWidth, double dBoundingBoxHeight)
        {
            m_Text = strText;
            m_Color = color;
            m_Height = dTextHeight;
            m_Position = ptPosition;
            m_BoundingBoxWidth = dBoundingBoxWidth;
            m_BoundingBoxHeight = dBoundingBoxHeight;
        }
    }
}
