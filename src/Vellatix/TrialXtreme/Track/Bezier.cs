/*
 * Holds control points for a chain of cubic Bezier segments in local space and samples them into
 * curve points. Evaluate gives the point for a segment and parameter, and GetPoint/SetPoint
 * convert single points to and from world space. Each sampler walks the parameter in steps of 0.01
 * and moves to the next segment when it passes 1. GetPoints keeps samples by forward z progress,
 * GetNext by straight-line distance, and GetSpline by a caller's test, which GetSpline2 fills with
 * distance and angle limits. The other GetSpline2 overload keeps samples by accumulated bend and
 * returns positions and tangents together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.TrialXtreme.Track {
	public class Bezier : MonoBehaviour {
		/// <summary>
		/// Segment k uses indices 3k to 3k+3, sharing its end point with the next segment; the
		/// loops run while seg*3 &lt; Length-3, so 7 points give 2 segments.
		/// </summary>
		public Vector3[] points;

		public Vector3 Evaluate(int segment, float t) {
			var i = segment*3;
			float u = 1 - t;
			// Cubic Bernstein form: t 0 returns points[i] and t 1 returns points[i+3].
			return u*u*u*points[i] + 3*t*u*u*points[i + 1] + 3*t*t*u*points[i + 2] + t*t*t*points[i + 3];
		}

		public Vector3 GetPoint(int index) {
			return transform.TransformPoint(points[index]);
		}

		public void SetPoint(int index, Vector3 val) {
			points[index] = transform.InverseTransformPoint(val);
			// Zeroing x keeps every point set this way on the local YZ plane.
			points[index].x = 0;
		}

		/// <summary>
		/// Adds each segment's start and end, plus a sample whenever the summed z advance passes
		/// minSegment; a segment's end point and the next segment's start are the same point, so it
		/// is added twice.
		/// </summary>
		public Vector3[] GetPoints(float minSegment) {
			var ret = new List<Vector3>();
			for (var seg = 0; seg*3 < points.Length - 3; seg++) {
				float step = 0.01f;
				ret.Add(Evaluate(seg, 0));
				var accum = 0f;
				for (var u = step; u < 0.99f; u += step) {
					var prev = Evaluate(seg, u);
					var curr = Evaluate(seg, u + step);
					accum += curr.z - prev.z;
					if (accum > minSegment) {
						ret.Add(curr);
						accum = 0;
					}
				}
				ret.Add(Evaluate(seg, 1));
			}
			return ret.ToArray();
		}

		public class BezierPoint {
			public int segment;
			public float t;
			public Vector3 position;
			public Vector3 tangent;
			/// <summary>
			/// Straight-line distance from the sample emitted before this one.
			/// </summary>
			public float length;

			public Vector3 normal {
				// Perpendicular to the tangent and the x axis: a tangent along +z gives (0,1,0).
				get { return Vector3.Cross(tangent, Vector3.right).normalized; }
			}
		}

		/// <summary>
		/// Start of segment 0; unlike later points, its tangent is not normalised.
		/// </summary>
		public BezierPoint GetFirst() {
			float step = 0.01f;
			return new BezierPoint {
				position = Evaluate(0, 0),
				tangent = Evaluate(0, step) - Evaluate(0, 0)
			};
		}

		/// <summary>
		/// Steps forward from the given point and returns the first sample more than distance away
		/// in a straight line, or null once it runs past the last segment.
		/// </summary>
		public BezierPoint GetNext(BezierPoint from, float distance) {
			float step = 0.01f;
			var seg = from.segment;
			var u = from.t;
			while (true) {
				u += step;
				if (u >= 1) {
					seg++;
					u -= 1;
					if (seg*3 >= points.Length - 3) {
						return null;
					}
				}
				var curr = Evaluate(seg, u);
				var prev = Evaluate(seg, u - step);
				var d = (curr - from.position).magnitude;
				if (d > distance) {
					return new BezierPoint {
						segment = seg,
						t = u,
						position = curr,
						tangent = (curr - prev).normalized,
						length = (curr - from.position).magnitude
					};
				}
			}
		}

		/// <summary>
		/// Lazy sequence. It always begins with the start of segment 0 and ends with the exact end
		/// of the last segment. Between them, each step is checked against the last point yielded,
		/// and the first point tested is at t 0.02.
		/// </summary>
		public IEnumerable<BezierPoint> GetSpline(Func<BezierPoint, Vector3, bool> condition) {
			int i = 0;
			Vector3 current = Evaluate(i, 0.01f);
			var last = new BezierPoint
			{ segment = i,
			  position = Evaluate(i, 0),
			  tangent = current - Evaluate(0,0) };
			yield return last;

			const float step = 0.01f;
			float t = step;
			while (true) {
				t += step;
				if (t >= 1) {
					i++;
					t -= 1;
					if (i*3 >= points.Length - 3) {
						current = Evaluate(i-1, 1);
						var prev2 = Evaluate(i - 1, 0.99f);
						last = new BezierPoint
						{
							segment = i - 1,
							t = 1,
							position = current,
							tangent = (current - prev2).normalized,
							length = (current - last.position).magnitude
						};

						yield return last;
						break;
					}
				}
				current = Evaluate(i, t);
				var prev = Evaluate(i, t - 0.01f);
				if (condition(last, current)) {
					last = new BezierPoint {
						segment = i,
						t = t,
						position = current,
						tangent = (current - prev).normalized,
						length = (current - last.position).magnitude
					};
					yield return last;
				}
			}
		}

		public IEnumerable<BezierPoint> GetSpline2(float maxSegment, float maxAngle) {
			return GetSpline((p, c) => {
											var dist = (c - p.position).magnitude;
											var angle = Vector3.Angle(p.tangent, c - p.position);
											// Yields a point once the candidate is more than
											// maxSegment away, or its direction from the last
											// point turns more than maxAngle degrees from that
											// point's tangent.
											return dist > maxSegment || angle > maxAngle;
											});
		}

		/// <summary>
		/// Returns positions and unit tangents in turn, so positions sit at even indices and
		/// tangents at odd ones.
		/// </summary>
		public Vector3[] GetSpline2(float minSegment) {
			var ret = new List<Vector3>();
			for (var seg = 0; seg*3 < points.Length - 3; seg++) {
				float step = 0.01f;
				ret.Add(Evaluate(seg, 0));
				ret.Add((Evaluate(seg,step) - Evaluate(seg,0)).normalized);
				var totalAngle = 0f;
				var accumDist = 0f;
				for (var u = step; u < 0.99f; u += step) {
					var prevOld = Evaluate(seg, u - step);
					var prev = Evaluate(seg, u);
					var curr = Evaluate(seg, u + step);
					accumDist += (curr - prev).magnitude;
					// Bend at the middle sample: 0 when the three samples lie on a straight line.
					totalAngle += 180 - Vector3.Angle(prevOld - prev, curr - prev);
					// Keeps a sample once the bend passes 5 degrees over more than minSegment of
					// length, or passes 10 degrees at any length.
					if ((totalAngle > 5 && accumDist > minSegment) || totalAngle > 10) {
						ret.Add(curr);
						ret.Add((curr-prev).normalized);
						totalAngle = 0;
						accumDist = 0;
					}
				}
				ret.Add(Evaluate(seg, 1));
				ret.Add((Evaluate(seg,1) - Evaluate(seg, 1 - step)).normalized);
			}
			return ret.ToArray();
		}


		public void OnDrawGizmos() {
			Gizmos.color = Color.red;
			if (points != null && points.Length > 3) {
				// Red reference line along local z, reaching 10 units past the first and last
				// points.
				Gizmos.DrawLine(transform.TransformPoint(new Vector3(0,0, points[0].z - 10)),transform.TransformPoint(new Vector3(0,0 ,points[points.Length - 1].z + 10)));
				Gizmos.color = Color.yellow;
				for (int seg = 0; seg*3 < points.Length - 3; seg++) {
					var prev = 0f;
					for (var u = 0.05f; u < 1; u += 0.05f) {
						Gizmos.DrawLine(transform.TransformPoint(Evaluate(seg, prev)), transform.TransformPoint(Evaluate(seg, u)));
						prev += 0.05f;
					}
				}
			}
		}

		public void Clean() {
			// Spaces the points evenly along z from points[0] and copies its x and y to all of
			// them; 4 points from z 0 to 8 give step 2 and z values 0, 2, 4, 6.
			var step = (points[points.Length - 1].z - points[0].z)/points.Length;
			for (var i = 1; i < points.Length; i++) {
				points[i] = points[i - 1] + new Vector3(0, 0, step);
			}
		}
	}
}
