/*
 * Draws Scene-view debug shapes through Debug.DrawLine and Debug.DrawRay: a flat bounds outline, a
 * point marker and polylines. The polyline overloads color segment i with Color.Lerp(color1,
 * color2, i / count), so color2 itself is never reached. Only the bounds outline takes a duration.
 */
using System.Collections.Generic;

using UnityEngine;

public static class DebugExtension {
	/// <summary>
	/// Outlines the rectangle on the x/z plane; the two built corners sit at y 0, and depth testing
	/// is off.
	/// </summary>
	public static void DrawBounds(MyBounds bounds, Color color, float time) {

		
		Debug.DrawLine(bounds.min, new Vector3(bounds.min.x, 0, bounds.max.z), color, time, false);
		Debug.DrawLine(new Vector3(bounds.min.x, 0, bounds.max.z), bounds.max, color, time, false);
		Debug.DrawLine(bounds.max, new Vector3(bounds.max.x, 0, bounds.min.z), color, time, false);
		Debug.DrawLine(new Vector3(bounds.max.x, 0, bounds.min.z), bounds.min, color, time, false);
		
	}
	/// <summary>
	/// Draws a vertical, a horizontal and two diagonal strokes in the x/y plane, each about scale
	/// long and centred on position.
	/// </summary>
	public static void DrawPoint(Vector3 position, Color color, float scale) {
		Debug.DrawRay(position + Vector3.up * (scale * 0.5f), -Vector3.up * scale, color);
		Debug.DrawRay(position + Vector3.right * (scale * 0.5f), -Vector3.right * scale, color);
		Debug.DrawRay(position - new Vector3(0.71f,0.71f,0) * scale * 0.5f, new Vector3(0.71f,0.71f,0) * scale, color);
		Debug.DrawRay(position - new Vector3(-0.71f,0.71f,0) * scale * 0.5f, new Vector3(-0.71f,0.71f,0) * scale, color);
		
	}

	public static void DrawLine (Line line, Color color1, Color color2) {
		// Closed loop: the modulo joins the last vertex back to the first. With four vertices the
		// colors run at t 0, 0.25, 0.5 and 0.75.
		for (int i=0; i<line.vertices.Length; i++)
			Debug.DrawLine(line.vertices[i], line.vertices[(i+1)%line.vertices.Length], Color.Lerp(color1, color2, (float)i / line.vertices.Length));
	}

	public static void DrawLine (Vector3[] lineVerts, Color color1, Color color2, bool close) {
		int i=0;
		if (close) {
			for (i=0; i<lineVerts.Length; i++)
				Debug.DrawLine(lineVerts[i], lineVerts[(i+1)%lineVerts.Length], Color.Lerp(color1, color2, (float)i / lineVerts.Length));
		} else {
			// Open path: one segment fewer, so the modulo never wraps here.
			for (i=0; i<lineVerts.Length-1; i++)
				Debug.DrawLine(lineVerts[i], lineVerts[(i+1)%lineVerts.Length], Color.Lerp(color1, color2, (float)i / lineVerts.Length));
		}
	}

	public static void DrawLine (List<Vector3> lineVerts, Color color1, Color color2, bool close) {
		int i=0;
		if (close) {
			for (i=0; i<lineVerts.Count; i++)
				Debug.DrawLine(lineVerts[i], lineVerts[(i+1)%lineVerts.Count], Color.Lerp(color1, color2, (float)i / lineVerts.Count));
		} else {
			for (i=0; i<lineVerts.Count-1; i++)
				Debug.DrawLine(lineVerts[i], lineVerts[i+1], Color.Lerp(color1, color2, (float)i / lineVerts.Count));
		}
	}
}
