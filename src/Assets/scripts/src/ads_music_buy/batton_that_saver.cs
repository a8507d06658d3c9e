/*
 * When the serialized flag is set, Awake selects this object's UI Button and tints the assigned
 * image light grey.
 */
using UnityEngine;

public class batton_that_saver : MonoBehaviour {

    [SerializeField]
    private UnityEngine.UI.Image img;

    [SerializeField]
    private bool on;

    void Awake()
    { 
        if(on == true)
            {
                GetComponent<UnityEngine.UI.Button>().Select();
                img.color = new Color(0.8f,0.8f,0.8f,1f);
            }
    }
}
