/*
 * Gathers the points where slab-end filler parts are cut by two vertical planes: one through the
 * base line and one through the end boundary line. BuildCutPlanes builds baseLinePlane and
 * endBoundaryPlane. GetCutPoints reads them, so the planes must exist before CollectFillerContours
 * runs. CollectFillerContours sorts and filters the left and right filler lists, stores the cut
 * points in LeftMainObjList and RightMainObjList, and builds per-filler contours. BuildPointLists
 * then reads the first and last entries of those lists into cornerPointsA and cornerPointsB.
 * GetPartsInBox and ClipContourByPlane are standalone helpers that search the model by class and
 * trim a contour at a plane.
 */
using System;
using System.Collections.Generic;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;

namespace ObnoLia
{
	public partial class ObnoLiaPlugin : Tekla.Structures.Plugins.PluginBase
	{
		/// <summary>
		/// Returns the parts inside the outline's XY box whose Class is in any of the three cutout
		/// class settings. If no classes are configured, the model is not queried and the list is
		/// empty.
		/// </summary>
		private System.Collections.Generic.List<Tekla.Structures.Model.Part> GetPartsInBox(Constants.PolygonProperties outline, Constants.PolygonProperties heights)
		{
			double minX = outline.minX;
			double maxX = outline.maxX;
			double minY = outline.minY;
			double maxY = outline.maxY;
			System.Collections.Generic.List<string> classes = new System.Collections.Generic.List<string>();
			classes.AddRange(settings.CutoutClasses1);
			classes.AddRange(settings.CutoutClasses2);
			classes.AddRange(settings.CutoutClasses3);
			System.Collections.Generic.List<Tekla.Structures.Model.Part> parts = new System.Collections.Generic.List<Tekla.Structures.Model.Part>();
			if (classes.Count > 0)
			{
				// The Z range is widened by 1000 above and below the given heights, so parts just
				// outside the slab's height band are still found.
				Tekla.Structures.Model.ModelObjectEnumerator objects = model.GetModelObjectSelector().GetObjectsByBoundingBox(new Tekla.Structures.Geometry3d.Point(minX, minY, heights.minZ - 1000), new Tekla.Structures.Geometry3d.Point(maxX, maxY, heights.maxZ + 1000));
				while (objects.MoveNext())
				{
					Tekla.Structures.Model.Part part = objects.Current as Tekla.Structures.Model.Part;
					// Anything that is not a Part, such as a weld or bolt from the selector, drops
					// out at the cast.
					if (part != null && classes.Contains(part.Class))
					{
						parts.Add(part);
					}
				}
			}
			return parts;
		}
		
