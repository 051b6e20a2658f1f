/*
 * Marks a coin spawn point in the editor with a yellow sphere of radius 1.
 */
using UnityEngine;

namespace LevelDesign
{
	public class CoinSpawn : MonoBehaviour 
	{
		private void OnDrawGizmos()
		{
            Gizmos.color = Color.yellow;
			Gizmos.DrawSphere(this.transform.position, 1f);
		}
	}
}
