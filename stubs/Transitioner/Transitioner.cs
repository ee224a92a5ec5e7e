// Stand-in for the Transitioner screen-transition asset: prints the transitions it is asked for.
using UnityEngine;

public class Transitioner : MonoBehaviour
{
    static Transitioner instance;
    public static Transitioner Instance
    {
        get
        {
            if (instance == null) instance = new GameObject("_Transitioner").AddComponent<Transitioner>();
            return instance;
        }
    }
    public void TransitionOutWithoutChangingScene() { EngineHost.Print("Transition: out"); }
    public void TransitionInWithoutChangingScene() { EngineHost.Print("Transition: in"); }
}