		/// <summary>
		/// Runs the same steps for each side that has fillers: sort, keep fillers in range, compute
		/// cut points, then build contours. Parts on which GetCutPoints calls Insert are collected
		/// in insertedParts across both sides. The corner flags report whether plate corners
		/// replaced a section cut.
		/// </summary>
		private void CollectFillerContours(ref cs_net_lib.SetPlane setPlane, out System.Collections.Generic.List<Tekla.Structures.Model.Part> insertedParts, out bool leftPlateCorners, out bool rightPlateCorners)
		{
			leftPlateCorners = false;
			rightPlateCorners = false;
			insertedParts = new System.Collections.Generic.List<Tekla.Structures.Model.Part>();
			if (LeftMainFillerObjectList.Count > 0)
			{
				LeftMainFillerObjectList.Sort(new System.Comparison<Constants.FillerObject>(PolygonGeometry.CompareFillerObjects));
				System.Collections.Generic.List<Constants.FillerObject> inRange = new System.Collections.Generic.List<Constants.FillerObject>();
				for (int i = 0; i < LeftMainFillerObjectList.Count; i++)
				{
					// A filler is kept when its X extent overlaps the span from the base line to
					// the end boundary line. Its maximum X must reach either base point, and its
					// minimum X must not pass either end-boundary point.
					if (cs_net_lib.Compare.GE(LeftMainFillerObjectList[i].maximumPoint.X, baseLine.Point1.X) || cs_net_lib.Compare.GE(LeftMainFillerObjectList[i].maximumPoint.X, baseLine.Point2.X))
					{
						if (cs_net_lib.Compare.LE(LeftMainFillerObjectList[i].minimumPoint.X, endBoundaryLine.Point1.X) || cs_net_lib.Compare.LE(LeftMainFillerObjectList[i].minimumPoint.X, endBoundaryLine.Point2.X))
						{
							inRange.Add(LeftMainFillerObjectList[i]);
						}
					}
				}
				// If no filler is in range, the full sorted list stays in place. This leaves
				// GetCutPoints a first and last element to read, since it indexes [0] without a
				// check.
				if (inRange.Count > 0)
				{
					LeftMainFillerObjectList = inRange;
				}
				LeftMainObjList = GetCutPoints(true, out leftPlateCorners, ref insertedParts);
				LeftMainFillerContourList = new System.Collections.Generic.List<System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point>>();
				// The contour list is kept index-aligned with the filler list. Fillers that are
				// not contour plates get a null entry rather than being skipped.
				for (int i = 0; i < LeftMainFillerObjectList.Count; i++)
				{
					Constants.FillerObject filler = LeftMainFillerObjectList[i];
					if (filler.Part is Tekla.Structures.Model.ContourPlate)
					{
						LeftMainFillerContourList.Add(FiligreeGeometry.GetContourPlatePoints(filler.Part));
					}
					else
					{
						LeftMainFillerContourList.Add(null);
					}
				}
				setPlane.Add(LeftMainFillerContourList);
			}
			// Same steps as the left side, with false passed so GetCutPoints reads and updates the
			// right-hand lists.
			if (RightMainFillerObjectList.Count > 0)
			{
				RightMainFillerObjectList.Sort(new System.Comparison<Constants.FillerObject>(PolygonGeometry.CompareFillerObjects));
				System.Collections.Generic.List<Constants.FillerObject> inRange = new System.Collections.Generic.List<Constants.FillerObject>();
				for (int i = 0; i < RightMainFillerObjectList.Count; i++)
				{
					if (cs_net_lib.Compare.GE(RightMainFillerObjectList[i].maximumPoint.X, baseLine.Point1.X) || cs_net_lib.Compare.GE(RightMainFillerObjectList[i].maximumPoint.X, baseLine.Point2.X))
					{
						if (cs_net_lib.Compare.LE(RightMainFillerObjectList[i].minimumPoint.X, endBoundaryLine.Point1.X) || cs_net_lib.Compare.LE(RightMainFillerObjectList[i].minimumPoint.X, endBoundaryLine.Point2.X))
						{
							inRange.Add(RightMainFillerObjectList[i]);
						}
					}
				}
				if (inRange.Count > 0)
				{
					RightMainFillerObjectList = inRange;
				}
				RightMainObjList = GetCutPoints(false, out rightPlateCorners, ref insertedParts);
				RightMainFillerContourList = new System.Collections.Generic.List<System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point>>();
				for (int i = 0; i < RightMainFillerObjectList.Count; i++)
				{
					Constants.FillerObject filler = RightMainFillerObjectList[i];
					if (filler.Part is Tekla.Structures.Model.ContourPlate)
					{
						RightMainFillerContourList.Add(FiligreeGeometry.GetContourPlatePoints(filler.Part));
					}
					else
					{
						RightMainFillerContourList.Add(null);
					}
				}
				setPlane.Add(RightMainFillerContourList);
			}
		}
		
