/*
 * Exposes the base SDK name with "+unity" removed, computed on first read and then cached.
 */
using UnityEngine;

public class MoPub : MoPubAndroid
{
    private static string _sdkName;
    
	public new static string SdkName
	{
		get
		{
			return _sdkName ?? (_sdkName = MoPubAndroid.GetSdkName().Replace("+unity", string.Empty));
		}
	}
}
