using UnityEngine;


public class DontDestroyLoader : MonoBehaviour {
   
    public GameObject dontDestroyOnLoad;
    
    /// <summary>
    /// Instantiates the prefab only while SoundManager.instance is null, which keeps repeated scene
    /// loads from spawning duplicates.
    /// </summary>
    void Awake() {
        if (SoundManager.instance == null)
            Instantiate(dontDestroyOnLoad);
    }
}
