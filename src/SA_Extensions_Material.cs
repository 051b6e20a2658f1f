/*
 * Sets a material's color alpha and leaves materials with no _Color property unchanged.
 */
using UnityEngine;


public static class SA_Extensions_Material  {

	public static void SetAlpha(this Material material, float value) {
		if(material.HasProperty("_Color")) {
			Color c = material.color;
			c.a = value;
			material.color = c;
		}
	}
}