		/// <summary>
		/// Cuts the first filler with the base-line plane and the last filler with the end-boundary
		/// plane. Each cut normally adds two points, so the result is base points followed by end
		/// points. If neither cut yields a point, the side's existing point list is returned
		/// instead.
		/// </summary>
		private System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point> GetCutPoints(bool isLeft, out bool usedPlateCorners, ref System.Collections.Generic.List<Tekla.Structures.Model.Part> insertedParts)
		{
			Tekla.Structures.Model.Part copiedPart = null;
			usedPlateCorners = false;
			bool sorted = false;
			bool inserted = false;
			// fillerObjects is the same list object as the side's field, so Count and element
			// reads here match the write-backs further down.
			System.Collections.Generic.List<Constants.FillerObject> fillerObjects = isLeft ? LeftMainFillerObjectList : RightMainFillerObjectList;
			System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point> previousPoints = isLeft ? LeftMainObjList : RightMainObjList;
			Tekla.Structures.Model.Part part = fillerObjects[0].Part;
			if (part is Tekla.Structures.Model.ContourPlate)
			{
				copiedPart = part;
			}
			System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point> points = new System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point>();
			cs_net_lib.Intersect.PlaneSolidIntersect intersector = new cs_net_lib.Intersect.PlaneSolidIntersect(model);
			System.Collections.Generic.List<System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point>> faces = cs_net_lib.Intersect.GetPartFacesPoints(part, Tekla.Structures.Model.Solid.SolidCreationTypeEnum.NORMAL);
			// The three points span the vertical plane that contains the base line. The second
			// point sits 100 straight above Point1.
			System.Collections.Generic.List<System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point>> sections = intersector.PlaneIntersectList(faces, baseLine.Point1, new Tekla.Structures.Geometry3d.Point(baseLine.Point1 + new Tekla.Structures.Geometry3d.Vector(0, 0, 100)), baseLine.Point2);
			// A section whose points all share one Z is discarded and treated as no intersection.
			if (sections != null && sections.Count > 0 && PolygonGeometry.AllZEqual(sections[0]))
			{
				sections = null;
			}
			if (sections != null && sections.Count > 0 && sections[0].Count > 4)
			{
				sections[0] = PolygonGeometry.SortAndTrimPoints(sections[0]);
				sorted = true;
			}
			// && binds tighter than ||, so a short section triggers the fallback only when it was
			// not sorted. A section of three or fewer points that skipped SortAndTrimPoints counts
			// as unusable.
			if (sections == null || sections.Count <= 0 || sections[0] == null || sections[0].Count <= 3 && !sorted)
			{
				// A contour plate falls back to its corner points on the base plane, and the
				// caller is told through usedPlateCorners.
				if (part is Tekla.Structures.Model.ContourPlate)
				{
					points.AddRange(GetPlateCorners(part as Tekla.Structures.Model.ContourPlate, true, baseLinePlane));
					usedPlateCorners = true;
				}
				else
				{
					// Other parts get Insert and a fitting, then are intersected again. The part
					// is recorded for the caller only when this branch ran.
					copiedPart = part;
					copiedPart.Insert();
					inserted = true;
					Tekla.Structures.Model.Plane plane = new Tekla.Structures.Model.Plane();
					Tekla.Structures.Model.Fitting fitting = new Tekla.Structures.Model.Fitting();
					// The fitting plane is offset 500 in -X from the base plane origin. If Point2
					// lies left of Point1, the offset is taken from Point2 instead.
					plane.Origin = baseLinePlane.Origin - new Tekla.Structures.Geometry3d.Vector(500, 0, 0);
					if (cs_net_lib.Compare.LT(baseLine.Point2.X, baseLine.Point1.X))
					{
						plane.Origin = baseLine.Point2 - new Tekla.Structures.Geometry3d.Vector(500, 0, 0);
					}
					// With axes along Z and Y, the fitting plane is normal to the global X axis.
					plane.AxisX = new Tekla.Structures.Geometry3d.Vector(0, 0, 100);
					plane.AxisY = new Tekla.Structures.Geometry3d.Vector(0, 100, 0);
					fitting.Plane = plane;
					fitting.Father = copiedPart;
					fitting.Insert();
					fittings.Add(fitting);
					sections = intersector.PlaneIntersectList(cs_net_lib.Intersect.GetPartFacesPoints(copiedPart, Tekla.Structures.Model.Solid.SolidCreationTypeEnum.NORMAL), baseLine.Point1, new Tekla.Structures.Geometry3d.Point(baseLine.Point1 + new Tekla.Structures.Geometry3d.Vector(0, 0, 100)), baseLine.Point2);
					if (sections != null && sections.Count > 0 && sections[0].Count > 4)
					{
						sections[0] = PolygonGeometry.SortAndTrimPoints(sections[0]);
					}
					if (sections != null && sections.Count > 0 && sections[0] != null && sections[0].Count > 1)
					{
						System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point> section = sections[0];
						// After sorting by Z, the first point is taken as is. The second is
						// replaced only when the first two share a Y. For example, a sorted
						// section of (0,100,0), (0,100,50) and (0,300,50) yields (0,100,0) and
						// (0,300,50).
						section.Sort(new System.Comparison<Tekla.Structures.Geometry3d.Point>(PolygonGeometry.CompareByZ));
						points.Add(section[0]);
						if (section.Count > 2 && cs_net_lib.Compare.EQ(section[0].Y, section[1].Y))
						{
							points.Add(new Tekla.Structures.Geometry3d.Point(section[1].X, section[2].Y, section[1].Z));
						}
						else
						{
							points.Add(section[1]);
						}
					}
				}
			}
			else if (sections != null && sections.Count > 0 && sections[0] != null && sections[0].Count > 1)
			{
				System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point> section = sections[0];
				section.Sort(new System.Comparison<Tekla.Structures.Geometry3d.Point>(PolygonGeometry.CompareByZ));
				points.Add(section[0]);
				if (section.Count > 2 && cs_net_lib.Compare.EQ(section[0].Y, section[1].Y))
				{
					points.Add(new Tekla.Structures.Geometry3d.Point(section[1].X, section[2].Y, section[1].Z));
				}
				else
				{
					points.Add(section[1]);
				}
			}
			// The list element is copied out, changed and written back. This makes the new Part
			// reach the list even if FillerObject is a value type.
			if (copiedPart != null)
			{
				if (isLeft)
				{
					Constants.FillerObject filler = LeftMainFillerObjectList[0];
					filler.Part = copiedPart;
					LeftMainFillerObjectList[0] = filler;
				}
				else
				{
					Constants.FillerObject filler = RightMainFillerObjectList[0];
					filler.Part = copiedPart;
					RightMainFillerObjectList[0] = filler;
				}
				// Contains prevents a duplicate entry when the same part is the first filler on
				// both calls.
				if (inserted && !insertedParts.Contains(copiedPart))
				{
					insertedParts.Add(copiedPart);
				}
			}
			// Resets the per-cut state so the end-boundary cut starts clean and uses the last
			// filler of the same side.
			copiedPart = null;
			part = fillerObjects[fillerObjects.Count - 1].Part;
			inserted = false;
			sorted = false;
			sections = intersector.PlaneIntersectList(cs_net_lib.Intersect.GetPartFacesPoints(part, Tekla.Structures.Model.Solid.SolidCreationTypeEnum.NORMAL), endBoundaryLine.Point1, new Tekla.Structures.Geometry3d.Point(endBoundaryLine.Point1 + new Tekla.Structures.Geometry3d.Vector(0, 0, 100)), endBoundaryLine.Point2);
			if (sections != null && sections.Count > 0 && PolygonGeometry.AllZEqual(sections[0]))
			{
				sections = null;
			}
			if (sections != null && sections.Count > 0 && sections[0].Count > 4)
			{
				sections[0] = PolygonGeometry.SortAndTrimPoints(sections[0]);
				sorted = true;
			}
			if (sections == null || sections.Count <= 0 || sections[0] == null || sections[0].Count <= 3 && !sorted)
			{
				if (part is Tekla.Structures.Model.ContourPlate)
				{
					points.AddRange(GetPlateCorners(part as Tekla.Structures.Model.ContourPlate, false, endBoundaryPlane));
					usedPlateCorners = true;
				}
				else
				{
					copiedPart = part;
					copiedPart.Insert();
					inserted = true;
					Tekla.Structures.Model.Plane plane = new Tekla.Structures.Model.Plane();
					Tekla.Structures.Model.Fitting fitting = new Tekla.Structures.Model.Fitting();
					// Mirror of the base-side fitting: the plane is offset 500 in +X. If Point2
					// lies right of Point1, Point2 is the origin.
					plane.Origin = endBoundaryPlane.Origin + new Tekla.Structures.Geometry3d.Vector(500, 0, 0);
					if (cs_net_lib.Compare.GT(endBoundaryLine.Point2.X, endBoundaryLine.Point1.X))
					{
						plane.Origin = endBoundaryLine.Point2 + new Tekla.Structures.Geometry3d.Vector(500, 0, 0);
					}
					plane.AxisX = new Tekla.Structures.Geometry3d.Vector(0, 0, 100);
					plane.AxisY = new Tekla.Structures.Geometry3d.Vector(0, 100, 0);
					fitting.Plane = plane;
					fitting.Father = copiedPart;
					fitting.Insert();
					fittings.Add(fitting);
					sections = intersector.PlaneIntersectList(cs_net_lib.Intersect.GetPartFacesPoints(copiedPart, Tekla.Structures.Model.Solid.SolidCreationTypeEnum.NORMAL), endBoundaryLine.Point1, new Tekla.Structures.Geometry3d.Point(endBoundaryLine.Point1 + new Tekla.Structures.Geometry3d.Vector(0, 0, 100)), endBoundaryLine.Point2);
					if (sections != null && sections.Count > 0 && sections[0].Count > 4)
					{
						sections[0] = PolygonGeometry.SortAndTrimPoints(sections[0]);
					}
					if (sections != null && sections.Count > 0 && sections[0] != null && sections[0].Count > 1)
					{
						System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point> section = sections[0];
						section.Sort(new System.Comparison<Tekla.Structures.Geometry3d.Point>(PolygonGeometry.CompareByZ));
						points.Add(section[0]);
						if (section.Count > 2 && cs_net_lib.Compare.EQ(section[0].Y, section[1].Y))
						{
							points.Add(new Tekla.Structures.Geometry3d.Point(section[1].X, section[2].Y, section[1].Z));
						}
						else
						{
							points.Add(section[1]);
						}
					}
				}
			}
			else if (sections != null && sections.Count > 0 && sections[0] != null && sections[0].Count > 1)
			{
				System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point> section = sections[0];
				section.Sort(new System.Comparison<Tekla.Structures.Geometry3d.Point>(PolygonGeometry.CompareByZ));
				System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point> ordered = new System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point>();
				ordered.Add(section[0]);
				ordered.Add(section[1]);
				// The two lowest-Z points are ordered by Y, then by X. List.Sort is not stable, so
				// the X order decides and the Y order survives only by chance. The third lowest-Z
				// point is then appended, if present.
				ordered.Sort(new System.Comparison<Tekla.Structures.Geometry3d.Point>(PolygonGeometry.CompareByY));
				ordered.Sort(new System.Comparison<Tekla.Structures.Geometry3d.Point>(PolygonGeometry.CompareByX));
				if (section.Count > 2)
				{
					ordered.Add(section[2]);
				}
				points.Add(ordered[0]);
				if (section.Count > 2 && cs_net_lib.Compare.EQ(ordered[0].Y, ordered[1].Y))
				{
					points.Add(new Tekla.Structures.Geometry3d.Point(ordered[1].X, ordered[2].Y, ordered[1].Z));
				}
				else
				{
					points.Add(ordered[1]);
				}
			}
			// previousPoints was read before the caller assigns the return value, so this hands
			// back the side's earlier point list unchanged.
			if (points.Count == 0)
			{
				points = previousPoints;
			}
			if (copiedPart != null)
			{
				if (isLeft)
				{
					Constants.FillerObject filler = LeftMainFillerObjectList[LeftMainFillerObjectList.Count - 1];
					filler.Part = copiedPart;
					LeftMainFillerObjectList[LeftMainFillerObjectList.Count - 1] = filler;
				}
				else
				{
					Constants.FillerObject filler = RightMainFillerObjectList[RightMainFillerObjectList.Count - 1];
					filler.Part = copiedPart;
					RightMainFillerObjectList[RightMainFillerObjectList.Count - 1] = filler;
				}
				if (inserted)
				{
					if (!insertedParts.Contains(copiedPart))
					{
						insertedParts.Add(copiedPart);
					}
				}
			}
			return points;
		}
		
