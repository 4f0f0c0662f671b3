/*
 * Captures geometry for one single-line or multiline text entity as it appears after a transform
 * matrix: insertion point, four transformed corner points, size, center, axis-aligned extents and
 * orientation. Each constructor fills the corners and center its own way, then calls GetBounding,
 * GetFontRotation and GetActualRotation in that order; the last needs all four corners. ItemName
 * exposes the text content for fuzzy search.
 */
using System;
using Teigha.TD;
using Teigha.Core;
using YCCodeBase.StringUtility.FuzzySearchSuite;

namespace RENSANOR
{
    class TextInfo : ISearchItem
    {
        public OdDbEntity Text { get; } = null;
        public int Depth { get; } = 0;
        public OdGePoint3d Positon { get; } = null;
        public OdGeExtents3d Bounding { get; } = new OdGeExtents3d();
        public OdGePoint3d Center { get; } = null;

        // 包围盒中心点
        public OdGePoint3d BoundingCenter { get; private set; } = null;
        // 最小矩形OBB 
        public OdGePoint3dArray ActualBoungding { get; } = new OdGePoint3dArray();
        // 文字中心 与 最近外轮廓线的最近距离
        public double CenterDisToFrame { get; set; } = System.Double.MaxValue;
        /// <summary>
        /// Single-line text returns its string directly; multiline text is exploded, and the
        /// strings of pieces that cast to single-line text are joined with no separator. A null
        /// entity or any other type gives an empty string.
        /// </summary>
        public string ItemName
        {
            get
            {
                if (Text == null)
                    return string.Empty;
                if (Text is OdDbText)
                {
                    var dbText = Text as OdDbText;
                    return dbText.textString();
                }
                else if (Text is OdDbMText)
                {
                    string strItem = string.Empty;
                    OdDbMText dbMText = Text as OdDbMText;
                    try
                    {
                        OdRxObjectPtrArray ods = new OdRxObjectPtrArray();
                        dbMText.explodeGeometry(ods);
                        foreach (var obj in ods)
                        {
                            OdDbText objText = OdDbText.cast(obj);
                            // 炸开后不是单行文字的部分跳过
                            if (objText != null)
                                strItem += objText.textString();
                        }
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Trace.Assert(true, e.Message);
                    }
                    return strItem;
                }
                else
                    return string.Empty;
            }
        }
        // 角度：弧度制
        // 实体朝向
        public double ActualRotation { get; private set; } = 0;
        public double Height { get; } = 0;
        public double Width { get; } = 0;
        /// <summary>
        /// This is the entity's own rotation in its local frame, not adjusted by m_matrix;
        /// ActualRotation holds the transformed direction.
        /// </summary>
        public double Rotation
        {
            get
            {
                if (Text == null)
                    return 0;
                if (Text is OdDbText)
                {
                    var dbText = Text as OdDbText;
                    return dbText.rotation();
                }
                else if (Text is OdDbMText)
                {
                    OdDbMText dbMText = Text as OdDbMText;
                    return dbMText.rotation();
                }
                else
                    return 0;
            }
        }

        // 字体自带旋转角度
        public double FontRotation { get; private set; } = 0;

