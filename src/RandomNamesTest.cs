/*
 * Drives a test screen for RandomNames. It initializes the service once in Start, refreshes the
 * available and used name lists every tenth frame, and shows a newly drawn name whenever
 * getRandomName is called.
 */
using UnityEngine;
using UnityEngine.UI;

using AlreNor;
using AlreNor.Services.GameTools;
using System.Collections.Generic;
using AlreNor.Services.DevTools;

public class RandomNamesTest : MonoBehaviour {
    public Text availableNamesText, usedNamesText, currentNameText;
    int framesToUpdateTexts = 10;
    int currentFrames = 0;

	// Use this for initialization
	void Start () {
		RandomNames.Init(1, AlreNor.Services.DevTools.Cache.TIME_UNIT.Minutes,20);
    }

    // Update is called once per frame
    void Update () {
        // The counter starts at 0, so the first frame refreshes at once, and then frames 10, 20
        // and so on refresh.
        if(currentFrames % framesToUpdateTexts == 0)
        {
            UpdateTexts();
        }
        currentFrames++;
    }

    public void getRandomName()
    {
        string newName = RandomNames.GetRandomName();
        currentNameText.text = newName;
    }
    void UpdateTexts()
    {
        // The lists are read again on each refresh, so names drawn by getRandomName show up here
        // within ten frames.
        availableNamesText.text = getString(RandomNames.availableNames);
        usedNamesText.text = getString(RandomNames.usedNames);
    }
    /// <summary>
    /// Puts a comma and newline between names but not after the last one, so ["a","b"] gives
    /// "a,\nb" and an empty list gives an empty string.
    /// </summary>
    string getString(List<string> l)
    {
        string s = string.Empty;
        for (int i = 0; i < l.Count; i++)
        {
            s += l[i];
            if(i < l.Count-1)
            {
                s += ",\n";
            }
        }
        return s;
    }
}