		/// <summary>
		/// Converts each nonzero slab angle setting to radians. For type 0, the setting is a
		/// percentage slope: with a nonzero middle slab length, a setting of 5 gives Atan(0.05),
		/// about 0.05 rad. For any other type, the stored field value is converted from degrees.
		/// </summary>
		private void ComputeAngles()
		{
			if (cs_net_lib.Compare.NZ(settings.LeftSlabAngle))
			{
				if (settings.LeftSlabAngleType != 0)
				{
					leftSlabAngle = cs_net_lib.Constants.DEG_TO_RAD * leftSlabAngle;
				}
				else
				{
					leftSlabAngle = System.Math.Atan(settings.LeftSlabAngle * 0.01 * leftMiddleSlabLength / leftMiddleSlabLength);
				}
			}
			if (cs_net_lib.Compare.NZ(settings.RightSlabAngle))
			{
				if (settings.RightSlabAngleType == 0)
				{
					rightSlabAngle = System.Math.Atan(settings.RightSlabAngle * 0.01 * rightMiddleSlabLength / rightMiddleSlabLength);
					// This early return skips the degree conversion below, making the two branches
					// exclusive.
					return;
				}
				rightSlabAngle = cs_net_lib.Constants.DEG_TO_RAD * rightSlabAngle;
			}
		}
		
