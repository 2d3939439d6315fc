/*
 * Shared numeric limits, enums and plain data structs for the namespace, built on Tekla Structures
 * geometry and model types, plus two helpers that turn integer indices into enum values.
 * GetSlabRightAnglesType maps 1 to 3 directly, 4 to a fallback the caller supplies, and anything
 * else to Default. GetSlabAdjustmentType maps 1 to 7 onto adjustment types. Through a ref flag it
 * also records when a rest type was returned, so later calls passing the same flag get DefaultSlab
 * for index 5 or above.
 */
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;


namespace ObnoLia
{
	public class Constants
	{
		public const int slabDefaultWidth = 1200;
		public const double minZDistance = 1000;
		public const double minSlabWidth = 15;
		public const double minPointDist = 1.5;
		public const double maxMinPointDistance = 0.3;
		public const double lineAngleTolerance = 2.5;
		public const double MaxIntersectDistance = 20;
		public const double BoundingBoxZValue = 1000;
		public const double DefaultThickness = 200;
		public const double MinPointTolerance = 6;
		public const double MaxBorderIntersectDistance = 50;

		public enum MoveSide { Both, Move03, Move12, Nothing }

        public enum SlabDirection
		{
			EndDirection,
			StartDirection,
			BothDirections,
			Default
		}

		public struct FillerObject
		{
			public Part Part { get; set; }
			public Point minimumPoint;
			public Point maximumPoint;
		}

		public enum CutWithPlane
		{
			CutStartPlane,
			CutEndPlane,
			NoCut
		}

		public struct PointTolerance
		{
			public double maxBiggerTolerance;
			public double maxSmallerTolerance;
		}

		public enum SlabRightAnglesShape
		{
			/// <summary>
			/// The numeric values 1 to 3 are the same indices GetSlabRightAnglesType maps onto
			/// these members.
			/// </summary>
			Default = 0,
			PerpendicularAllInside = 1,
			PerpendicularAllOutside = 2,
			PerpendicularHalfPosition = 3
		};

		public enum SlabAdjustmentType
		{
			/// <summary>
			/// Explicit values equal the indices GetSlabAdjustmentType accepts, so every value from
			/// 5 upward is a rest type.
			/// </summary>
			DefaultSlab = 0,
			Slab = 1,
			CutLeftSide = 2,
			CutRightSide = 3,
			CutBothSides = 4,
			RestSlabCutLeftSide = 5,
			RestSlabCutRightSide = 6,
			RestSlabCutBothSides = 7
		}

        public struct PolygonProperties
        {
			public double maxX;
			public double maxY;
			public double minX;
			public double minY;
			public double minZ;
			public double maxZ;
		}

		public struct SlabDefinition
		{
			public bool slabDirection;
			public List<int> slabColumnNumberList;
			public SlabAdjustmentType slabAdjustmentType;
			public string slabProfile;
			public double slabProfileWidth;
			public int slabPosition;
			public string slabClass;
		}

		public struct ShapeStruct
		{
			public List<Point> mainShape;
			public List<Point> minShape;
			public List<PointTolerance> pointTolerances;
			public double width;
		}

		public static SlabRightAnglesShape GetSlabRightAnglesType(int index, SlabRightAnglesShape defaultType)
        {
			switch (index)
			{
				case 1: return SlabRightAnglesShape.PerpendicularAllInside;	
				case 2: return SlabRightAnglesShape.PerpendicularAllOutside;
				case 3: return SlabRightAnglesShape.PerpendicularHalfPosition;
				// Index 4 returns the caller's defaultType rather than Default. For example, index
				// 0 or 5 yields Default.
				case 4: return defaultType;
				default: return SlabRightAnglesShape.Default;
			};
		}

		public static SlabAdjustmentType GetSlabAdjustmentType(int index, ref bool wasAdjustRest)
		{
			// This check runs before the switch, so after an earlier 5, index 6 yields DefaultSlab
			// and the flag stays true; out-of-range values like 9 also land here.
			if (wasAdjustRest && index >= (int)SlabAdjustmentType.RestSlabCutLeftSide)
			{
				return SlabAdjustmentType.DefaultSlab;
			}

			switch(index)
			{
				case 1: {
					return SlabAdjustmentType.Slab;
				}
				case 2: {
					return SlabAdjustmentType.CutLeftSide;
				}
				case 3: {
					return SlabAdjustmentType.CutRightSide;
				}
				case 4: {
					return SlabAdjustmentType.CutBothSides;
				}
				case 5: {
					// Only the rest cases set the flag; cases 1 to 4 leave it unchanged.
					wasAdjustRest = true;
					return SlabAdjustmentType.RestSlabCutLeftSide;
				}
				case 6: {
					wasAdjustRest = true;
					return SlabAdjustmentType.RestSlabCutRightSide;
				}
				case 7: {
					wasAdjustRest = true;
					return SlabAdjustmentType.RestSlabCutBothSides;
				}
				// Zero, negatives and values above 7 fall here when no rest type was seen.
				default: {
					return SlabAdjustmentType.DefaultSlab;
				}
			};
		}
	}
}
