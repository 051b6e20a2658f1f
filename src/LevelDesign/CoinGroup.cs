/*
 * Names coin groups in the editor whenever inspector values change: tag A with four child spawns
 * becomes CoinGroup(A)[4]. An empty tag logs an error and is used as the name.
 */
using UnityEngine;

namespace LevelDesign
{
	public class CoinGroup : MonoBehaviour 
	{
		[SerializeField]
		private string groupTag = null;

		public string GroupTag { get { return groupTag; } }

		private void OnValidate()
		{
			if (string.IsNullOrEmpty(groupTag))
			{
				string errorMsg = "CoinGroup without a tag !";
				Debug.LogError(errorMsg);
				gameObject.name = errorMsg;
			}
			else
			{
				UpdateName();
			}
		}

		private void UpdateName()
		{
			int spawnCount = GetSpawnCount();
			gameObject.name = string.Format("CoinGroup({0})[{1}]", groupTag, spawnCount);
		}

		private int GetSpawnCount()
		{
			return GetComponentsInChildren<CoinSpawn>().Length;
		}
	}
}
