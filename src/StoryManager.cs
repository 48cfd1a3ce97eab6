using System.Collections.Generic;
using UnityEngine;

public class StoryManager : MonoBehaviour
{
    [System.Serializable]
    public class Reward
    {
        public int currency;
        // The car's or track's name; empty for none.
        public string carUnlock = "";
        public string trackUnlock = "";
    }

    [System.Serializable]
    public class Story
    {
        public string name;
        public string descriptionTrackText;
        public Sprite imageLevel;
        public int selectedTrack;
        public RaceManager.RaceType raceType;
        public List<Reward> rewards = new List<Reward>();
    }

    [System.Serializable]
    public class Rival
    {
        public string openingRivalText;
        public Sprite imageRival;
    }

    public static StoryManager instance;

    public bool storyEnabled;
    public List<Story> storyList = new List<Story>();
    public List<Rival> rivalList = new List<Rival>();
    public int actualRival;

    // The count of story entries done is saved under this key.
    const string progressKey = "ActualStory";

    // The entry to race: the first one not done, or the last once the story is over.
    public int actualStory
    {
        get { return Mathf.Clamp(PlayerPrefs.GetInt(progressKey), 0, storyList.Count - 1); }
    }

    void Awake()
    {
        instance = this;
    }

    public void SelectRandomRival()
    {
        actualRival = Random.Range(0, rivalList.Count);
    }

    public bool ItIsOver()
    {
        return PlayerPrefs.GetInt(progressKey) >= storyList.Count;
    }

    public void ResetStory()
    {
        PlayerPrefs.SetInt(progressKey, 0);
    }
}
