/*
 * Takes damage through AddDamage and, when energy reaches zero, replaces the object with prepared
 * debris. The "des" child and any head debris are activated and detached, the rigidbodies are
 * pushed by an explosion force, money is sent to the camera and the object is destroyed. The des
 * flag keeps this from running twice.
 */
using UnityEngine;

public class castle_destroyer : MonoBehaviour {

    private Rigidbody[] bodies;
    private Collider col;
    private Renderer rend;
    private bool des;

    private GameObject analit;

    public int energy = 10;
    public int money = 5;

    /// <summary>
    /// Holds the gun and head debris when a "head" child exists; otherwise both entries stay null
    /// and are skipped.
    /// </summary>
    private GameObject[] head_dess =  new GameObject[2];
    // Use this for initialization
    void Awake () 
    {
        analit = GameObject.FindGameObjectWithTag("analit");
        rend = GetComponent<Renderer>();
        col = GetComponent<Collider>();
        bodies = transform.Find("des").GetComponentsInChildren<Rigidbody>();
        if(transform.Find("head"))
        {
            head_dess[0] = transform.Find("head/gun/des").gameObject;
            head_dess[1] = transform.Find("head/des").gameObject;
        }
    }

    void AddDamage(int d)
    {
        // Energy 10 hit twice for 6 drops to 4 and then -2, so destruction fires on the second
        // hit.
        energy -= d;

        if(energy <= 0) Desr();
    }

    void Desr()
    {
        if(!des)
        {
            if(analit != null)
            {
                analit.SendMessage("Game", "moneyFree", SendMessageOptions.DontRequireReceiver);
                analit.SendMessage("SendEvent", "CastelDestroyed:" +  gameObject.name, SendMessageOptions.DontRequireReceiver);
            }

            des = true;
            
            GameObject.FindGameObjectWithTag("MainCamera").SendMessage("AddMoney", money, SendMessageOptions.DontRequireReceiver);
            transform.Find("des").gameObject.SetActive(true);

            // Detaching keeps the debris alive after this object is destroyed below.
            transform.Find("des").SetParent(null);

            foreach(GameObject o in head_dess)
            {
                if(o != null)
                {
                    o.SetActive(true);
                    o.transform.SetParent(null);
                }
            }

            foreach(Rigidbody r in bodies)
            {
                // Force 1000 applied from this object's position, with radius 100.
                r.AddExplosionForce(1000,transform.position,100f);
            }

            Destroy(gameObject);
        }
    }
}
