/*
 * Computes geometry from Bounds: one corner, edge or face point chosen per axis, and the combined
 * world bounds of every renderer on an object and its children.
 */
using UnityEngine;


public static class SA_Extensions_Bounds  {

	public static Vector3 GetVertex(this Bounds bounds, SA_VertexX x, SA_VertexY y, SA_VertexZ z) {
		Vector3 vertex = bounds.center;

		// An enum value not listed in a switch leaves that coordinate at the center.
		switch(x) {
			case SA_VertexX.Left: vertex.x -= bounds.extents.x; break;
			case SA_VertexX.Right: vertex.x += bounds.extents.x; break;
		}

		switch(y) {
			case SA_VertexY.Top: vertex.y += bounds.extents.y; break;
			case SA_VertexY.Bottom: vertex.y -= bounds.extents.y; break;
		}

		switch(z) {
			case SA_VertexZ.Front: vertex.z += bounds.extents.z; break;
			case SA_VertexZ.Back: vertex.z -= bounds.extents.z; break;
		}

		return vertex;
	}

	
	public static Bounds CalculateBounds(GameObject obj) {

		// The flag makes the first renderer found replace the default bounds instead of enlarging
		// them. Without it, a lone renderer at (5,0,0) would be stretched to reach the origin.
		bool initialized = false;
		Bounds bounds = new Bounds();
		

		var renderers = obj.GetComponentsInChildren<Renderer>();
		var cr = obj.GetComponent<Renderer>();
		if(cr != null) {
			bounds = cr.bounds;
			initialized = true;
		}
		
		
		foreach(var renderer in renderers) {
			
			if(!initialized) {
				bounds = renderer.bounds;
				initialized = true;
			} else {
				bounds.Encapsulate(renderer.bounds);
			}
			
		}
		
		
		
		// With no renderers at all, this is a zero-size Bounds at the origin.
		return bounds;
	}
	
}