		/// <summary>
		/// Appends the first points of each list to cornerPointsA and the last points to
		/// cornerPointsB. LeftMainObjList and RightMainObjList must be non-empty. The secondary
		/// lists must also be non-empty when the matching MainLeftSlab or MainRightSlab setting is
		/// 1.
		/// </summary>
		private void BuildPointLists()
		{
			cornerPointsA.Add(LeftMainObjList[0]);
			cornerPointsA.Add(RightMainObjList[0]);
			if (settings.MainLeftSlab == 1)
			{
				cornerPointsA.Add(LeftSecObjList[0]);
				cornerPointsB.Add(LeftSecObjList[LeftSecObjList.Count - 1]);
				cornerPointsA.Add(LeftSecInObjList[0]);
				cornerPointsB.Add(LeftSecInObjList[LeftSecInObjList.Count - 1]);
			}
			Constants.FillerObject filler;
			if (LeftMainFillerObjectList.Count > 0)
			{
				// The indices depend on whether the first filler is a contour plate. For a 4-point
				// list from a non-plate filler, A gets index 1 and B gets index 2. For a 6-point
				// list from a plate, A gets index 2 and B gets index 3.
				int firstIndex = 2;
				int lastOffset = 3;
				filler = LeftMainFillerObjectList[0];
				if (!(filler.Part is Tekla.Structures.Model.ContourPlate))
				{
					firstIndex = 1;
					lastOffset = 2;
				}
				cornerPointsA.Add(LeftMainObjList[firstIndex]);
				cornerPointsB.Add(LeftMainObjList[LeftMainObjList.Count - lastOffset]);
				if (settings.MainLeftSlab == 1)
				{
					cornerPointsA.Add(LeftSecInObjList[firstIndex]);
					cornerPointsB.Add(LeftSecInObjList[LeftSecInObjList.Count - lastOffset]);
				}
			}
			cornerPointsB.Add(LeftMainObjList[LeftMainObjList.Count - 1]);
			cornerPointsB.Add(RightMainObjList[RightMainObjList.Count - 1]);
			if (settings.MainRightSlab == 1)
			{
				cornerPointsA.Add(RightSecObjList[0]);
				cornerPointsB.Add(RightSecObjList[RightSecObjList.Count - 1]);
				cornerPointsA.Add(RightSecInObjList[0]);
				cornerPointsB.Add(RightSecInObjList[RightSecInObjList.Count - 1]);
			}
			if (RightMainFillerObjectList.Count > 0)
			{
				int firstIndex = 2;
				int lastOffset = 3;
				filler = RightMainFillerObjectList[0];
				if (!(filler.Part is Tekla.Structures.Model.ContourPlate))
				{
					firstIndex = 1;
					lastOffset = 2;
				}
				cornerPointsA.Add(RightMainObjList[firstIndex]);
				cornerPointsB.Add(RightMainObjList[RightMainObjList.Count - lastOffset]);
				if (settings.MainRightSlab == 1)
				{
					cornerPointsA.Add(RightSecInObjList[firstIndex]);
					cornerPointsB.Add(RightSecInObjList[RightSecInObjList.Count - lastOffset]);
				}
			}
		}
		
