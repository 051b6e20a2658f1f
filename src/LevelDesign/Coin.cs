using UnityEngine;

namespace LevelDesign
{
	public class Coin : MonoBehaviour 
	{
	}
}
