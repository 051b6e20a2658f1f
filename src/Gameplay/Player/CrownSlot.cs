/*
 * Empty marker component; the crown copies its position and rotation on the leading racer.
 */
using UnityEngine;

namespace Gameplay.Player
{
	public class CrownSlot : MonoBehaviour
	{
	}
}