		/// <summary>
		/// Builds one vertical cutting plane through each line. The plane is spanned by the line's
		/// direction, flattened to XY, and an up axis.
		/// </summary>
		private void BuildCutPlanes()
		{
			Tekla.Structures.Geometry3d.Vector direction = new Tekla.Structures.Geometry3d.Vector(baseLine.Point2 - baseLine.Point1);
			direction.Normalize();
			// The up axis is global Z. It switches to Y only when the line runs mostly vertically,
			// meaning |Z| exceeds both |X| and |Y|, since Z would then nearly coincide with the
			// direction.
			Tekla.Structures.Geometry3d.Vector axisY = new Tekla.Structures.Geometry3d.Vector(0, 0, 1);
			if (cs_net_lib.Compare.GT(System.Math.Abs(direction.Z), System.Math.Abs(direction.Y)))
			{
				if (cs_net_lib.Compare.GT(System.Math.Abs(direction.Z), System.Math.Abs(direction.X)))
				{
					axisY = new Tekla.Structures.Geometry3d.Vector(0, 1, 0);
				}
			}
			// The Z component is zeroed after normalizing and not renormalized. The plane's X axis
			// is therefore horizontal but can be shorter than unit length.
			direction.Z = 0;
			baseLinePlane = new Tekla.Structures.Geometry3d.GeometricPlane(baseLine.Point1, direction, axisY);
			direction = new Tekla.Structures.Geometry3d.Vector(endBoundaryLine.Point2 - endBoundaryLine.Point1);
			direction.Normalize();
			axisY = new Tekla.Structures.Geometry3d.Vector(0, 0, 1);
			if (cs_net_lib.Compare.GT(System.Math.Abs(direction.Z), System.Math.Abs(direction.Y)))
			{
				if (cs_net_lib.Compare.GT(System.Math.Abs(direction.Z), System.Math.Abs(direction.X)))
				{
					axisY = new Tekla.Structures.Geometry3d.Vector(0, 1, 0);
				}
			}
			direction.Z = 0;
			endBoundaryPlane = new Tekla.Structures.Geometry3d.GeometricPlane(endBoundaryLine.Point1, direction, axisY);
		}
		