        private OdGeMatrix3d m_matrix = null;
        // 构造函数
        public TextInfo(OdDbText odDbText, int nDepth, OdGeMatrix3d matrix)
        {
            Text = odDbText;
            Depth = nDepth;
            m_matrix = matrix;
            
            Positon = odDbText.position().transformBy(m_matrix);

            // 最小包围矩形
            OdGePoint3dArray odPtArray = new OdGePoint3dArray();
            // Corners 0 to 1 are taken as the width edge and 0 to 2 as the height edge, measured
            // untransformed here for the center and again after the transform for Height and
            // Width.
            odDbText.getBoundingPoints(odPtArray);
            double dHeight = odPtArray[0].distanceTo(odPtArray[2]);
            double dWidth = odPtArray[0].distanceTo(odPtArray[1]);
            ActualBoungding = new OdGePoint3dArray();
            foreach (var point in odPtArray)
            {
                OdGePoint3d realPoint = point.transformBy(matrix);
                ActualBoungding.Add(realPoint);
            }

            Height = ActualBoungding[0].distanceTo(ActualBoungding[2]);
            Width = ActualBoungding[0].distanceTo(ActualBoungding[1]);

            // The center is built unrotated as half width and half height from the insertion
            // point, then rotated about that point and transformed; position (10,5), width 4 and
            // height 2 give (12,6) before rotation.
            OdGePoint3d centerPos = new OdGePoint3d(odDbText.position().x + dWidth / 2,
                odDbText.position().y + dHeight / 2, 0);
            Center = TransToActualPos(centerPos, odDbText.rotation(), odDbText.position());

            // 包围盒信息
            GetBounding();

            // 获取字体信息
            GetFontRotation(odDbText.textStyle());

            // 获取实际朝向
            GetActualRotation();
        }
        // 构造函数
        public TextInfo(OdDbMText odDbMText, int nDepth, OdGeMatrix3d matrix)
        {
            Text = odDbMText;
            Depth = nDepth;
            m_matrix = matrix;

            Positon = odDbMText.location().transformBy(m_matrix);

            double dHeight = odDbMText.actualHeight();//段落文字高度
            double dWidth = odDbMText.actualWidth();//段落文字宽度
            // Corners are built unrotated from location and actual size, rotated about location,
            // transformed, and stored top-left, top-right, bottom-left, bottom-right, so corner 1
            // minus 0 runs along the width and corner 0 minus 2 runs up the height.
            OdGePoint3d pt1 = new OdGePoint3d(odDbMText.location().x, odDbMText.location().y + dHeight, 0);
            OdGePoint3d pt11 = TransToActualPos(pt1, odDbMText.rotation(), odDbMText.location());
            ActualBoungding.Add(pt11);

            // 文字高度
            Height = pt11.distanceTo(Positon);

            OdGePoint3d pt2 = new OdGePoint3d(odDbMText.location().x + dWidth, odDbMText.location().y + dHeight, 0);
            OdGePoint3d pt22 = TransToActualPos(pt2, odDbMText.rotation(), odDbMText.location());
            ActualBoungding.Add(pt22);

            OdGePoint3d pt3 = new OdGePoint3d(odDbMText.location().x, odDbMText.location().y, 0);
            OdGePoint3d pt33 = TransToActualPos(pt3, odDbMText.rotation(), odDbMText.location());
            ActualBoungding.Add(pt33);

            OdGePoint3d pt4 = new OdGePoint3d(odDbMText.location().x + dWidth, odDbMText.location().y, 0);
            OdGePoint3d pt44 = TransToActualPos(pt4, odDbMText.rotation(), odDbMText.location());
            ActualBoungding.Add(pt44);

            // 文字长度
            Width = pt44.distanceTo(Positon);


            OdGePoint3d centerPos = new OdGePoint3d(odDbMText.location().x + dWidth / 2, odDbMText.location().y - dHeight / 2, 0);
            Center = TransToActualPos(centerPos, odDbMText.rotation(), odDbMText.location());

            // 包围盒信息
            GetBounding();

            // 获取字体信息
            GetFontRotation(odDbMText.textStyle());

            // 获取实际朝向
            GetActualRotation();
        }
        /// <summary>
        /// Takes the entity's extents, transforms them by m_matrix and uses their XY midpoint with
        /// Z set to 0; if getGeomExtents fails, Bounding stays empty and BoundingCenter stays null.
        /// </summary>
        private void GetBounding()
        {
            if (Text != null)
            {
                if (Text.getGeomExtents(Bounding) == OdResult.eOk)
                {
                    // 包围盒需要转换坐标
                    Bounding.transformBy(m_matrix);
                    var maxPoint = Bounding.maxPoint();
                    var minPoint = Bounding.minPoint();
                    BoundingCenter = new OdGePoint3d(minPoint.x + (maxPoint.x - minPoint.x) / 2, minPoint.y + (maxPoint.y - minPoint.y) / 2, 0);
                }
            }
        }

        /// <summary>
        /// Works on a new point with Z dropped, rotates it about pntBase around the Z axis by the
        /// given angle, then applies m_matrix.
        /// </summary>
        private OdGePoint3d TransToActualPos(OdGePoint3d point, double rotition, OdGePoint3d pntBase)
        {
            OdGePoint3d deltaPnt = new OdGePoint3d(point.x, point.y, 0);
            deltaPnt.rotateBy(rotition, new OdGeVector3d(0.0, 0.0, 1.0), pntBase);
            deltaPnt.transformBy(m_matrix);
            return deltaPnt;
        }
        // 获取角度内在角度
        private void GetFontRotation(OdDbObjectId odDbObjectId)
        {
            // A font name starting with @ sets FontRotation to a quarter turn; any other name
            // leaves it at 0.
            OdDbTextStyleTableRecord odDbTextStyleInfo = odDbObjectId.safeOpenObject() as OdDbTextStyleTableRecord;
            string srtFontName = string.Empty;
            bool Italic;
            bool Bold;
            int charset;
            int pitchAndFamily;
            odDbTextStyleInfo.font(ref srtFontName, out Italic, out Bold, out charset, out pitchAndFamily);
            if(srtFontName.StartsWith("@"))
            {
                FontRotation = Teigha.Core.Tf.Pi / 2;
            }
        }
        /// <summary>
        /// Measures the width edge (corner 1 minus corner 0) counterclockwise from the X axis in
        /// the range 0 to 2π; a zero-length width edge falls back to the height edge (corner 0
        /// minus corner 2) turned a quarter turn clockwise.
        /// </summary>
        private void GetActualRotation()
        {
            if (ActualBoungding==null ||  ActualBoungding.Count != 4)
                return;
            OdGeVector3d horVec = ActualBoungding[1] - ActualBoungding[0];
            OdGeVector3d verVec = ActualBoungding[0] - ActualBoungding[2];
            OdGeTol odGeTol = new OdGeTol();
            // If both edges are degenerate, ActualRotation keeps its default 0.
            if (horVec.isZeroLength(odGeTol) && verVec.isZeroLength(odGeTol))
            {
                return;
            }
            OdGeVector3d vecX = horVec;
            if (vecX.isZeroLength(odGeTol))
            {
                vecX = verVec.rotateBy(-Teigha.Core.Tf.Pi / 2, Teigha.Core.OdGeVector3d.kZAxis);
            }
            double angle = vecX.angleTo(OdGeVector3d.kXAxis);
            // angleTo gives an unsigned angle up to π, so a downward vector is mirrored into the
            // full turn: (0,-1) yields π/2 and becomes 3π/2.
            if (vecX.y < 0)
            {
                angle = (Tf.Pi * 2) - angle;
            }
            ActualRotation = angle;
        }
    }
}
