/*
 * Triangulates a polygon by ear clipping, using only the x and y of each point. Edge stores the
 * input in the static shape field, which Area, Snip and OverlapsPoint read, so each call replaces
 * the polygon those helpers see. Vertex order is arranged counterclockwise. Edge then walks
 * windows of three consecutive remaining vertices and clips the middle one whenever Snip accepts
 * the ear. The result is a flat index array, three entries per triangle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrinoDex.Utilities {
	public class Triangulate {
		private static Vector3[] shape;

		public static int[] Edge(Vector3[] _shape) {
			shape = _shape;
			var result = new List<int>();
			var n = shape.Length;
			// Fewer than three points give an empty array.
			if (n < 3) {
				return result.ToArray();
			}
			var triangleVertexIndexReferences = new int[n];
			// Positive signed area means counterclockwise order; for example
			// (0,0),(1,0),(1,1),(0,1) gives area 1. Otherwise the order is reversed, so Snip can
			// always require a left turn.
			if (Area() > 0) {
				for (int i = 0; i < n; i++) {
					triangleVertexIndexReferences[i] = i;
				}
			} else {
				for (var i = 0; i < n; i++) {
					triangleVertexIndexReferences[i] = n - 1 - i;
				}
			}
			var currentVertexCount = n;
			// Each rejected ear uses one retry. After 2 × remaining rejections in a row, as with
			// degenerate or self-crossing input, Edge returns the triangles found so far. The
			// budget resets after every clip.
			var retryBudget = 2 * currentVertexCount;
			var numberOfTriangles = 0;
			var m = currentVertexCount - 1;
			while (currentVertexCount > 2) {
				if (retryBudget-- <= 0) {
					return result.ToArray();
				}
				// The window (a, m, b) advances one step per pass and wraps past the remaining
				// count; m is the vertex that gets clipped.
				var a = m;
				if (currentVertexCount <= a) {
					a = 0;
				}
				m = (a + 1);
				if (currentVertexCount <= m) {
					m = 0;
				}
				var b = (m + 1);
				if (currentVertexCount <= b) {
					b = 0;
				}
				if (Snip(a, m, b, currentVertexCount, triangleVertexIndexReferences)) {
					var aVertexIndex = triangleVertexIndexReferences[a];
					var bVertexIndex = triangleVertexIndexReferences[m];
					var cVertexIndex = triangleVertexIndexReferences[b];
					result.Add(aVertexIndex);
					result.Add(bVertexIndex);
					result.Add(cVertexIndex);
					numberOfTriangles++;
					var index = m;
					// Shifting the tail down removes the clipped vertex from the first
					// currentVertexCount entries.
					for (var z = m + 1; z < currentVertexCount; z++) {
						triangleVertexIndexReferences[index] = triangleVertexIndexReferences[z];
						index++;
					}
					currentVertexCount--;
					retryBudget = 2 * currentVertexCount;
				}
			}
			// Reversing the whole list also reverses each triple, so (a,m,b) comes out as (b,m,a)
			// and every triangle's winding flips.
			result.Reverse();
			return result.ToArray();
		}

		private static float Area() {
			var n = shape.Length;
			var area = 0f;
			var nMinusOne = n - 1;
			var i = 0;
			while (i < n) {
				var shapePointNM1 = shape[nMinusOne];
				var shapePointI = shape[i];
				// Shoelace term for the edge from the previous point to point i; the sum is twice
				// the signed area.
				area += shapePointNM1.x * shapePointI.y - shapePointI.x * shapePointNM1.y;
				nMinusOne = i++;
			}
			return area * 0.5f;
		}

		private static bool OverlapsPoint(Vector3 _t1, Vector3 _t2, Vector3 _t3, Vector3 _p1) {
			float edgeAx = _t3.x - _t2.x;
			float edgeAy = _t3.y - _t2.y;
			float edgeBx = _t1.x - _t3.x;
			float edgeBy = _t1.y - _t3.y;
			float edgeCx = _t2.x - _t1.x;
			float edgeCy = _t2.y - _t1.y;
			float toPoint1x = _p1.x - _t1.x;
			float toPoint1y = _p1.y - _t1.y;
			float toPoint2x = _p1.x - _t2.x;
			float toPoint2y = _p1.y - _t2.y;
			float toPoint3x = _p1.x - _t3.x;
			float toPoint3y = _p1.y - _t3.y;
			float crossA = edgeAx * toPoint2y - edgeAy * toPoint2x;
			float crossC = edgeCx * toPoint1y - edgeCy * toPoint1x;
			float crossB = edgeBx * toPoint3y - edgeBy * toPoint3x;
			// All three cross products non-negative means p is inside the triangle or on an edge.
			// Points on the boundary count as overlapping, so a vertex lying on an ear's edge
			// blocks that ear.
			return crossA >= 0f && crossB >= 0f && crossC >= 0f;
		}

		private static bool Snip(int u, int v, int w, int n, int[] V) {
			Vector3 pointU = shape[V[u]];
			Vector3 pointV = shape[V[v]];
			Vector3 pointW = shape[V[w]];
			var epsilon = Mathf.Epsilon;
			var cross = (pointV.x - pointU.x) * (pointW.y - pointU.y) - (pointV.y - pointU.y) * (pointW.x - pointU.x);
			// The cross product must be positive (greater than the tiny Mathf.Epsilon), so reflex
			// and collinear corners are never clipped.
			if (epsilon > cross) {
				return false;
			}
			// Only the first n entries of V, the vertices still remaining, are tested.
			for (var i = 0; i < n; i++) {
				if(i != u && i != v && i != w) {
					var p = shape[V[i]];
					if (OverlapsPoint(pointU, pointV, pointW, p)) {
						return false;
					}
				}
			}
			return true;
		}
	}
}
