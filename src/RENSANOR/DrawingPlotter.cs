/*
 * Renders a plan drawing of Revit curves, filled regions and text notes onto a WinForms Graphics
 * surface. FillRegion holds a loop of bulge-based edges with per-edge transparency flags and a
 * fill color, and can be transformed in place or copied. DrawingPlotter is built with the control,
 * its Graphics and the item lists. Draw clears the surface to white and derives one
 * model-to-screen Transform from the combined 2D bounding box of every item. It then paints fills
 * first, curves next and text last, so later layers sit on top. Revit coordinates have Y up, so
 * the transform mirrors Y and the arc and text angles are mirrored to match.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using YC.Revit;

namespace RENSANOR
{
	public class FillRegion
	{
		/// <summary>
		/// Edges of the boundary in order; an edge whose Bulge is zero is straight, any other bulge
		/// makes it an arc (see GetBoundingBox).
		/// </summary>
		public List<YCRGeometry.EdgeInfo> EdgeLoop
		{
			get;
		} = new List<YCRGeometry.EdgeInfo>();


		/// <summary>
		/// Parallel to EdgeLoop with one flag per edge; both constructors fill it with one entry
		/// per edge.
		/// </summary>
		public List<bool> EdgeIsTransparent
		{
			get;
		} = new List<bool>();


		public PenColor Color
		{
			get;
		} = PenColor.PC_Black;


		/// <summary>
		/// Builds a new EdgeInfo from each source edge, so later point changes on this object's
		/// edges, as Copy makes, are made on objects separate from the source's; the flags are
		/// copied into a new list.
		/// </summary>
		public FillRegion(FillRegion rhs)
		{
			EdgeLoop = new List<YCRGeometry.EdgeInfo>();
			foreach (var item in rhs.EdgeLoop)
			{
				EdgeLoop.Add(new YCRGeometry.EdgeInfo(item));
			}
			EdgeIsTransparent = new List<bool>(rhs.EdgeIsTransparent);
			Color = rhs.Color;
		}

		/// <summary>
		/// Wraps each Revit curve as an EdgeInfo and starts every edge as not transparent.
		/// </summary>
		public FillRegion(List<Autodesk.Revit.DB.Curve> edgeLoop, PenColor color)
		{
			foreach (var edge in edgeLoop)
			{
				EdgeLoop.Add(new YCRGeometry.EdgeInfo(edge));
			}
			EdgeIsTransparent = new List<bool>();
			for (int i = 0; i < edgeLoop.Count; i++)
			{
				EdgeIsTransparent.Add(false);
			}
			Color = color;
		}

		/// <summary>
		/// The index must lie within EdgeIsTransparent, or List's indexer throws
		/// ArgumentOutOfRangeException; flags can only be set here, not cleared.
		/// </summary>
		public void SetEdgeTransparent(int index)
		{
			EdgeIsTransparent[index] = true;
		}

		public bool IsNull()
		{
			return EdgeLoop == null;
		}

		/// <summary>
		/// Crosses the reversed last edge with the first edge; e.g. the counterclockwise square
		/// (0,0)-&gt;(1,0)-&gt;(1,1)-&gt;(0,1)-&gt;(0,0) gives edge1 (1,0,0), edge2 (0,1,0) and a
		/// normal of (0,0,-1).
		/// </summary>
		public Autodesk.Revit.DB.XYZ Normal()
		{
			var edge1 = EdgeLoop[0].EndPoint - EdgeLoop[0].StartPoint;
			var edge2 = EdgeLoop[EdgeLoop.Count - 1].StartPoint - EdgeLoop[EdgeLoop.Count - 1].EndPoint;
			return edge2.CrossProduct(edge1).Normalize();
		}

		/// <summary>
		/// Moves every edge's endpoints in place, so unlike Copy this region itself changes.
		/// </summary>
		public void ScalingTransformation(Autodesk.Revit.DB.Transform transform)
		{
			foreach (var edge in EdgeLoop)
			{
				var newStart = YCRGeometry.Geometry.TransformPoint(edge.StartPoint, transform);
				var newEnd = YCRGeometry.Geometry.TransformPoint(edge.EndPoint, transform);
				edge.StartPoint = newStart;
				edge.EndPoint = newEnd;
			}
		}

		/// <summary>
		/// Copies first and then transforms only the copy's edges, leaving this region as it was.
		/// </summary>
		public FillRegion Copy(Autodesk.Revit.DB.Transform transform)
		{
			var ret = new FillRegion(this);
			foreach (var edge in ret.EdgeLoop)
			{
				var newStart = YCRGeometry.Geometry.TransformPoint(edge.StartPoint, transform);
				var newEnd = YCRGeometry.Geometry.TransformPoint(edge.EndPoint, transform);
				edge.StartPoint = newStart;
				edge.EndPoint = newEnd;
			}
			return ret;
		}

		/// <summary>
		/// Sums only start points; in a closed loop each vertex is the start of exactly one edge.
		/// An empty loop divides 0 by 0 and gives NaN.
		/// </summary>
		public double GetAverageZ()
		{
			double averageZ = 0.0;
			foreach (var edge in EdgeLoop)
			{
				averageZ += edge.StartPoint.Z;
			}
			averageZ /= EdgeLoop.Count;
			return averageZ;
		}

		public double GetMaxZ()
		{
			// With an empty loop this starting value is returned unchanged.
			double maxZ = double.MinValue;
			foreach (var item in EdgeLoop)
			{
				if (YCRGeometry.Geometry.LessThan(maxZ, item.StartPoint.Z))
				{
					maxZ = item.StartPoint.Z;
				}
			}
			return maxZ;
		}
	}

	/// <summary>
	/// Draws onto the given Graphics, using the control's Size to set the drawing area.
	/// </summary>
	public class DrawingPlotter
	{
		private System.Drawing.Graphics m_Graphics;
		private System.Windows.Forms.Control m_Control;
		/// <summary>
		/// Lists not passed to a constructor keep these empty initial lists, so Draw and
		/// GetBoundingBox can iterate all three.
		/// </summary>
		private List<CurveInfo> m_Curves = new List<CurveInfo>();
		private List<TextNoteInfo> m_TextNotes = new List<TextNoteInfo>();
		private List<FillRegion> m_FillRegions = new List<FillRegion>();


		public DrawingPlotter(System.Windows.Forms.Control control, System.Drawing.Graphics graphics, List<CurveInfo> curves)
		{
			m_Control = control;
			m_Graphics = graphics;
			m_Curves = curves;
		}

		public DrawingPlotter(System.Windows.Forms.Control control, System.Drawing.Graphics graphics, List<TextNoteInfo> textNotes)
		{
			m_Control = control;
			m_Graphics = graphics;
			m_TextNotes = textNotes;
		}

		public DrawingPlotter(System.Windows.Forms.Control control, System.Drawing.Graphics graphics, List<CurveInfo> curves, List<TextNoteInfo> textNotes)
		{
			m_Control = control;
			m_Graphics = graphics;
			m_Curves = curves;
			m_TextNotes = textNotes;
		}

		public DrawingPlotter(System.Windows.Forms.Control control, System.Drawing.Graphics graphics, List<CurveInfo> curves, List<TextNoteInfo> textNotes, List<FillRegion> fillRegions)
		{
			m_Control = control;
			m_Graphics = graphics;
			m_Curves = curves;
			m_TextNotes = textNotes;
			m_FillRegions = fillRegions;
		}

		public void Draw()
		{
			// With nothing to draw the surface is left uncleared, and GetBoundingBox is never
			// asked for a box that would come back null.
			if ((m_Curves.Count < 1) && (m_TextNotes.Count < 1) && (m_FillRegions.Count < 1))
			{
				return;
			}

			// 设置显示质量
			m_Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			m_Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighSpeed;
			m_Graphics.Clear(System.Drawing.Color.White);

			//计算坐标转换矩阵
			System.Drawing.Size size = m_Control.Size;
			// Uses 90% of the control's size as the target area, leaving a margin; e.g. 500x300
			// becomes 450x270.
			var showSize = new System.Drawing.Size((int)Math.Floor(0.9 * size.Width), (int)Math.Floor(0.9 * size.Height));
			Autodesk.Revit.DB.Transform transform = ComputerTransMatrix(showSize);

			foreach (var item in m_FillRegions)
			{
				DrawFillRegion(item, transform);
			}

			foreach (CurveInfo curveInfo in m_Curves)
			{
				//绘制图形
				System.Drawing.Pen pen = GetPenWithCurveInfo(curveInfo.Color, curveInfo.LineWidth);
				// Only Line and Arc are drawn; other curve types are skipped here but are still
				// counted by GetBoundingBox.
				Autodesk.Revit.DB.Line line = curveInfo.CurveObj as Autodesk.Revit.DB.Line;
				if (null != line)
				{
					DrawLine(pen, line, transform);
				}
				else
				{
					Autodesk.Revit.DB.Arc arc = curveInfo.CurveObj as Autodesk.Revit.DB.Arc;
					if (null != arc)
					{
						DrawArc(pen, arc, transform);
					}
				}
				// Each pen is created per curve and disposed right after use.
				pen.Dispose();
			}

			foreach (TextNoteInfo textNote in m_TextNotes)
			{
				DrawText(textNote, transform);
			}


		}

		/// <summary>
		/// Returns a new Pen that the caller must dispose, as Draw does.
		/// </summary>
		protected System.Drawing.Pen GetPenWithCurveInfo(PenColor penColor, float lineWidth)
		{
			System.Drawing.Color color = PenColorToColor(penColor);
			System.Drawing.Pen pen = new System.Drawing.Pen(color, lineWidth);//控制线框的粗细
			return pen;
		}

		protected System.Drawing.Color PenColorToColor(PenColor penColor)
		{
			System.Drawing.Color color = System.Drawing.Color.White;
			switch (penColor)
			{
				case PenColor.PC_Red:
					color = System.Drawing.Color.Red;
					break;
				case PenColor.PC_Blue:
					color = System.Drawing.Color.Blue;
					break;
				case PenColor.PC_Green:
					color = System.Drawing.Color.Green;
					break;
				case PenColor.PC_Yellow:
					color = System.Drawing.Color.Yellow;
					break;
				case PenColor.PC_Gray:
					color = System.Drawing.Color.Gray;
					break;
				case PenColor.PC_Black:
					color = System.Drawing.Color.Black;
					break;
				// Any other value gives White, the same color Draw clears the background to.
				default:
					color = System.Drawing.Color.White;
					break;
			}
			return color;
		}

		/// <summary>
		/// Maps model XY to screen units so the bounding box of all items fits the given size,
		/// centered on the origin with Y mirrored; e.g. a box from (0,0) to (20,10) in 900x450
		/// gives scale 45, and the corner (20,10) maps to (450,-225).
		/// </summary>
		private Autodesk.Revit.DB.Transform ComputerTransMatrix(System.Drawing.Size size)
		{
			Autodesk.Revit.DB.Transform scaleTransform = Autodesk.Revit.DB.Transform.Identity;
			scaleTransform.Origin = Autodesk.Revit.DB.XYZ.Zero;
			scaleTransform.BasisX = Autodesk.Revit.DB.XYZ.BasisX;
			scaleTransform.BasisY = -Autodesk.Revit.DB.XYZ.BasisY;
			scaleTransform.BasisZ = Autodesk.Revit.DB.XYZ.BasisZ;

			Autodesk.Revit.DB.BoundingBoxUV boundingBox = GetBoundingBox();
			Autodesk.Revit.DB.UV maxUV = boundingBox.Max;
			Autodesk.Revit.DB.UV minUV = boundingBox.Min;
			var widthScale = (size.Width * 1.0f / (maxUV.U - minUV.U));
			var heightScale = (size.Height * 1.0f / (maxUV.V - minUV.V));
			// The smaller ratio makes the whole box fit on both axes while keeping its aspect
			// ratio.
			var scale = widthScale <= heightScale ? widthScale : heightScale;
			Autodesk.Revit.DB.Transform objscale = Autodesk.Revit.DB.Transform.Identity;
			objscale = objscale.ScaleBasis(scale);

			var centerPoint = new Autodesk.Revit.DB.XYZ((minUV.U + maxUV.U) / 2.0, (minUV.V + maxUV.V) / 2.0, 0);
			var translation = YC.Revit.Assist.RevitVersionFuncs.CreateTranslation(centerPoint);

			Autodesk.Revit.DB.Transform result = Autodesk.Revit.DB.Transform.Identity;
			// Applied to a point from right to left: first the box center moves to the origin,
			// then the point is scaled uniformly, then Y is mirrored (a Y mirror is its own
			// inverse).
			result = result.Multiply(scaleTransform.Inverse);
			result = result.Multiply(objscale);
			result = result.Multiply(translation.Inverse);

			return result;
		}

		/// <summary>
		/// Merges the 2D boxes of every curve, fill-region edge and text-note rectangle into one
		/// box in model units.
		/// </summary>
		protected Autodesk.Revit.DB.BoundingBoxUV GetBoundingBox()
		{
			Autodesk.Revit.DB.BoundingBoxUV boundingBox = null;
			var curves = new List<YCRGeometry.EdgeInfo>();
			foreach (var item in m_Curves)
			{
				curves.Add(new YCRGeometry.EdgeInfo(item.CurveObj));
			}
			foreach (var item in m_FillRegions)
			{
				curves.AddRange(item.EdgeLoop);
			}
			foreach (YCRGeometry.EdgeInfo curve in curves)
			{
				// Zero bulge means a straight edge, bounded by its two endpoints.
				if (YCRGeometry.Geometry.IsEqual(curve.Bulge, 0.0))
				{
					if (null == boundingBox)
					{
						boundingBox = YCRGeometry.Geometry.CalculateBoundingBox2D(curve.StartPoint, curve.EndPoint);
					}
					else
					{
						Autodesk.Revit.DB.BoundingBoxUV curveBoundingBox = YCRGeometry.Geometry.CalculateBoundingBox2D(curve.StartPoint, curve.EndPoint);
						boundingBox = YCRGeometry.Geometry.BoundingBoxesMerge(boundingBox, curveBoundingBox);
					}
				}
				else
				{
					Autodesk.Revit.DB.XYZ startPoint = curve.StartPoint;
					Autodesk.Revit.DB.XYZ endPoint = curve.EndPoint;
					Autodesk.Revit.DB.XYZ center = null;
					Autodesk.Revit.DB.XYZ normal = Autodesk.Revit.DB.XYZ.BasisZ;
					double radius = 0.0;
					double startAngle = 0.0;
					double endAngle = 0.0;
					YCRGeometry.Geometry.GetArcInfoWithBulge(startPoint, endPoint, curve.Bulge, out center, out radius, out startAngle, out endAngle);
					// A negative bulge is treated as a clockwise arc by giving it the -Z normal.
					if (YCRGeometry.Geometry.LessThan(curve.Bulge, 0.0))
					{
						normal = -Autodesk.Revit.DB.XYZ.BasisZ;
					}

					if (null == boundingBox)
					{
						boundingBox = YCRGeometry.Geometry.CalculateBoundingBox2D(startPoint, endPoint, center, normal, radius);
					}
					else
					{
						Autodesk.Revit.DB.BoundingBoxUV curveBoundingBox = YCRGeometry.Geometry.CalculateBoundingBox2D(startPoint, endPoint, center, normal, radius);
						boundingBox = YCRGeometry.Geometry.BoundingBoxesMerge(boundingBox, curveBoundingBox);
					}
				}
			}

			// A note's box is m_BoundingBoxWidth by m_BoundingBoxHeight, placed by alignment:
			// m_Position is its left edge, center or right edge, and its top, middle or bottom;
			// e.g. a left-aligned note at X=10 with width 4 has its center at X=12.
			foreach (TextNoteInfo textNote in m_TextNotes)
			{
				Autodesk.Revit.DB.XYZ widthVector = Autodesk.Revit.DB.XYZ.BasisX * textNote.m_BoundingBoxWidth / 2.0;
				Autodesk.Revit.DB.XYZ heightVector = Autodesk.Revit.DB.XYZ.BasisY * textNote.m_BoundingBoxHeight / 2.0;

				Autodesk.Revit.DB.XYZ posBoundingCenter;
				if (textNote.m_AlignH == TextNoteInfo.AlignHType.AHT_Left)
				{
					posBoundingCenter = new Autodesk.Revit.DB.XYZ(textNote.m_Position.X + textNote.m_BoundingBoxWidth / 2.0, textNote.m_Position.Y, textNote.m_Position.Z);
				}
				else if (textNote.m_AlignH == TextNoteInfo.AlignHType.AHT_Center)
				{
					posBoundingCenter = textNote.m_Position;
				}
				else
				{
					posBoundingCenter = new Autodesk.Revit.DB.XYZ(textNote.m_Position.X - textNote.m_BoundingBoxWidth / 2.0, textNote.m_Position.Y, textNote.m_Position.Z);
				}
				if (textNote.m_AlignV == TextNoteInfo.AlignVType.AVT_Top)
				{
					posBoundingCenter = posBoundingCenter - Autodesk.Revit.DB.XYZ.BasisY * (textNote.m_BoundingBoxHeight / 2.0);
				}
				else if (textNote.m_AlignV == TextNoteInfo.AlignVType.AVT_Bottom)
				{
					posBoundingCenter = posBoundingCenter + Autodesk.Revit.DB.XYZ.BasisY * (textNote.m_BoundingBoxHeight / 2.0);
				}

				// Opposite corners of the note's box give a line whose 2D box is the note's box.
				Autodesk.Revit.DB.XYZ startPoint = posBoundingCenter + heightVector - widthVector;
				Autodesk.Revit.DB.XYZ endPoint = posBoundingCenter - heightVector + widthVector;
				Autodesk.Revit.DB.Line line = YC.Revit.RevitExtension.YCLineEx.YCGetBound(startPoint, endPoint);
				if (null == boundingBox)
				{
					boundingBox = YCRGeometry.Geometry.CalculateBoundingBox2D(line);
				}
				else
				{
					Autodesk.Revit.DB.BoundingBoxUV curveBoundingBox = YCRGeometry.Geometry.CalculateBoundingBox2D(line);
					boundingBox = YCRGeometry.Geometry.BoundingBoxesMerge(boundingBox, curveBoundingBox);
				}

			}

			// This is null only when there are no curves, fills or text notes.
			return boundingBox;
		}

		protected void DrawLine(System.Drawing.Pen pen, Autodesk.Revit.DB.Line line, Autodesk.Revit.DB.Transform trans)
		{
			// Endpoints pass through the same transform as everything else and are then narrowed
			// to float for GDI+.
			Autodesk.Revit.DB.XYZ newStartPoint = line.GetYCEndPoint(0);
			Autodesk.Revit.DB.XYZ newEndPoint = line.GetYCEndPoint(1);
			newStartPoint = YCRGeometry.Geometry.TransformPoint(newStartPoint, trans);
			newEndPoint = YCRGeometry.Geometry.TransformPoint(newEndPoint, trans);
			System.Drawing.PointF pointS = new System.Drawing.PointF((float)newStartPoint.X, (float)newStartPoint.Y);
			System.Drawing.PointF pointE = new System.Drawing.PointF((float)newEndPoint.X, (float)newEndPoint.Y);
			m_Graphics.DrawLine(pen, pointS, pointE);
		}

		/// <summary>
		/// GDI+ draws arcs inside a bounding square with angles in degrees, so the center is
		/// transformed and the radius is multiplied by trans.Scale, the uniform factor from
		/// ComputerTransMatrix.
		/// </summary>
		protected void DrawArc(System.Drawing.Pen pen, Autodesk.Revit.DB.Arc arc, Autodesk.Revit.DB.Transform trans)
		{
			Autodesk.Revit.DB.XYZ startPoint = arc.GetYCEndPoint(0);
			Autodesk.Revit.DB.XYZ endPoint = arc.GetYCEndPoint(1);
			Autodesk.Revit.DB.XYZ centerPoint = arc.Center;
			float radius = (float)(arc.Radius * trans.Scale);
			Autodesk.Revit.DB.XYZ normal = arc.Normal;

			double startAngle = 0.0;
			double endAngle = 0.0;
			YCRGeometry.Geometry.GetArcAngles(arc, out startAngle, out endAngle);

			// Mirroring Y turns each angle a into 2π-a and swaps start and end; e.g. an arc from
			// 30° to 90° becomes a start of 270° with a 60° sweep.
			float startAng = (float)(Math.PI * 2) - (float)endAngle;
			float endAng = (float)(Math.PI * 2) - (float)startAngle;
			// Adds a full turn when the mirrored range wraps past zero, so the sweep stays
			// positive.
			if (startAng > endAng)
			{
				endAng = endAng + (float)(2.0 * Math.PI);
			}
			float ang = endAng - startAng;
			startAng = (float)(startAng * 180 / Math.PI);
			ang = (float)(ang * 180 / Math.PI);

			centerPoint = YCRGeometry.Geometry.TransformPoint(centerPoint, trans);
			// Top-left corner of the circle's bounding square in screen units.
			float x = (float)(centerPoint.X - radius);
			float y = (float)(centerPoint.Y - radius);
			float r2 = radius * 2;

			m_Graphics.DrawArc(pen, x, y, r2, r2, startAng, ang);

		}

		protected void DrawText(TextNoteInfo textNoteInfo, Autodesk.Revit.DB.Transform trans)
		{

			// Empty text is not drawn at all, not even its white backing.
			if (textNoteInfo.m_Text.CompareTo("") == 0)
			{
				return;
			}

			// The font size follows the note height, scaled to screen units.
			float size = (float)(textNoteInfo.m_Height * trans.Scale);
			System.Drawing.Font font = new System.Drawing.Font("宋体", size);
			System.Drawing.Color color = PenColorToColor(textNoteInfo.m_Color);
			System.Drawing.SolidBrush solidBrush = new System.Drawing.SolidBrush(color);
			Autodesk.Revit.DB.XYZ textPosition = YCRGeometry.Geometry.TransformPoint(textNoteInfo.m_Position, trans);

			double width = textNoteInfo.m_BoundingBoxWidth * trans.Scale;
			double height = textNoteInfo.m_BoundingBoxHeight * trans.Scale;
			double x = 0.0;
			double y = 0.0;
			// Top-left of the label rectangle in screen units, where screen Y grows downward:
			// m_Position is its left edge, center or right edge, and its top, middle or bottom.
			if (textNoteInfo.m_AlignH == TextNoteInfo.AlignHType.AHT_Left)
			{
				x = textPosition.X;
			}
			else if (textNoteInfo.m_AlignH == TextNoteInfo.AlignHType.AHT_Center)
			{
				x = textPosition.X - width / 2.0;
			}
			else
			{
				x = textPosition.X - width;
			}

			if (textNoteInfo.m_AlignV == TextNoteInfo.AlignVType.AVT_Top)
			{
				y = textPosition.Y;
			}
			else if (textNoteInfo.m_AlignV == TextNoteInfo.AlignVType.AVT_Middle)
			{
				y = textPosition.Y - height / 2.0;
			}
			else
			{
				y = textPosition.Y - height;
			}

			System.Drawing.Rectangle rect = new System.Drawing.Rectangle((int)x, (int)y, (int)width, (int)height);

			System.Drawing.StringFormat stringFormat = new System.Drawing.StringFormat();
			stringFormat.LineAlignment = System.Drawing.StringAlignment.Center;
			stringFormat.Alignment = System.Drawing.StringAlignment.Center;
			Autodesk.Revit.DB.XYZ position = null;
			// In every case position ends at the rectangle's center (e.g. AHT_Left adds half the
			// width and AVT_Top adds half the height) and serves as the rotation pivot.
			if (textNoteInfo.m_AlignH == TextNoteInfo.AlignHType.AHT_Left)
			{
				position = new Autodesk.Revit.DB.XYZ(textPosition.X + width / 2.0, textPosition.Y, textPosition.Z);
				stringFormat.Alignment = System.Drawing.StringAlignment.Near;
			}
			else if (textNoteInfo.m_AlignH == TextNoteInfo.AlignHType.AHT_Center)
			{
				position = textPosition;
				stringFormat.Alignment = System.Drawing.StringAlignment.Center;
			}
			else
			{
				position = new Autodesk.Revit.DB.XYZ(textPosition.X - width / 2.0, textPosition.Y, textPosition.Z);
				stringFormat.Alignment = System.Drawing.StringAlignment.Far;
			}

			if (textNoteInfo.m_AlignV == TextNoteInfo.AlignVType.AVT_Top)
			{
				position += (Autodesk.Revit.DB.XYZ.BasisY * (height / 2));
				stringFormat.LineAlignment = System.Drawing.StringAlignment.Far;
			}
			else if (textNoteInfo.m_AlignV == TextNoteInfo.AlignVType.AVT_Bottom)
			{
				position -= (Autodesk.Revit.DB.XYZ.BasisY * (height / 2));
				stringFormat.LineAlignment = System.Drawing.StringAlignment.Center;
			}
			else
			{
				stringFormat.LineAlignment = System.Drawing.StringAlignment.Near;
			}

			//进行旋转
			System.Drawing.Drawing2D.Matrix rotateMatrix = new System.Drawing.Drawing2D.Matrix();
			// Radians to degrees, negated so the label turns the same visual way as in the Y-up
			// model, since positive GDI+ angles turn clockwise on the Y-down screen.
			double angle = textNoteInfo.m_Angle * 180 / Math.PI;
			rotateMatrix.RotateAt((float)-angle, new System.Drawing.PointF((float)position.X, (float)position.Y));

			// Graphics.Transform returns a copy, so matrix keeps the original for restoring while
			// inMatrix is changed; Multiply's default prepend order applies the rotation before
			// the existing transform.
			System.Drawing.Drawing2D.Matrix matrix = m_Graphics.Transform;
			System.Drawing.Drawing2D.Matrix inMatrix = m_Graphics.Transform;
			inMatrix.Multiply(rotateMatrix);
			m_Graphics.Transform = inMatrix;

			// A white ellipse inside the label rectangle blanks the lines beneath the text before
			// the text is drawn.
			m_Graphics.FillEllipse(System.Drawing.Brushes.White, rect);
			m_Graphics.DrawString(textNoteInfo.m_Text, font, solidBrush, rect, stringFormat);
			// Restores the saved transform so later drawing is not rotated.
			m_Graphics.Transform = matrix;
			font.Dispose();
			solidBrush.Dispose();
			stringFormat.Dispose();
			rotateMatrix.Dispose();
			matrix.Dispose();
			inMatrix.Dispose();
		}

		private void DrawFillRegion(FillRegion fillRegion, Autodesk.Revit.DB.Transform trans)
		{
			// Any exception while building or filling a region is caught and ignored, so the other
			// regions and the later curves and text are still drawn.
			try
			{
				//逐段将fillRegion的边界细分，然后再对所有点进行缩放变换，得到一系列表示fillRegion边界的离散点
				var edgeLoop = fillRegion.EdgeLoop;
				var tupleList = new List<Autodesk.Revit.DB.XYZ>();
				List<double> bulgeList = new List<double>();
				double sumLength = 0.0;
				for (int i = 0; i < edgeLoop.Count; i++)
				{
					var edge = edgeLoop[i];
					sumLength += edge.Length();
					tupleList.Add(edge.StartPoint);
					bulgeList.Add(edge.Bulge);
				}
				// The flattening tolerance is a tenth of the average edge length; e.g. four edges
				// totaling 40 give 1.0.
				var errorMax = sumLength / edgeLoop.Count / 10;
				var tuplelistInFitting = new List<Autodesk.Revit.DB.XYZ>();
				// Flattens arcs into straight segments in model units, before the transform, so
				// the tolerance is also in model units.
				YCRGeometry.Geometry.GetFittingPolyline(tupleList, bulgeList, out tuplelistInFitting, errorMax);
				for (int i = 0; i < tuplelistInFitting.Count; i++)
				{
					tuplelistInFitting[i] = YCRGeometry.Geometry.TransformPoint(tuplelistInFitting[i], trans);
				}
				//生成图形路径
				var gp = new System.Drawing.Drawing2D.GraphicsPath();
				// The last point joins back to the first, closing the outline.
				for (int i = 0; i < tuplelistInFitting.Count; i++)
				{
					Autodesk.Revit.DB.XYZ st = tuplelistInFitting[i];
					Autodesk.Revit.DB.XYZ ed = (i == tuplelistInFitting.Count - 1) ? tuplelistInFitting[0] : tuplelistInFitting[i + 1];
					gp.AddLine((float)st.X, (float)st.Y, (float)ed.X, (float)ed.Y);
				}
				//填充
				var brush = new System.Drawing.SolidBrush(PenColorToColor(fillRegion.Color));
				var region = new System.Drawing.Region(gp);
				m_Graphics.FillRegion(brush, region);
				region.Dispose();
				brush.Dispose();
				gp.Dispose();
			}
			catch (System.Exception)
			{
			}
		}
	}
}
