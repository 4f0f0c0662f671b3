/*
 * Holds a level's name, elevation, id, height, type name and type id, with an equality check and a
 * comparer that sorts levels from highest to lowest; both treat elevations within 0.001 as equal.
 */
using System;
using YCCodeBase.Math;

namespace RENSANOR
{
	public class LevelsDataSource
	{
		/// <summary>
		/// LevelTypeId is compared only when both sides have one, otherwise it is ignored; Name and
		/// Type on this instance must be non-null, since CompareTo is called on them.
		/// </summary>
		public bool IsEqual(LevelsDataSource other)
		{
			if (Name.CompareTo(other.Name) != 0)
				return false;
			if (!MathUtility.IsEqual(Elevation, other.Elevation, 0.001))
				return false;
			if (LevelIDValue != other.LevelIDValue)
				return false;
			if (!MathUtility.IsEqual(LevelHeight, other.LevelHeight, 0.001))
				return false;
			if (Type.CompareTo(other.Type) != 0)
				return false;
			if (LevelTypeId != null && other.LevelTypeId != null)
			{
				if (LevelTypeId.IntegerValue != other.LevelTypeId.IntegerValue)
					return false;
			}
			return true;
		}

		public string Name
		{
			get;
			set;
		}

		public double Elevation
		{
			get;
			set;
		}

		public int LevelIDValue
		{
			get;
			set;
		}

		public double LevelHeight
		{
			get;
			set;
		}

		public string Type
		{
			get;
			set;
		}

		public Autodesk.Revit.DB.ElementId LevelTypeId
		{
			get;
			set;
		}

	}

	public class LevelsDataComparer : System.Collections.Generic.IComparer<LevelsDataSource>
	{
		/// <summary>
		/// Returns -1 when first is higher, so higher levels sort first; e.g. 3.0 comes before 0.0,
		/// while 3.0 and 3.0005 count as equal.
		/// </summary>
		int System.Collections.Generic.IComparer<LevelsDataSource>.Compare(LevelsDataSource first, LevelsDataSource second)
		{
			//按标高值从大到小排序
			if (MathUtility.IsEqual(first.Elevation, second.Elevation, 0.001))
			{
				return 0;
			}
			else if (first.Elevation > second.Elevation)
			{
				return -1;
			}

			return 1;
		}
	}
}
