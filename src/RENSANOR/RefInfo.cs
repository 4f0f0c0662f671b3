/*
 * Groups a reference's position and direction angles, two distances, a special-character-ending
 * flag and a depth, all set through the constructor but still writable afterwards.
 */
namespace RENSANOR
{
    class RefInfo
    {
        public double PosAngle { get; set; } = 0;
        public double DirAngle { get; set; } = 0;
        public double PosDis { get; set; } = 0;
        // 忽略参照图正反问题，CenterDis始终为正值
        public double CenterDis { get; set; } = 0;
        public bool EndWithSpecialChar { get; set; } = false;
        public int Depth { get; set; } = 0;
        /// <summary>
        /// Arguments map one-to-one onto the properties in declaration order.
        /// </summary>
        public RefInfo(double dPosAngle, double dDirAngle, double dPosDis ,double dCenterDis, bool bEndWithSpecialChar, int nDepth)
        {
            PosAngle = dPosAngle;
            DirAngle = dDirAngle;
            PosDis = dPosDis;
            CenterDis = dCenterDis;
            EndWithSpecialChar = bEndWithSpecialChar;
            Depth = nDepth;
        }
    }
}
