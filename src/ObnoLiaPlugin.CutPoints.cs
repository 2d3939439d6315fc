/*
 * Computes where a vertical cutting plane meets the parts of a slab element, returning the corner
 * points of the cut. It also places the cutting planes for the slab sides. BuildCutPoints first
 * intersects the given point lists or part geometry with the plane. If that yields at least two
 * points, it builds the cut from the two lowest of them. Otherwise it clips the Origins contour
 * against the plane. Along the way it writes back through its ref parameters (cutPoints,
 * degenerated, idstart, cutwithplane). SetupSlabPlanes sets the useDefaultProcedure field that
 * BuildCutPoints reads, and then places one to three planes through BuildSlabOutline.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Plugins;
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Filtering;
using Tekla.Structures.Filtering.Categories;
using cs_net_lib;
using Path = System.Collections.Generic.List<ClipperLib.IntPoint>;
using Tekla.Structures.Model.Operations;

namespace ObnoLia
{
	public partial class ObnoLiaPlugin : PluginBase
	{
		#region BuildCutPoints
		/// <summary>
		/// Returns the cut points for one plane; plus selects which side of the plane (in X) is
		/// kept. The result holds at most three points: an optional corner, the end point on the
		/// segment from Origins to otherContour, and a recess corner that is appended last when
		/// forceCutPlateInRecess is set. Points pushed into result are also added to cutPoints when
		/// it is not null. The only exceptions are the deferred recess corners and the end points
		/// taken from otherContour.
		/// </summary>
		private List<Point> BuildCutPoints(List<Part> partList,
		                                   List<Point> Origins,
		                                   List<Point> otherContour,
		                                   List<List<Point>> intersections,
		                                   GeometricPlane pl,
		                                   bool plus,
		                                   double offsetLength,
		                                   ref List<Point> cutPoints,
		                                   bool isDiagonalBeam,
		                                   ref bool degenerated,
		                                   ref int idstart,
		                                   bool isDiagonalElement,
		                                   ref Constants.CutWithPlane cutwithplane,
		                                   bool forceCutPlateInRecess = false)
		{
			#region Setting up the variables
			// Collects the returned points in order; an empty list means no cut point was found.
			List<Point> result = new List<Point>();
			// Stays true only when the part intersection cannot give two usable points, in which
			// case the contour in Origins decides the cut.
			bool useOrigins = true;
			
			// current0 may later switch to partList[1]; its type is checked at the ContourPlate
			// test below.
			Part current0 = partList[0];
			List<Point> point0 = intersections[0];
			
			List<List<Point>> interBeam = null;
			cs_net_lib.Intersect.PlaneSolidIntersect intsCal = new cs_net_lib.Intersect.PlaneSolidIntersect(model);
			#endregion
			
			#region Intersecting the beam faces with the plane
			// Precomputed point lists take priority; part solids are only queried when
			// intersections[0] is null.
			if (point0 != null)
			{
				List<Point> interPoints = FiligreeGeometry.GetPlaneIntersectionPoints(point0, pl);
				if (interPoints.Count > 0)
				{
					interBeam = new List<List<Point>>();
					interBeam.Add(interPoints);
				}
				// A second precomputed list is intersected as well; its points form a separate
				// polygon in interBeam.
				if (intersections.Count > 1 && intersections[1] != null)
				{
					interPoints = FiligreeGeometry.GetPlaneIntersectionPoints(intersections[1], pl);
					if (interPoints.Count > 0)
					{
						if (interBeam == null)
						{
							interBeam = new List<List<Point>>();
						}
						interBeam.Add(interPoints);
					}
				}
			}
			else
			{
				// The three points span a plane through pl.Origin parallel to the Y and Z axes, so
				// only pl.Origin is used here, not pl's normal.
				interBeam = intsCal.PlaneIntersectList(cs_net_lib.Intersect.GetPartFacesPoints(current0,
				                                                                               Solid.SolidCreationTypeEnum.HIGH_ACCURACY),
				                                       pl.Origin,
				                                       new Point(pl.Origin + new Vector(0, 0, 100)),
				                                       new Point(pl.Origin + new Vector(0, 100, 0)));
				// If returns empty (=complete surface) or two faces
				if (interBeam.Count > 1 || interBeam.Count == 0)
				{
					// When the first part gives zero or several polygons, the second part is tried
					// and the first part's first polygon is merged into the new result.
					if (partList.Count > 1)
					{
						current0 = partList[1];
						List<Point> firstPartPoints = new List<Point>();
						if (interBeam.Count > 0)
						{
							firstPartPoints.AddRange(interBeam[0]);
						}
						interBeam = intsCal.PlaneIntersectList(cs_net_lib.Intersect.GetPartFacesPoints(current0,
						                                                                               Solid.SolidCreationTypeEnum.HIGH_ACCURACY),
						                                       pl.Origin,
						                                       new Point(pl.Origin + new Vector(0,	0, 100)),
						                                       new Point(pl.Origin + new Vector(0, 100, 0)));
						// Merging into polygon 0 matters because only interBeam[0] is used for the
						// cut further down.
						if (interBeam.Count > 0)
						{
							interBeam[0].AddRange(firstPartPoints);
						}
						else if (firstPartPoints.Count > 0)
						{
							interBeam.Add(firstPartPoints);
						}
					}
				}
			}
			#endregion
			
			#region Intersecting the beam solids when the faces gave nothing
			Point Pt1 = null;
			Point Pt2 = null;
			// Fallback using solid-face intersection when the face-based or precomputed
			// intersection found nothing; only the first section of each part is kept.
			if ((interBeam == null) || interBeam.Count <= 0)
			{
				if (interBeam == null)
				{
					interBeam = new List<List<Point>>();
				}
				ArrayList sections = PolygonGeometry.IntersectSolidFaces(partList[0].GetSolid(),
				                                                         pl.Origin,
				                                                         new Point(pl.Origin + new Vector(0, 0, 100)),
				                                                         new Point(pl.Origin + new Vector(0, 100, 0)));
				if (sections.Count > 0)
				{
					ArrayList section = sections[0] as ArrayList;
					List<Point> sectionPoints = new List<Point>();
					for (int k = 0; k < section.Count; k++)
					{
						sectionPoints.Add(section[k] as Point);
					}
					interBeam.Add(sectionPoints);
				}
				// Unlike the branch above, the second part is added here regardless of what the
				// first part gave, as a second polygon.
				if (partList.Count > 1)
				{
					current0 = partList[1];
					sections = PolygonGeometry.IntersectSolidFaces(current0.GetSolid(),
					                                               pl.Origin,
					                                               new Point(pl.Origin + new Vector(0, 0, 100)),
					                                               new Point(pl.Origin + new Vector(0, 100, 0)));
					if (sections.Count > 0)
					{
						ArrayList section = sections[0] as ArrayList;
						List<Point> sectionPoints = new List<Point>();
						for (int k = 0; k < section.Count; k++)
						{
							sectionPoints.Add(section[k] as Point);
						}
						interBeam.Add(sectionPoints);
					}
				}
			}
			
			// Polygons with more than four points are sorted and trimmed before the lowest points
			// are picked.
			if ((interBeam != null) && interBeam.Count > 0 && interBeam[0].Count > 4)
			{
				interBeam[0] = PolygonGeometry.SortAndTrimPoints(interBeam[0]);
			}
			#endregion
			
			#region DIRECTION AND TYPE OF THE CUT
			Constants.CutWithPlane planeCut = Constants.CutWithPlane.NoCut; // Initializing
			
			// At least two points are needed so that both Pt1 and Pt2 exist after sorting.
			if ((interBeam != null) && interBeam.Count > 0 && interBeam[0] != null && interBeam[0].Count > 1)
			{
				List<Point> min_max0 = interBeam[0];
				// Sorts the list in place by Z, so interBeam[0] is reordered as a side effect.
				min_max0.Sort(PolygonGeometry.CompareByZ);
				Pt1 = min_max0[0]; // the lower point
				Pt2 = min_max0[1];
				// From here on the contour-clipping section is skipped unless the ContourPlate
				// case below resets this flag.
				useOrigins = false;
				
				if ((Pt1 != null) && (Pt2 != null))
				{
					double pointY = Pt1.Y;
					double pointZ = Pt1.Z;
					// Decides from the lowest point whether the cut falls on the start or end
					// plane of the Origins contour; a found cut is reported to the caller through
					// cutwithplane.
					planeCut = FiligreeGeometry.GetCutWithPlane(Pt1, Origins, false);
					#region Taking cutplane into account
					if (planeCut != Constants.CutWithPlane.NoCut)
					{
						cutwithplane = planeCut;
					}
					#endregion
					if (isDiagonalElement || planeCut != Constants.CutWithPlane.NoCut)
					{
						Point recessPoint = null;
						// Exactly two points on a contour plate do not define the cut, so control
						// falls through to clipping Origins.
						if (min_max0.Count == 2 && current0 is ContourPlate)
						{
							useOrigins = true;
						}
						else
						{
							bool inside = false;
							// Uses the first pair of Origins (start) or the last pair (end) as the
							// corner source, but only while idstart is still a valid index.
							if (idstart >= 0 && idstart < Origins.Count && Origins.Count > 1)
							{
								// Without a detected plane cut, the side comes from plus and
								// isDiagonalElement. This gives the start side exactly when plus
								// differs from isDiagonalElement.
								if (planeCut == Constants.CutWithPlane.CutStartPlane
								    || (planeCut == Constants.CutWithPlane.NoCut
								        && ((plus && !isDiagonalElement) || (isDiagonalElement && !plus))))
								{
									Pt1 = new Point(Origins[0]);
									Pt2 = new Point(Origins[1]);
								}
								else
								{
									Pt1 = new Point(Origins[Origins.Count - 1]);
									Pt2 = new Point(Origins[Origins.Count - 2]);
								}
								// The corner takes the higher Z of the pair. For Y it takes the
								// larger value on a diagonal beam and the smaller value otherwise.
								// X comes from whichever point supplied that Y.
								pointZ = Pt1.Z;
								pointY = Pt1.Y;
								if (Compare.GT(Pt2.Z, Pt1.Z))
								{
									pointZ = Pt2.Z;
								}
								if ((Pt2 != null) &&
								    ((isDiagonalBeam && Compare.GT(Pt2.Y, pointY))
								     || (!isDiagonalBeam && Compare.LT(Pt2.Y, pointY))))
								{
									pointY = Pt2.Y;
									// With a recess, the corner is held back so that it ends up
									// after the end point in result; cutPoints still receives it
									// now.
									if (forceCutPlateInRecess) //not calculation Y yet.
									{
										recessPoint = new Point(Pt2.X,
										                        pointY,
										                        pointZ);
									}
									else
									{
										result.Add(new Point(Pt2.X,
										                     pointY,
										                     pointZ));
									}
									if (cutPoints != null)
									{
										cutPoints.Add(new Point(Pt2.X,
										                        pointY,
										                        pointZ));
									}
								}
								else
								{
									if (forceCutPlateInRecess) //not calculation Y yet.
									{
										recessPoint = new Point(Pt1.X,
										                        pointY,
										                        pointZ);
									}
									else
									{
										result.Add(new Point(Pt1.X,
										                     pointY,
										                     pointZ));
									}
									if (cutPoints != null)
									{
										cutPoints.Add(new Point(Pt1.X,
										                        pointY,
										                        pointZ));
									}
								}
								// Moving idstart to -1 (plus) or Origins.Count (minus) makes later
								// checks of the form (plus && idstart >= 0) or (!plus && idstart <
								// Origins.Count) fail for this side.
								if (!isDiagonalElement)
								{
									if ((planeCut == Constants.CutWithPlane.CutStartPlane && plus) ||
									    (planeCut == Constants.CutWithPlane.CutEndPlane && !plus))
									{
										inside = true;
										idstart = -1;
										if (!plus)
										{
											idstart = Origins.Count;
										}
									}
								}
							}
							// The end point lies where the edge from the Origins end to the
							// matching otherContour end crosses the plane.
							Point endPoint = null;
							if (planeCut == Constants.CutWithPlane.CutStartPlane
							    || (planeCut == Constants.CutWithPlane.NoCut
							        && ((plus && !isDiagonalElement) || (isDiagonalElement && !plus))))
							{
								endPoint = FiligreeGeometry.GetSegmentPlaneIntersection(Origins[0],
								                                                        otherContour[0],
								                                                        pl,
								                                                        plus);
								if (!isDiagonalElement && inside)
								{
									idstart = -1;
								}
							}
							else
							{
								endPoint = FiligreeGeometry.GetSegmentPlaneIntersection(Origins[Origins.Count - 1],
								                                                        otherContour[otherContour.Count - 1],
								                                                        pl,
								                                                        plus);
								if (!isDiagonalElement && inside)
								{
									idstart = Origins.Count;
								}
							}
							if (endPoint != null)
							{
								result.Add(endPoint);
							}
							// The recess corner goes after the end point, so for a recess the
							// order is end point first, then corner.
							if (forceCutPlateInRecess && recessPoint != null)
							{
								result.Add(recessPoint);
							}
						}
					}
					else
					{
						// Plain case: one point at the lower intersection point's X. It takes the
						// larger Y on a diagonal beam, moved inward by offsetLength. Example:
						// Pt1.Y = 500 and Pt2.Y = 800 with offsetLength 20 gives Y = 780.
						if (isDiagonalBeam)
						{
							if (Compare.GT(Pt2.Y, Pt1.Y))
							{ // point lowest first
								pointY = Pt2.Y;
								pointZ = Pt2.Z;
							}
							result.Add(new Point(Pt1.X,
							                     pointY - offsetLength,
							                     pointZ));
						}
						else
						{
							// Non-diagonal beam: takes the smaller Y and moves it outward.
							// Example: Pt1.Y = 500, Pt2.Y = 300 and offsetLength 20 give Y = 320.
							if (Compare.LT(Pt2.Y, Pt1.Y))
							{
								pointY = Pt2.Y;
								pointZ = Pt2.Z;
							}
							result.Add(new Point(Pt1.X,
							                     pointY + offsetLength,
							                     pointZ));
						}
						// A point was found, so degenerated is cleared; in this branch only,
						// result[0] is copied to cutPoints.
						degenerated = false;
						if (cutPoints != null)
						{
							cutPoints.Add(result[0]);
						}
					}
				}
			}
			#endregion
			
			if (!useOrigins)
			{
				return result;
			}
			
			Point P2A = null;
			Point P1A = null;
			// A contour needs at least one segment (two points) to be clipped.
			if (Origins.Count <= 1)
			{
				return result;
			}
			
			#region	Variable changes UP_LEFT UP_RIGHT
			// Default side choice matches the rule used above: start when plus differs from
			// isDiagonalElement.
			bool isStartDiagonal = (plus && !isDiagonalElement) || (isDiagonalElement && !plus);
			// Under slab adjustment (non-diagonal) or with more than four origins, the side is
			// picked geometrically. It is whichever end of Origins lies nearer in X to the plane
			// origin; a tie goes to the start.
			if ((!useDefaultProcedure && !isDiagonalElement) || Origins.Count > 4)
			{
				isStartDiagonal = Compare.LE(Math.Abs(Distance.PointToPoint(new Point(Origins[0].X, 0), new Point(pl.Origin.X, 0))),
				                             Math.Abs(Distance.PointToPoint(new Point(Origins[Origins.Count - 1].X, 0), new Point(pl.Origin.X, 0))));
			}
			#endregion
			
			#region DEFINING POINTS WITH LOWEST X
			if (isStartDiagonal)
			{
				Pt1 = new Point(Origins[0]);
				Pt2 = new Point(Origins[1]);
			}
			else
			{
				Pt1 = new Point(Origins[Origins.Count - 1]);
				Pt2 = new Point(Origins[Origins.Count - 2]);
			}
			// PPL and PL default to copies of the first pair and are only clipped when
			// useSecondPair is set.
			Point PPL = new Point(Pt1);
			Point PL = new Point(Pt2);
			bool useSecondPair = false;
			#region Diagonals with many contourpoints taken into account
			// Longer contours also clip the next pair inward: Origins[2]/[3] at the start, or
			// Count-3/Count-4 at the end. The second pair is always used from eight points up.
			// Below eight, it is used only if it lies no farther from Pt1 than the opposite pair.
			if (Origins.Count > 4)
			{
				if (isStartDiagonal)
				{
					if ((Origins.Count >= 8) ||
					    (Origins.Count < 8 && Compare.LE(Distance.PointToPoint(Pt1, Origins[2]),
					                                     Distance.PointToPoint(Pt1, Origins[Origins.Count - 4]))))
					{
						PPL = new Point(Origins[2]);
						PL = new Point(Origins[3]);
						useSecondPair = true;
					}
				}
				else
				{
					if ((Origins.Count >= 8) ||
					    (Origins.Count < 8 && Compare.LE(Distance.PointToPoint(Pt1, Origins[Origins.Count - 3]),
					                                     Distance.PointToPoint(Pt1, Origins[2]))))
					{
						PPL = new Point(Origins[Origins.Count - 3]);
						PL = new Point(Origins[Origins.Count - 4]);
						useSecondPair = true;
					}
				}
			}
			#endregion
			#region Cutting 1st point-pair in plane
			// The pair is clipped to the plane. If the end point already lies on the kept side (X
			// at or below the plane point for plus, at or above it for minus), it is replaced by
			// the intersection. Otherwise it is remembered in P2A as an unclipped corner.
			Point planePoint = FiligreeGeometry.GetSegmentPlaneIntersection(Pt1, Pt2, pl, plus);
			if (planePoint != null)
			{
				degenerated = false;
				if ((plus && Compare.LE(Pt1.X, planePoint.X)) || (!plus && Compare.GE(Pt1.X, planePoint.X)))
				{
					Pt1 = planePoint;
				}
				else
				{
					P2A = Pt1;
				}
			}
			else
			{
				// No intersection means the segment lies entirely on one side, so Pt1 is kept as a
				// corner candidate.
				P2A = Pt1;
			}
			#endregion
			#region Cutting 2nd point-pair in plane
			if (useSecondPair)
			{
				planePoint = FiligreeGeometry.GetSegmentPlaneIntersection(PPL, PL, pl, plus);
				if (planePoint != null)
				{
					degenerated = false;
					if ((plus && Compare.LE(PPL.X, planePoint.X)) || (!plus && Compare.GE(PPL.X, planePoint.X)))
					{
						Pt2 = planePoint;
					}
					else
					{
						P1A = PPL;
					}
				}
				else
				{
					// Without a crossing, Pt2 also becomes PPL so later Z, X and Y comparisons use
					// the second pair's point.
					P1A = PPL;
					Pt2 = PPL;
				}
			}
			#endregion
			#endregion
			
			#region PLANE CLIPPING DIAGONAL ELEMENT
			double splitBeamX1 = Pt1.X;
			double splitBeamY1 = Pt1.Y;
			double splitBeamZ1 = Pt1.Z;
			
			#region No intersection with plane anymore
			// Both pairs were clipped to the plane, so no contour corner remains outside it.
			if ((P2A == null) && (P1A == null))
			{
				// While the side is still open (idstart in range), a single point is built: the
				// higher Z, the X nearest the kept side (smaller for plus, larger for minus), and
				// the Y chosen per beam type.
				if ((plus && idstart >= 0) || (!plus && idstart < Origins.Count))
				{
					if (Compare.GT(Pt2.Z, Pt1.Z))
					{
						splitBeamZ1 = Pt2.Z;
					}
					if ((plus && Compare.LT(Pt2.X, Pt1.X)) || (!plus && Compare.GT(Pt2.X, Pt1.X)))
					{
						splitBeamX1 = Pt2.X;
					}
					if (isDiagonalBeam)
					{
						if (Compare.GT(Pt2.Y, Pt1.Y))
						{
							splitBeamY1 = Pt2.Y;
						}
						result.Add(new Point(splitBeamX1, splitBeamY1, splitBeamZ1));
					}
					else
					{
						if (Compare.LT(Pt2.Y, Pt1.Y))
						{
							splitBeamY1 = Pt2.Y;
						}
						result.Add(new Point(splitBeamX1, splitBeamY1, splitBeamZ1));
					}
					if (result.Count > 0 && cutPoints != null)
					{
						cutPoints.Add(result[0]);
					}
					return result;
				}
				// Side already consumed: the only point is where the end edge toward otherContour
				// crosses the plane, and idstart is moved out of range.
				planePoint = null;
				if (plus)
				{
					planePoint = FiligreeGeometry.GetSegmentPlaneIntersection(Origins[0], otherContour[0], pl, plus);
					idstart = -1;
				}
				else
				{
					planePoint = FiligreeGeometry.GetSegmentPlaneIntersection(Origins[Origins.Count - 1], otherContour[otherContour.Count - 1], pl, plus);
					idstart = Origins.Count;
				}
				if (planePoint != null)
				{
					result.Add(planePoint);
				}
				return result;
			}
			#endregion
			
			Point recessCorner = null;
			// Re-evaluates the cut plane from the clipped Pt1, this time with the flag that also
			// covers triangular parts, and reports a found cut through cutwithplane.
			planeCut = FiligreeGeometry.GetCutWithPlane(Pt1, Origins, true); // cutplane decider on triangular parts too
			#region Taking cutplane into account
			if (planeCut != Constants.CutWithPlane.NoCut)
			{
				cutwithplane = planeCut;
			}
			#endregion
			// Reaching this point means at least one corner candidate is set, because the block
			// above returns when both are null.
			if (P2A != null || P1A != null)
			{
				if ((plus && idstart >= 0)  || (!plus && idstart < Origins.Count))
				{
					// A missing candidate falls back to the clipped point of its pair, so both are
					// defined for the comparisons below.
					if (P2A == null)
					{
						P2A = Pt1;
					}
					if (P1A == null)
					{
						P1A = Pt2;
					}
					
					// A corner point is emitted only when a cut plane was detected. It uses the
					// same Z/Y selection as in the intersection branch and is deferred when
					// forceCutPlateInRecess is set.
					if (planeCut != Constants.CutWithPlane.NoCut) // there had to be a cutplane
					{
						splitBeamZ1 = P2A.Z;
						if (P1A != null && Compare.GT(P1A.Z, P2A.Z))
						{
							splitBeamZ1 = P1A.Z;
						}
						splitBeamY1 = P2A.Y;
						if ((P1A != null) &&
						    ((isDiagonalBeam && Compare.GT(P1A.Y, splitBeamY1))
						     || (!isDiagonalBeam && Compare.LT(P1A.Y, splitBeamY1))))
						{
							splitBeamY1 = P1A.Y;
							if (forceCutPlateInRecess)
							{
								recessCorner = new Point(P1A.X, splitBeamY1, splitBeamZ1);
							}
							else
							{
								result.Add(new Point(P1A.X, splitBeamY1, splitBeamZ1));
							}
							if (cutPoints != null)
							{
								cutPoints.Add(new Point(P1A.X, splitBeamY1, splitBeamZ1));
							}
						}
						else
						{
							if (forceCutPlateInRecess)
							{
								recessCorner = new Point(P2A.X, splitBeamY1, splitBeamZ1);
							}
							else
							{
								result.Add(new Point(P2A.X, splitBeamY1, splitBeamZ1));
							}
							if (cutPoints != null)
							{
								cutPoints.Add(new Point(P2A.X, splitBeamY1, splitBeamZ1));
							}
						}
						// In default procedure the side is always closed after a corner. Under
						// slab adjustment it is closed only when the cut plane matches the kept
						// side.
						if (useDefaultProcedure ||
						    (!useDefaultProcedure &&
						     ((planeCut == Constants.CutWithPlane.CutStartPlane && plus)
						      || (planeCut == Constants.CutWithPlane.CutEndPlane && !plus))))
						{
							idstart = -1;
							if (!plus)
							{
								idstart = Origins.Count;
							}
						}
					}
				}
			}
			
			if (P2A != null || P1A != null)
			{
				planePoint = null;
				// The end point comes from the start edge when the start plane is cut, and from
				// the end edge in every other case, including NoCut.
				if (planeCut == Constants.CutWithPlane.CutStartPlane)
				{
					planePoint = FiligreeGeometry.GetSegmentPlaneIntersection(Origins[0], otherContour[0], pl, plus);
					if (plus)
					{
						idstart = -1;
					}
				}
				else
				{
					planePoint = FiligreeGeometry.GetSegmentPlaneIntersection(Origins[Origins.Count - 1], otherContour[otherContour.Count - 1], pl, plus);
					if (!plus)
					{
						idstart = Origins.Count;
					}
				}
				if (planePoint != null)
				{
					result.Add(planePoint);
				}
			}
			// The recess corner is appended last, after the end point.
			if (forceCutPlateInRecess && recessCorner != null)
			{
				result.Add(recessCorner);
			}
			#endregion
			
			// For long contours clipped at the end opposite to plus, idstart is set to 0 as the
			// caller's resume index.
			if (Origins.Count > 4)
			{
				if (plus != isStartDiagonal)
				{
					idstart = 0;
				}
			}
			
			return result;
		}
		#endregion

		#region SetupSlabPlanes
		/// <summary>
		/// x and y are the X positions of the two side planes when a slab adjustment exists; in the
		/// default procedure both are ignored.
		/// </summary>
		private void SetupSlabPlanes(double x,
		                             double y)  {
			Vector shift = new Vector(-1, 0, 0);
			Point origin = new Point();
			
			#region determine need of using default procedure
			bool hasSlabAdjustment = FiligreeGeometry.HasAnySlabAdjustment(settings.SlabDefinition1,
			                                                               settings.SlabDefinition2,
			                                                               settings.SlabDefinition3,
			                                                               settings.SlabDefinition4,
			                                                               settings.SlabDefinition5);
			// This field is shared with BuildCutPoints, where it changes the side choice and when
			// idstart is closed.
			useDefaultProcedure = !hasSlabAdjustment;
			#endregion

			int otherMaxColumnNumber;
			int maxColumnNumber = FiligreeGeometry.GetMaxColumnNumber(settings.SlabDefinition1,
			                                                          settings.SlabDefinition2,
			                                                          settings.SlabDefinition3,
			                                                          settings.SlabDefinition4,
			                                                          settings.SlabDefinition5,
			                                                          generatedSlabDefinition, out otherMaxColumnNumber);
			
			// Direction and diagonal flag are only read from the slab definitions when some
			// adjustment exists; otherwise they stay Default and false.
			Constants.SlabDirection slabDirection = Constants.SlabDirection.Default;
			bool diag = false;
			if(!useDefaultProcedure)
				slabDirection = FiligreeGeometry.GetSlabDirection(settings.SlabDefinition1,
				                                                  settings.SlabDefinition2,
				                                                  settings.SlabDefinition3,
				                                                  settings.SlabDefinition4,
				                                                  settings.SlabDefinition5, ref diag);
			
			// Example: Spacing 200 puts the first default plane at X = -100 and the second at X =
			// +100, leaving a gap equal to the spacing.
			if (useDefaultProcedure == true && settings.Spacing > 0.0)
			{
				shift *= settings.Spacing / 2.0;
				origin += shift;
			}
			
			// The plane is spanned by Z and Y, so each slab side is a plane of constant X at
			// origin.X.
			GeometricPlane pl = new GeometricPlane(origin, new Vector(0,0,1), new Vector(0,1,0));
			
			#region No custom beam
			if (useDefaultProcedure == true)
			{
				// No custom beam define side #1
				BuildSlabOutline(origin, true, ref pl, null, maxColumnNumber, otherMaxColumnNumber, true, false, null);
				
				#region Default port #1
				shift = new Vector(1, 0, 0);
				origin = new Point();
				
				if (Compare.GT(settings.Spacing, 0.0))
				{
					shift *= settings.Spacing / 2.0;
					origin += shift;
				}
				pl.Origin = origin;
				#endregion
				
				// No custom beam define side #2
				BuildSlabOutline(origin, false, ref pl, null, maxColumnNumber, otherMaxColumnNumber, true, false, null);
				// The default procedure ends after the two symmetric sides; none of the direction
				// handling below applies.
				return;
			}
			#endregion
									
			#region Managing side intersections
			Point pt1 = null;
			
			#region Default case 1
			// The x-side plane is built unless only the start direction applies, or the slab is
			// diagonal in both directions. The end-direction flag is passed through, with y given
			// as an extra point.
			if (slabDirection != Constants.SlabDirection.StartDirection && !(diag && slabDirection == Constants.SlabDirection.BothDirections))
			{
				origin.X = x;
				pl.Origin = origin;
				BuildSlabOutline(origin, false, ref pl, pt1, maxColumnNumber, otherMaxColumnNumber, slabDirection == Constants.SlabDirection.EndDirection,
				                 false, new Point(y, 0.0, 0.0));
			}
			#endregion

			// Copies the plane origin as it stands after the call above. BuildSlabOutline receives
			// pl by ref, so the copy reflects any change it made.
			pt1 = new Point(pl.Origin);
			
			#region Default case 2
			if (slabDirection != Constants.SlabDirection.EndDirection)
			{
				if (slabDirection == Constants.SlabDirection.StartDirection)
				{
					// With only the start direction the x-side was skipped, so the reference point
					// is put at X = x explicitly.
					pt1 = new Point(x, pl.Origin.Y, pl.Origin.Z);
				}

				origin = new Point();
				origin.X = y;
				pl.Origin = origin;
				BuildSlabOutline(origin, true, ref pl, pt1, maxColumnNumber, otherMaxColumnNumber, slabDirection == Constants.SlabDirection.StartDirection,
				                 false, null);
			}
			#endregion
			
			// For diagonal slabs the reference point is moved to X = x before the diagonal plane
			// is built.
			if (diag)
			{
				pt1.X = x;
			}
			
			#region Diagonal case
			// In both directions a third outline is built. Its origin is the reference point, and
			// the last plane origin is passed as the other point, with the diagonal flag
			// forwarded.
			if (slabDirection == Constants.SlabDirection.BothDirections)
			{
				origin = new Point(pt1);
				pt1 = new Point(pl.Origin);
				pl.Origin = origin;
				BuildSlabOutline(origin, false, ref pl, pt1, maxColumnNumber, otherMaxColumnNumber, false, diag, null);
			}
			#endregion
			#endregion
		}
		#endregion
	}
}
