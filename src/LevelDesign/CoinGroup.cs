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
				string ErrorMsg = "CoinGroup without a tag !";
				Debug.LogError(ErrorMsg);
				gameObject.name = ErrorMsg;
			}
			else
			{
				UpdateName();
			}
		}

		private void UpdateName()
		{
			int SpawnCount = GetSpawnCount();
			gameObject.name = string.Format("CoinGroup({0})[{1}]", groupTag, SpawnCount);
		}

		private int GetSpawnCount()
		{
			return GetComponentsInChildren<CoinSpawn>().Length;
		}
	}
}
