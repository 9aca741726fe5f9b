/*
 * Draws a cubic Bézier curve with a LineRenderer from sPosObj to ePosObj, pulled toward the two
 * control transforms. Each Update first copies the four positions into fields, then samples the
 * curve at evenly spaced t and writes each point. Both steps are virtual, so a subclass can supply
 * other positions.
 */
using UnityEngine;
using System.Collections.Generic;
[RequireComponent(typeof(LineRenderer))]
public class CubicBezierLineRenderer : MonoBehaviour {
	public int LineVertNum = 50;
	protected LineRenderer line;

	public Transform sPosObj;
	public Transform ePosObj;
	public Transform subVert1;
	public Transform subVert2;

	protected Vector3 sPos;
	protected Vector3 ePos;
	protected Vector3 v1Pos;
	protected Vector3 v2Pos;
	protected List<Vector3> vertList;

	void Awake(){
		line = GetComponent<LineRenderer> ();
		line.SetVertexCount (LineVertNum);
	}
	protected void Update(){
		GetVertPosition ();
		RenderLine ();
	}
	protected virtual void GetVertPosition(){
		sPos = sPosObj.position;
		ePos = ePosObj.position;
		v1Pos = subVert1.position;
		v2Pos = subVert2.position;
	}
	protected virtual void RenderLine(){
		vertList = new List<Vector3> ();
		for (int i = 0; i < LineVertNum; i++) {
			// t runs from 0 to 1 inclusive, e.g. with 50 vertices i = 49 gives t = 1, the end
			// point.
			float t = (float)i / (LineVertNum - 1);
			float x = (1 - t) * (1 - t) * (1 - t) * sPos.x + 3 * (1 - t) * (1 - t) * t * v1Pos.x + 3 * (1 - t) * t * t * v2Pos.x + t * t * t * ePos.x;
			float y = (1 - t) * (1 - t) * (1 - t) * sPos.y + 3 * (1 - t) * (1 - t) * t * v1Pos.y + 3 * (1 - t) * t * t * v2Pos.y + t * t * t * ePos.y;
			// Z is dropped, so every point lies in the z = 0 plane.
			Vector3 p = new Vector3 (x, y, 0);
			vertList.Add (p);
			line.SetPosition (i, p);
		}
	}
}
