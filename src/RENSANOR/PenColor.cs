using System.Windows.Forms;

using Teigha;
using Teigha.TD;

namespace RENSANOR
{
    public enum PenColor : uint
    {
        /// <summary>
        /// 红色
        /// </summary>
        PC_Red = 0u,
        /// <summary>
        /// 蓝色
        /// </summary>
        PC_Blue,
        /// <summary>
        /// 绿色
        /// </summary>
        PC_Green,
        /// <summary>
        /// 白色
        /// </summary>
        PC_White,
        /// <summary>
        /// 灰色
        /// </summary>
        PC_Gray,
        /// <summary>
        /// 黄色
        /// </summary>
        PC_Yellow,
        /// <summary>
        /// 黑色
        /// </summary>
        PC_Black
    }
}
