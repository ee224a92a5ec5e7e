using UnityEngine;
public class Loader : MonoBehaviour {

    //The Game Manager Prefab needs to be set in the inspector
    public GameObject gameManager;
    public GameObject soundManager;
    void Awake() {
        //Check if GameManager exists
        if (GameManager.instance == null)
            //Instantiate GameManager
            Instantiate(gameManager);
    }
}
