/*
 * Builds a random closed race track in the scene from seeded grid points. DoActualGeneratePath
 * scatters points, wraps them in a concave hull and chains the hull lines end to end, then offsets
 * every hull line by trackWidth to both sides to get two border loops. Neighbouring offset lines
 * are trimmed where they cross or bridged where they gap, crossings between the merged lines are
 * cut back, and lines not joined at both ends are dropped. A broken chain, an empty loop or a loop
 * shorter than minTrackLength makes the attempt return false so GenerateWhileNotGood retries;
 * success spawns border cubes, posts and one ground mesh under a new "track" object. Start must
 * run first, as it creates rand and subscribes the start-request handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TrackGenerator.HullGenerator;
using UnityEngine;

using Random = System.Random;

namespace TrackGenerator
{
	public class RandomTrackGenerator : MonoBehaviour
	{
		/// <summary>
		/// Half the width of the point area; GenerateUnusedCords draws x from -gridWidth + border
		/// up to, but not including, gridWidth - border.
		/// </summary>
		[SerializeField]
		int gridWidth = 10;
		[SerializeField]
		int gridHeight = 10;
		[SerializeField]
		int nodes = 20;
		[Range(-1f, 1f)]
		[SerializeField]
		float concavity;
		[SerializeField]
		int trackWidth = 8;
		[SerializeField]
		int seed = 456;

		[SerializeField]
		Material groundMat;
		[SerializeField]
		float minTrackLength = 150f;
		[SerializeField]
		int border = 20;


		//Avoid generating Points to close to each other/Border
		List<(int x, int y)> points;

		/// <summary>
		/// Hull lines chained end to end; returned by GetHull and null after a failed sort.
		/// </summary>
		List<Line> concaveHull;

		//Inner and outer shapes
		List<Line> inner, outer;
		/// <summary>
		/// Bridging lines FixOutLines adds where neighbouring offset lines leave a gap.
		/// </summary>
		List<Line> innerFix, outerFix;
		List<Line> innerAndInnerFix, outerAndOuterFix;
		/// <summary>
		/// Reset every attempt and filled by FixOutLines with the crossings of neighbouring offset
		/// lines.
		/// </summary>
		List<Vector2> interSectionPoints;

		/// <summary>
		/// Every crossing found between any two lines of a merged border loop, with the pair that
		/// crosses there.
		/// </summary>
		List<(Vector2 Point, (Line, Line) Pair)> interSectionPointsFromFixInner;
		List<(Vector2 Point, (Line, Line) Pair)> interSectionPointsFromFixOuter;

		/// <summary>
		/// The crossings left after those lying on a line endpoint are discarded.
		/// </summary>
		List<(Vector2 Point, (Line, Line) Pair)> cleanedPointsFromFixInner;
		List<(Vector2 Point, (Line, Line) Pair)> cleanedPointsFromFixOuter;

		//removed short/bad Lines
		List<Line> innerDone, outerDone;

		[SerializeField]
		bool useSeed;
		public List<GameObject> trackGroundObjects = new();
		private GameObject trackGround;

		/// <summary>
		/// Seeds GenerateNewPath(true) picks from; the string entries contribute their GetHashCode
		/// values.
		/// </summary>
		private List<int> goodSeeds = new() { 2712, "asdfg".GetHashCode(), "qwertz".GetHashCode(), "yxcv".GetHashCode(), "rewq".GetHashCode(), "fdsa".GetHashCode(), "msaa".GetHashCode(), "fxaa".GetHashCode(), "dlaa".GetHashCode(), "smaa".GetHashCode(), "sgssaa".GetHashCode(), "ogssaa".GetHashCode(), "txaa".GetHashCode(), "mlaa".GetHashCode(), "dlss".GetHashCode(), "eqaa".GetHashCode(), "cmaa".GetHashCode(), "csaa".GetHashCode() };

		private GameObject track;
		private System.Random rand;
		/// <summary>
		/// Kept in a field so OnDestroy can unsubscribe the same delegate instance that Start
		/// subscribed.
		/// </summary>
		private EventHandler<StartRequestedEvent> onStartRequested;
		public int GridWidth { get => gridWidth; }
		public int GridHeight { get => gridHeight; }
		/// <summary>
		/// Null when generation is unseeded.
		/// </summary>
		public int? Seed => useSeed ? seed : null;

		/// <summary>
		/// Creates rand before any event can arrive, because unseeded generation draws its seed
		/// from it.
		/// </summary>
		public void Start()
		{
			rand = new System.Random();
			print("GOODIES:START RANDTRACK");
			onStartRequested =
				(s, @event) =>
				{
					// A non-empty seed string is hashed to an int and fixes the seed; an empty one
					// switches to a fresh unseeded generator.
					if (!string.IsNullOrEmpty(@event.Seed))
					{
						SetSeed(@event.Seed.GetHashCode());
						useSeed = true;
					}
					else
					{
						rand = new System.Random();
						useSeed = false;
						print("SEED: " + @event.Seed);
					}
				};
			Eventbus.Instance.Suscribe(onStartRequested);
		}

		private void OnDestroy()
		{
			Eventbus.Instance.Unsuscribe(onStartRequested);
		}

		public List<Line> GetHull()
		{
			return concaveHull;
		}

		public void SetSeed(int seed)
		{
			this.seed = seed;
			rand = new System.Random(seed);
		}

		public void UseSeed(bool b)
		{
			useSeed = b;
		}

		/// <summary>
		/// Strips the MeshCollider from every recorded ground object and from the mesh ground;
		/// trackGround is set only by SpawnGround, so a track must have been spawned first.
		/// </summary>
		public void RemoveCollidersFromGroundObjects()
		{
			trackGroundObjects.ForEach((go) => Destroy(go.GetComponent<MeshCollider>()));
			trackGroundObjects.Clear();
			Destroy(trackGround.GetComponent<MeshCollider>());
		}

		/// <summary>
		/// With usedGoodSeeds the first attempt uses a seed taken from a shuffled goodSeeds;
		/// otherwise it honours the current useSeed. TrackGeneratedEvent is published once
		/// generation has succeeded.
		/// </summary>
		public void GenerateNewPath(bool usedGoodSeeds=false)
		{
			print("GOODIES:GENERATENEWPATH");
			if (usedGoodSeeds)
			{
				seed = goodSeeds.Shuffle().First();
				SetSeed(goodSeeds.Shuffle().First());
				useSeed = true;
				GenerateWhileNotGood(true);
			}
			else GenerateWhileNotGood(useSeed);
			print("GOODIES: " + GetHull());
			Eventbus.Instance.Publish(this, new TrackGeneratedEvent());
		}

		/// <summary>
		/// Only the first attempt uses the caller's useSeed; each retry passes false, so a fixed
		/// seed that fails is replaced by draws from rand and seed ends up holding the one that
		/// worked. There is no retry limit.
		/// </summary>
		private void GenerateWhileNotGood(bool useSeed)
		{
			bool generated = DoActualGeneratePath(useSeed);
			while (!generated)
				generated = DoActualGeneratePath(false);
		}

		private bool DoActualGeneratePath(bool useSeed)
		{
			// The previous track is destroyed before a new one is built, so only one exists at a
			// time.
			if (this.track != null)
			{
				Destroy(this.track);
				trackGroundObjects.Clear();
			}

			interSectionPoints = new List<Vector2>();

			//generate the Points
			points = GenerateRandomPoints(useSeed);
			List<Node> nodes = points.Select((tuple, i) => new Node(tuple.x, tuple.y, i)).ToList();

			//Generate hulls and borders
			Hull hull = new();
			hull.SetConvexHull(nodes);
			concaveHull = hull.SetConcaveHull(concavity, 40);
			// SortLines may flip lines so each one starts where the previous ends; it returns null
			// when the chain breaks.
			concaveHull = SortLines(concaveHull);
			if (concaveHull == null)
			{
				Debug.LogWarning("retry");
				return false;
			}
			var (firstOutLines, secOutLines) = GenerateBorders(concaveHull);

			//assign var to debug in inspector
			inner = firstOutLines;
			outer = secOutLines;

			//Fix intersections
			innerFix = FixOutLines(firstOutLines);
			outerFix = FixOutLines(secOutLines);

			//sort at end (sameordering
			innerAndInnerFix = SortLines(firstOutLines.Concat(innerFix).ToList());
			outerAndOuterFix = SortLines(secOutLines.Concat(outerFix).ToList());


			if ((innerAndInnerFix == null) || (outerAndOuterFix == null))
			{
				Debug.LogWarning("retry");
				return false;
			}

			//Fix special case 1
			interSectionPointsFromFixInner = FixSpecialCase1(firstOutLines, innerFix);
			interSectionPointsFromFixOuter = FixSpecialCase1(secOutLines, outerFix);

			//Remove now obsoleted Points
			cleanedPointsFromFixInner = CleanIntersectionPointsFromFix1(interSectionPointsFromFixInner, firstOutLines?.Concat(innerFix).ToList());
			cleanedPointsFromFixOuter = CleanIntersectionPointsFromFix1(interSectionPointsFromFixOuter, secOutLines?.Concat(outerFix).ToList());

			//fix the Lines
			FixLinesForSpecialCase1(cleanedPointsFromFixInner);
			FixLinesForSpecialCase1(cleanedPointsFromFixOuter);

			//Remove unwanted lines
			innerDone = RemoveNotConnectedLines(innerAndInnerFix);
			outerDone = RemoveNotConnectedLines(outerAndOuterFix);
			if (innerDone.Count == 0 || outerDone.Count == 0)
			{
				return false;
			}

			// Example: with minTrackLength 150, an inner loop summing to 140 rejects the attempt
			// even if the outer loop is long enough.
			float innerTrackLenght = innerDone.Sum(line => line.GetLength());
			float outerTrackLenght = outerDone.Sum(line => line.GetLength());

			if (innerTrackLenght < minTrackLength
				|| outerTrackLenght < minTrackLength)
			{
				Debug.LogWarning("path too short");
				Debug.LogWarning("retry");
				return false;
			}
			GameObject parent = new GameObject("track");

			SpawnCubesAlongLines(innerDone, parent);
			SpawnCubesAlongLines(outerDone, parent);

			// only spawn the ground if we have a valid path
			SpawnGround(parent, outerDone, innerDone);

			this.track = parent;
			return true;
		}
		/// <summary>
		/// Outer loop points form the polygon outline and inner loop points its hole; Distinct
		/// removes the repeated joint each pair of consecutive lines shares, leaving one vertex per
		/// corner in line order.
		/// </summary>
		private void SpawnGround(GameObject parent, List<Line> outerLines, List<Line> innerLines)
		{

			var polygon = new Poly2Mesh.Polygon
			{
				outside = outerLines.SelectMany(line => line)
					.Select(node => node.Pos.AsVec3())
					.Distinct().ToList()
			};
			polygon.holes.Add(
				innerLines.SelectMany(line => line)
					.Select(node => node.Pos.AsVec3())
					.Distinct().ToList()
			);
			polygon.CalcPlaneNormal(Vector3.up);
			polygon.CalcRotation();

			var ground = Poly2Mesh.CreateGameObject(polygon, "trackGround");
			ground.transform.position = new Vector3(0, 0, 0);
			ground.GetComponent<MeshRenderer>().material = groundMat;
			ground.AddComponent<MeshCollider>();
			ground.tag = "Track";

			ground.SetActive(false);
			ground.SetActive(true);

			ground.SetParent(parent);
			trackGround = ground;
		}



		//DEPRECATED
		private void SpawnGroundFixes(List<Line> outerlines, GameObject parent, bool outer)
		{
			// Flips the offset direction so fix quads sit on the track side of either loop.
			int sign = outer ? -1 : 1;
			//spawn the Fixes
			for (int i = 0; i < outerlines.Count; i++)
			{
				var fixLine = outerlines[i];
				float orientation = fixLine.getOrientation();
				float rotation = orientation * Mathf.Rad2Deg;

				GameObject child = GameObject.CreatePrimitive(PrimitiveType.Quad);
				child.GetComponent<Renderer>().material = groundMat;
				child.transform.position = (fixLine.GetMidPoint() + sign * fixLine.GetNormal() * trackWidth / 2).AsVec3();
				child.transform.rotation = Quaternion.Euler(90, rotation, 0);
				child.transform.localScale = new Vector3(trackWidth, fixLine.GetLength(), 1);
				child.gameObject.tag = "FIX";
				child.SetParent(parent);
			}

		}

		/// <summary>
		/// For each distinct line, a cube 1 wide and 2 high stretched to the line length sits at
		/// its midpoint turned to its orientation, and a cylinder post sits at its start node with
		/// y at -0.5.
		/// </summary>
		private void SpawnCubesAlongLines(List<Line> lines, GameObject parent)
		{
			// Distinct drops any line that is listed twice.
			lines = lines.Distinct().ToList();
			lines.ForEach((line) =>
			{
				var orientation = line.getOrientation();

				var fromNode = line.First();

				GameObject child = GameObject.CreatePrimitive(PrimitiveType.Cube);
				child.transform.position = line.GetMidPoint().AsVec3();
				child.transform.rotation = Quaternion.Euler(0, Mathf.Rad2Deg * orientation, 0);
				child.transform.localScale = new Vector3(1, 2, line.GetLength());
				child.tag = "TrackBorder";
				child.SetActive(false);
				child.SetActive(true);
				child.SetParent(parent);

				GameObject child2 = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
				var pos = fromNode.Pos.AsVec3();
				pos.y = -0.5f;
				child2.transform.position = pos;
				child2.transform.localScale = new Vector3(1.011f, 1.5f, 1.011f);
				child2.tag = "TrackBorder";
				child2.SetParent(parent);
			});

		}

		/// <summary>
		/// Wraps around: with 5 lines, cur 4 returns lines[0].
		/// </summary>
		Line GetNextLine(int cur, List<Line> lines)
		{
			return lines[(cur + 1) % lines.Count];
		}

		//DEPRECATED
		private void SpawnGround(List<Line> lines, GameObject parent)
		{
			for (int i = 0; i < lines.Count; i++)
			{
				var curLine = lines[i];
				float rotation = curLine.getOrientation() * Mathf.Rad2Deg;

				GameObject ground = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
				ground.transform.localScale = new Vector3(trackWidth * 2, 0.001f, trackWidth * 2);
				ground.transform.position = curLine.First().Pos.AsVec3();
				Destroy(ground.GetComponent<CapsuleCollider>());
				ground.AddComponent<MeshCollider>();
				ground.GetComponent<MeshCollider>().convex = true;
				ground.tag = "Track";
				ground.GetComponent<Renderer>().material = groundMat;
				ground.SetParent(parent);

				ground.SetActive(false);
				ground.SetActive(true);

				trackGroundObjects.Add(ground);

				GameObject child = GameObject.CreatePrimitive(PrimitiveType.Quad);
				child.GetComponent<Renderer>().material = groundMat;
				child.transform.position = curLine.GetMidPoint().AsVec3();
				child.transform.rotation = Quaternion.Euler(90, rotation, 0);
				child.transform.localScale = new Vector3(trackWidth * 2, curLine.GetLength(), 1);
				child.GetComponent<MeshCollider>().convex = true;
				child.tag = "Track";
				child.SetParent(parent);


				child.SetActive(false);
				child.SetActive(true);

				trackGroundObjects.Add(child);
			}
		}

		/// <summary>
		/// Tests every pair once (j &gt; i) in loop order, so each crossing is recorded with the
		/// earlier line first; FixLinesForSpecialCase1 relies on that order when moving the first
		/// line's end and the second's start.
		/// </summary>
		private List<(Vector2 Point, (Line, Line) Pair)> FixSpecialCase1(List<Line> lines, List<Line> lineFixes)
		{
			var list =
				new List<(Vector2 Point, (Line, Line) Pair)>();

			var sortedMergedLines = SortLines(lines.Concat(lineFixes).ToList());

			for (int i = 0; i < sortedMergedLines.Count; i++)
			{
				var line1 = sortedMergedLines[i];

				for (int j = i + 1; j < sortedMergedLines.Count; j++)
				{
					var line2 = sortedMergedLines[j];

					Vector2 intersectionPoint;

					if (LineIntersectionFunctions.LineSegmentsIntersection(line1, line2, out intersectionPoint))
					{
						list.Add((intersectionPoint, (line1, line2)));
					}



				}
			}
			return list;
		}
		/// <summary>
		/// Runs ten passes; a line survives a pass only if each endpoint lies within eps of an
		/// endpoint of another line not yet marked removed. Marked lines stop supporting their
		/// neighbours, so a dangling chain erodes from its free end over the passes, and only the
		/// last pass's survivors are returned.
		/// </summary>
		List<Line> RemoveNotConnectedLines(List<Line> lines)
		{
			List<Line> linesA = new List<Line>(lines);
			List<Line> remain = new List<Line>();
			var remove = new HashSet<Line>();

			//removes not connected lines 10 Times
			for (int i = 0; i < 10; i++)
			{
				// Only the last pass's connected lines are kept.
				remain.Clear();
				foreach (Line line in linesA)
				{
					var eps = 0.05f;

					var foundWithFirst = false;
					var foundWithSec = false;

					// Checks against all input lines, including ones removed earlier; the remove
					// set is what excludes them.
					foreach (Line other in lines.Where(other => line != other))
					{
						if (!foundWithFirst && !remove.Contains(other))
							if
							((
								line.First().Pos.AbsDistanceTo(other.First().Pos) < eps ||
								line.First().Pos.AbsDistanceTo(other.Last().Pos) < eps
							))
							{
								foundWithFirst = true;
							}
						if (!foundWithSec && !remove.Contains(other))
							if
							((
									line.Last().Pos.AbsDistanceTo(other.First().Pos) < eps ||
									line.Last().Pos.AbsDistanceTo(other.Last().Pos) < eps)
							)
							{
								foundWithSec = true;
							}
						if (foundWithFirst && foundWithSec)
						{
							remain.Add(line);
							break;
						}
					}
					if (!foundWithFirst || !foundWithSec)
					{
						remove.Add(line);
					}
				}
			}

			return remain;
		}

		public float GetTrackWidth()
		{
			return trackWidth;
		}

		/// <summary>
		/// The first line now ends and the second starts at the crossing, so lines that ran between
		/// them usually lose their joins and are dropped later by RemoveNotConnectedLines.
		/// </summary>
		private void FixLinesForSpecialCase1(List<(Vector2 Point, (Line, Line) Pair)> data)
		{
			data.ForEach(t =>
			{
				//point is the real intersection point
				//(l1,l2) is a Pair of Lines which intersect at p
				var (p, (l1, l2)) = t;

				l1.SetNewEndPoint(p);
				l2.SetNewStartPoint(p);
			});
		}

		/// <summary>
		/// A point within eps of the start or end of any line is discarded, even if it is a real
		/// crossing elsewhere.
		/// </summary>
		private List<(Vector2 Point, (Line, Line) Pair)> CleanIntersectionPointsFromFix1(List<(Vector2 Point, (Line, Line) Pair)> points, List<Line> lines, float eps = 0.01f)
		{
			var list = new List<(Vector2 Point, (Line, Line) Pair)>();
			for (int i = 0; i < points.Count; i++)
			{
				var (p1Point, p1Pair) = points[i];
				var notOk = false;
				//tolerance 
				foreach (var line in lines)
				{
					if (line.IsPointNearStartOrEnd(p1Point, eps))
					{
						notOk = true;
					}
				}
				if (!notOk)
				{
					list.Add(points[i]);
				}


			}
			return list;
		}

		public void DestroyTrack()
		{
			Destroy(track);
		}
		/// <summary>
		/// Each hull line is copied trackWidth along its normal and once against it; for example, a
		/// line from (0,0) to (10,0) with trackWidth 8 gives copies along y=8 and y=-8. Lines are
		/// offset separately, so at corners neighbours overlap or leave gaps that FixOutLines
		/// resolves.
		/// </summary>
		private (List<Line> InnerLines, List<Line> OuterLines) GenerateBorders(List<Line> concaveHull)
		{
			List<Line> firstOutLines = new List<Line>();
			List<Line> secOutLines = new List<Line>();

			concaveHull.ForEach((line) =>
			{
				Vector2 dir = line.Last() - line.First();

				Vector2 normal = dir.GetNormal();
				normal.Normalize();
				normal *= trackWidth;

				Line firstOut = new Line((line.First().Pos + normal).ToNode(), (line.Last().Pos + normal).ToNode());
				firstOutLines.Add(firstOut);

				normal = -normal;

				Line secOut = new Line((line.First().Pos + normal).ToNode(), (line.Last().Pos + normal).ToNode());
				secOutLines.Add(secOut);
			});

			return (firstOutLines, secOutLines);

		}


		private List<(int x, int y)> GenerateRandomPoints(bool useSeed)
		{
			List<(int x, int y)> points = new List<(int x, int y)>();
			int usedSeed = 0;
			if (useSeed)
			{
				usedSeed = seed;
			}
			else
			{
				usedSeed = this.rand.Next();
				seed = usedSeed;
			}

			// Points come from a generator seeded with usedSeed, so the same seed yields the same
			// points.
			Random rand = new Random(usedSeed);

			// Shared across draws so no two attempted points share a coordinate.
			var alreadyGeneratedUnusedCords = new HashSet<(int x, int y)>();
			for (int i = 0; i < nodes; i++)
			{
				var newCord = GenerateUnusedCords(rand, alreadyGeneratedUnusedCords);
				if (newCord == null)
				{
					Debug.LogWarning("failed to Generate unused Cords");
					continue;
				}
				points.Add(newCord.Value);
			}

			var toRemove = new HashSet<(int x, int y)>();

			// Greedy thinning: each kept point marks later points within 8 of it by IsNear, and
			// marked points never mark others.
			for (int i = 0; i < points.Count; i++)
			{
				var p1 = points[i];
				if (toRemove.Contains(p1))
					continue;
				for (int j = i + 1; j < points.Count; j++)
				{
					var p2 = points[j];
					if (toRemove.Contains(p2))
						continue;
					if (p1.IsNear(p2, 8))
						toRemove.Add(p2);
				}

			}
			return points.Except(toRemove).ToList();


		}

		/// <summary>
		/// Chains lines starting from lines[0]; each step takes a line starting within 0.1 of the
		/// current end, or one ending there after flipping it in place, and returns null if neither
		/// exists.
		/// </summary>
		private List<Line> SortLines(List<Line> lines)
		{
			List<Line> orderedLines = new List<Line>();
			List<Line> lineCopy = lines.ToList();

			orderedLines.Add(lineCopy[0]);
			lineCopy.RemoveAt(0);
			int i = 0;
			while (lineCopy.Count != 0)
			{
				i++;
				// Caps the chain: after 99 additions the loop stops, so longer inputs come back
				// with 100 lines and the rest dropped.
				if (i >= 100)
				{
					break;
				}

				Line curr = orderedLines.Last();
				var curPos = curr.Last().Pos;
				var newCur = FindLineWithStartPoint(curPos, curr, lineCopy);
				if (newCur != null)
				{
					orderedLines.Add(newCur);
					lineCopy.Remove(newCur);
				}
				else
				{
					Debug.Log("no new next Line found");
					Debug.Log($"current: {curr}");

					return null;
				}
			}
			return orderedLines.Distinct().ToList();

		}

		/// <summary>
		/// A line whose start matches is preferred; otherwise the first line whose end matches is
		/// reversed in place, which changes it for every list holding it.
		/// </summary>
		private Line FindLineWithStartPoint(Vector2 start, Line cur, List<Line> lines)
		{
			var possibleLines = lines.Where(line => line != cur && line.First().Pos.AbsDistanceTo(start) < 0.1f).ToList();

			if (!possibleLines.Any())
			{
				possibleLines = lines.Where(line => line != cur && line.Last().Pos.AbsDistanceTo(start) < 0.1f).ToList();

				var reversedLine = possibleLines.FirstOrDefault();
				reversedLine?.SwapStartEnd();
				return reversedLine;
			}

			return possibleLines.FirstOrDefault();
		}
		/// <summary>
		/// Compares each line with the next: a crossing trims both to that point in place, no
		/// crossing adds a bridge from the current end to the next start. The last/first pair is
		/// handled the same way, and only the bridges are returned.
		/// </summary>
		private List<Line> FixOutLines(List<Line> outLines)
		{
			List<Line> fixedOutlines = new List<Line>();
			for (int i = 0; i < outLines.Count - 1; i++)
			{
				Line curr = outLines[i];
				Line other = outLines[i + 1];

				if (LineIntersectionFunctions.LineSegmentsIntersection(curr, other, out Vector2 intersection))
				{
					interSectionPoints.Add(intersection);
					FixIntersectingLines(curr, other, intersection);
				}
				else
				{
					//no intersection at all: bridge the gap between the line ends
					Node gapStart = curr.Last();
					Node gapEnd = other.First();
					var missingLine = new Line(gapStart, gapEnd);
					fixedOutlines.Add(missingLine);
				}

			}
			//fix first n last

			if (LineIntersectionFunctions.LineSegmentsIntersection(outLines.First(), outLines.Last(), out Vector2 intersection1))
			{
				interSectionPoints.Add(intersection1);
				FixIntersectingLines(outLines.Last(), outLines.First(), intersection1);

			}
			else
			{
				//no intersection at all: bridge the gap between the line ends
				Node gapStart = outLines.First().First();
				Node gapEnd = outLines.Last().Last();
				var missingLine = new Line(gapStart, gapEnd);
				fixedOutlines.Add(missingLine);
			}

			return fixedOutlines;
		}
		/// <summary>
		/// sets the edges to the intersection Point
		/// will be buggy/misshaped when Lines could interesect twice
		/// </summary>
		private void FixIntersectingLines(Line l1, Line l2, Vector2 intersectionPoint)
		{
			// Nodes[1] is the end of l1 and Nodes[0] the start of l2; the new nodes get index 0.
			l1.Nodes[1] = new Node(intersectionPoint.x, intersectionPoint.y, 0);
			l2.Nodes[0] = new Node(intersectionPoint.x, intersectionPoint.y, 0);
		}



		/// <summary>
		/// Generates Point Coordinates, which aren't already in alreadyGenerated
		/// </summary>
		private (int x, int y)? GenerateUnusedCords(Random r, HashSet<(int x, int y)> alreadyGenerated)
		{
			int generateTries = 0;
			(int x, int y) coordinates;
			do
			{
				coordinates = (r.Next(-gridWidth + border, +gridWidth - border), r.Next(-gridHeight + border, gridHeight - border));
				if (!alreadyGenerated.Contains(coordinates))
				{
					break;
				}
				generateTries++;
			} while (generateTries != 10);
			if (generateTries == 10)
			{
				return null;
			}
			alreadyGenerated.Add(coordinates);
			return coordinates;
		}

	}
}
