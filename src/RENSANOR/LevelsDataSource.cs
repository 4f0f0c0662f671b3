using System;
using YCCodeBase.Math;

namespace RENSANOR
{
	public class LevelsDataSource
	{
		public bool IsEqual(LevelsDataSource ldc2)
		{
			if (Name.CompareTo(ldc2.Name) != 0)
				return false;
			if (!MathUtility.IsEqual(Elevation, ldc2.Elevation, 0.001))
				return false;
			if (LevelIDValue != ldc2.LevelIDValue)
				return false;
			if (!MathUtility.IsEqual(LevelHeight, ldc2.LevelHeight, 0.001))
				return false;
			if (Type.CompareTo(ldc2.Type) != 0)
				return false;
			if (LevelTypeId != null && ldc2.LevelTypeId != null)
			{
				if (LevelTypeId.IntegerValue != ldc2.LevelTypeId.IntegerValue)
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