		/// <summary>
		/// Trims a contour at the plane and returns the boundary points. index is a start hint that
		/// is moved and handed back by ref. Copies of used points go to cutPoints when it is not
		/// null. cutType is updated only when GetCutWithPlane reports a cut. isStart selects which
		/// end of the contours is used, and isOpposite flips that choice.
		/// </summary>
		private System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point> ClipContourByPlane(System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point> contour, Tekla.Structures.Geometry3d.GeometricPlane plane, bool isStart, System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point> otherContour, ref int index, ref System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point> cutPoints, bool isOpposite, ref Constants.CutWithPlane cutType, bool appendContourPointLast = false)
		{
			System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point> result = new System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point>();
			// With no usable index, the result is a single point. It is either the matching end of
			// otherContour or the plane crossing of the segment joining the two contours' ends. It
			// is empty if that crossing is null.
			if (index < 0 || index >= contour.Count)
			{
				Tekla.Structures.Geometry3d.Point endPoint;
				if (isStart)
				{
					if (isOpposite)
					{
						endPoint = otherContour[otherContour.Count - 1];
					}
					else
					{
						endPoint = FiligreeGeometry.GetSegmentPlaneIntersection(contour[0], otherContour[0], plane, isStart);
					}
				}
				else if (isOpposite)
				{
					endPoint = otherContour[0];
				}
				else
				{
					endPoint = FiligreeGeometry.GetSegmentPlaneIntersection(contour[contour.Count - 1], otherContour[otherContour.Count - 1], plane, isStart);
				}
				if (endPoint != null)
				{
					result.Add(endPoint);
				}
				return result;
			}
			if (isStart)
			{
				// For a start cut, the walk goes down until a point lies at or left of the plane
				// origin X. For an end cut, it goes up until a point lies at or right of it. The
				// index may leave the range, which skips the intersection below.
				while (cs_net_lib.Compare.GT(contour[index].X, plane.Origin.X))
				{
					index = index - 1;
					if (index < 0)
					{
						break;
					}
				}
			}
			else
			{
				while (cs_net_lib.Compare.LT(contour[index].X, plane.Origin.X))
				{
					index = index + 1;
					if (index == contour.Count)
					{
						break;
					}
				}
			}
			Constants.CutWithPlane cut = Constants.CutWithPlane.NoCut;
			if (index >= 0 && index < contour.Count)
			{
				if (isStart && !isOpposite || !isStart && isOpposite)
				{
					// The index is clamped so the segment index..index+1 stays in bounds. The
					// other branch steps forward from 0 so index-1 is valid.
					if (index == contour.Count - 1)
					{
						index = index - 1;
					}
					result.Add(Tekla.Structures.Geometry3d.Intersection.LineToPlane(new Tekla.Structures.Geometry3d.Line(contour[index], contour[index + 1]), plane));
				}
				else
				{
					if (index == 0)
					{
						index = index + 1;
					}
					result.Add(Tekla.Structures.Geometry3d.Intersection.LineToPlane(new Tekla.Structures.Geometry3d.Line(contour[index - 1], contour[index]), plane));
				}
				// When useDefaultProcedure is off, the crossing point is classified. If it is a
				// cut, the point is removed and the cut kind is reported through cutType instead
				// of being returned.
				if (!useDefaultProcedure)
				{
					cut = FiligreeGeometry.GetCutWithPlane(result[result.Count - 1], contour, true);
					if (cut != Constants.CutWithPlane.NoCut)
					{
						result.RemoveAt(result.Count - 1);
						cutType = cut;
					}
				}
				if (cut == Constants.CutWithPlane.NoCut && cutPoints != null)
				{
					cutPoints.Add(new Tekla.Structures.Geometry3d.Point(result[result.Count - 1]));
				}
			}
			// Contour end points are added for opposite cuts, when a cut was found, or when the
			// walk left the contour. A start-plane cut, or an uncut start or opposite-end clip,
			// uses the first point. Every other case uses the last point.
			if (isOpposite || cut != Constants.CutWithPlane.NoCut || index < 0 || index >= contour.Count)
			{
				Tekla.Structures.Geometry3d.Point contourPoint = null;
				if (cut == Constants.CutWithPlane.CutStartPlane || cut == Constants.CutWithPlane.NoCut && (isStart && !isOpposite || isOpposite && !isStart))
				{
					// The end point is kept only if it lies on the retained side of the plane.
					// With appendContourPointLast, it is added after the connecting crossing
					// instead of before it.
					if (cs_net_lib.Compare.GE(contour[0].X, plane.Origin.X))
					{
						if (appendContourPointLast)
						{
							contourPoint = contour[0];
						}
						else
						{
							result.Add(contour[0]);
						}
						if (cutPoints != null)
						{
							cutPoints.Add(new Tekla.Structures.Geometry3d.Point(contour[0]));
						}
					}
					Tekla.Structures.Geometry3d.Point intersection = FiligreeGeometry.GetSegmentPlaneIntersection(contour[0], otherContour[0], plane, isStart);
					if (intersection != null)
					{
						result.Add(intersection);
					}
					if (contourPoint != null)
					{
						result.Add(contourPoint);
					}
				}
				else
				{
					if (cs_net_lib.Compare.LE(contour[contour.Count - 1].X, plane.Origin.X))
					{
						if (appendContourPointLast)
						{
							contourPoint = contour[contour.Count - 1];
						}
						else
						{
							result.Add(contour[contour.Count - 1]);
						}
						if (cutPoints != null)
						{
							cutPoints.Add(new Tekla.Structures.Geometry3d.Point(contour[contour.Count - 1]));
						}
					}
					Tekla.Structures.Geometry3d.Point intersection = FiligreeGeometry.GetSegmentPlaneIntersection(contour[contour.Count - 1], otherContour[otherContour.Count - 1], plane, isStart);
					if (intersection != null)
					{
						result.Add(intersection);
					}
					if (contourPoint != null)
					{
						result.Add(contourPoint);
					}
				}
				// Two trailing points within 15 of each other are merged. When the contour point
				// was deferred to the end, the earlier of the two is dropped, so the contour point
				// survives.
				if (result.Count > 1 && cs_net_lib.Compare.LE(Tekla.Structures.Geometry3d.Distance.PointToPoint(result[result.Count - 1], result[result.Count - 2]), 15))
				{
					if (contourPoint == null)
					{
						result.RemoveAt(result.Count - 1);
					}
					else
					{
						result.RemoveAt(result.Count - 2);
					}
				}
			}
			result = FiligreeGeometry.FilterPointsInBounds(result, contour, otherContour);
			return result;
		}
	}
}
