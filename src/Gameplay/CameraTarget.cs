/*
 * Marker component with no fields or methods of its own.
 */
using UnityEngine;

namespace Gameplay
{
	public class CameraTarget : MonoBehaviour
	{
	}
}
