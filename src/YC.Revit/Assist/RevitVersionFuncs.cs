using Autodesk.Revit.DB;

namespace YC.Revit.Assist
{
    /// <summary>
    /// 不同Revit版本间有差异的接口
    /// </summary>
    public static class RevitVersionFuncs
    {
        /// <summary>
        /// 创建平移变换
        /// </summary>
        /// <param name="vector">平移向量</param>
        /// <returns></returns>
        public static Transform CreateTranslation(XYZ vector)
        {
            return Transform.CreateTranslation(vector);
        }
    }
}
