/*
 * A player-made control button that drives a chosen set of machine parts. AddObj toggles parts in
 * and out of the selection and paints them green. RotIndicator then records each part's place in
 * the Player hierarchy, switches the parts to custom control, spawns direction indicators and
 * fills directs. ChangeRot flips single directions, and CreateEnd or CancelCreate ends editing. At
 * play time buttonpress sends custom_go with each part's direction and buttonup sends 0.
 * LoadObjects rebuilds the selection from the stored indices. objs, root_objs, directs,
 * objs_indexis and indicators are matched by position.
 */
using UnityEngine;
using System.Collections.Generic;

public class custom_button : MonoBehaviour {

    /// <summary>
    /// Per-part sign sent with custom_go when pressed, at the same index as root_objs. It is 1 or
    /// -1 once RotIndicator recognises the part, and it stays 0 otherwise.
    /// </summary>
    public int[] directs;

    /// <summary>
    /// Read from the most recently added part; deselection, CreateEnd and CancelCreate paint parts
    /// with this one color.
    /// </summary>
    public Color start_color;
    /// <summary>
    /// Position of each selected part in the array returned by
    /// GetComponentsInChildren&lt;Transform&gt; on the Player object. LoadObjects can only restore
    /// the right parts if that hierarchy order is unchanged.
    /// </summary>
    public int[] objs_indexis;
    public int objs_count;

    /// <summary>
    /// Selected parts; for a part carrying conf_joint_rull, its "owheel" child is stored instead of
    /// the part itself.
    /// </summary>
    public List<GameObject> objs = new List<GameObject>();
    /// <summary>
    /// Receiver of custom_go for each part: a wheel's parent, a fire weapon itself, a
    /// conf_joint_rull object itself, or null for anything else.
    /// </summary>
    public List<GameObject> root_objs = new List<GameObject>();
    GameObject cam;

    public GameObject rot_dir_ind;
    public GameObject force_indic;

    public Texture forward_ind;
    public Texture back_ind;
    public Texture force_ind_left;
    public Texture force_ind_right;
    /// <summary>
    /// Filled by RotIndicator with one entry per part, null where a part gets no indicator, so
    /// ChangeRot can index it like objs.
    /// </summary>
    List<GameObject> indicators = new List<GameObject>();
    GameObject indic;

    /// <summary>
    /// While true, pressing removes the button instead of driving the parts; set through
    /// DeleteMode.
    /// </summary>
    bool delet_mode = false;

    public int ico_index;

    public Sprite[] icos;

	// Use this for initialization
	void Awake () {
        cam = GameObject.FindGameObjectWithTag("MainCamera");
	}

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Needs a child named "ico" with a UI Image, and index must lie inside icos.
    /// </summary>
    void SetIco(int index)
    {
        ico_index = index;
        transform.Find("ico").GetComponent<UnityEngine.UI.Image>().sprite = icos[index];
    }

    /// <summary>
    /// directs is read with the same index as root_objs, so it must be at least as long. In delete
    /// mode each part's parent is taken out of custom control before the button destroys itself.
    /// </summary>
    public void buttonpress()
    {
        if (!delet_mode)
        {
            for (int a = 0; a < root_objs.Count; a++)
            {
                if (root_objs[a] != null)
                    root_objs[a].SendMessage("custom_go", directs[a], SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            foreach (GameObject add_obj in objs)
            {
                if (add_obj != null && add_obj.transform.parent != null)
                    add_obj.transform.parent.SendMessage("custom", false, SendMessageOptions.DontRequireReceiver);
            }
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Undoes the whole edit: the indicators go, each part's parent leaves custom control, the part
    /// and any sibling "Cube" get start_color back, and the button is destroyed.
    /// </summary>
    void CancelCreate()
    {
        foreach (GameObject indi in indicators)
        {
            Destroy(indi);
        }
        indicators.Clear();
        foreach (GameObject obj in objs)
        {
            if (obj !=null)
            {
                obj.transform.parent.SendMessage("custom", false, SendMessageOptions.DontRequireReceiver);
                obj.GetComponent<Renderer>().material.color = start_color;
                if (obj.transform.parent.Find("Cube") != null)
                    obj.transform.parent.Find("Cube").GetComponent<Renderer>().material.color = start_color;
            }
        }

        cam.SendMessage("DisableGameGui", SendMessageOptions.DontRequireReceiver);
        Destroy(gameObject);
    }

    /// <summary>
    /// Sending 0 stops every driven part while the button is released.
    /// </summary>
    public void buttonup()
    {
        for (int a = 0; a < root_objs.Count; a++)
        {
            if (root_objs[a] != null)
                root_objs[a].SendMessage("custom_go", 0, SendMessageOptions.DontRequireReceiver);
        }
    }

    void SendCustom()
    {
        print("SendCustom");
    }

	void DeleteMode(bool d)
    {
        delet_mode = d;
    }

    /// <summary>
    /// Refreshes the stored indices after the Player hierarchy changes. A part no longer found
    /// keeps its old index.
    /// </summary>
    void ReCheckIndexis()
    {
        Transform[] trans = GameObject.FindGameObjectWithTag("Player").GetComponentsInChildren<Transform>();
        foreach (GameObject add_obj in objs)
        {
            for (int a = 0; a < trans.Length; a++)
            {
                if (trans[a].gameObject == add_obj)
                {
                    objs_indexis[objs.IndexOf(add_obj)] = a;
                }
            }
        }
        cam.SendMessage("DisableGameGui", SendMessageOptions.DontRequireReceiver);
    }

    void RotIndicator()
    {
        // Fresh arrays sized to the current selection; every direction starts at 0 until a branch
        // below sets it.
        objs_indexis = new int[objs.Count];
        directs = new int[objs.Count];
        

        Transform[] trans = GameObject.FindGameObjectWithTag("Player").GetComponentsInChildren<Transform>();
        foreach (GameObject add_obj in objs)
        {
            for (int a = 0; a < trans.Length; a++)
            {
                if (trans[a].gameObject == add_obj)
                {
                    objs_indexis[objs.IndexOf(add_obj)] = a;
                }
            }
            // Wheels are switched through their parent, fire weapons directly, matching the
            // receivers AddObj chose in root_objs.
            if (add_obj.tag == "wheel")
            {
                add_obj.transform.parent.SendMessage("custom", true, SendMessageOptions.DontRequireReceiver);
            }

            if (add_obj.tag == "fire_weapon")
            {
                add_obj.SendMessage("custom", true, SendMessageOptions.DontRequireReceiver);
            }


            if (add_obj.name == "owheel")
            {
                // a motor wheel (rull) turns on its axies as a conf_joint_rull does; a part with neither has no direction
                conf_joint_rull con = add_obj.transform.parent.GetComponent<conf_joint_rull>();
                rull rl = add_obj.transform.parent.GetComponent<rull>();
                // Axis and invert come from whichever component exists. A zero axis or null invert
                // leaves the indicator unturned and its texture unchanged.
                Vector3 axies = con != null ? con.axies : rl != null ? rl.axies : Vector3.zero;
                string invert = con != null ? con.invert : rl != null ? rl.invert : null;
                // Rotating indicator unless a conf_joint_rull says the joint is linear. Linear
                // joints get the force indicator with the right-hand arrow and direction 1.
                if (con == null || con.is_linear == false)
                {
                    indic = Instantiate(rot_dir_ind, add_obj.transform.position, add_obj.transform.rotation) as GameObject;
                    indicators.Add(indic);
                    if (axies == Vector3.forward)
                    {
                        indic.transform.Find("ind").rotation = Quaternion.LookRotation(add_obj.transform.forward);

                        // Offsets along the indicator's local z: "wheel_big" gets 0.8 and other
                        // parts 0.35. "wheel_big_m" falls into "other" and then adds 1, so it sits
                        // at 0.35 + 1 = 1.35.
                        if (add_obj.transform.parent.name == "wheel_big")
                            indic.transform.Find("ind").localPosition += new Vector3(0, 0, 0.8f);
                        else
                            indic.transform.Find("ind").localPosition += new Vector3(0, 0, 0.35f);

                        if (add_obj.transform.parent.name == "wheel_big_m")
                            indic.transform.Find("ind").localPosition += new Vector3(0, 0, 1);
                    }
                    if (axies == Vector3.up)
                    {
                        indic.transform.Find("ind").rotation = Quaternion.LookRotation(add_obj.transform.up);
                        indic.transform.Find("ind").localPosition += new Vector3(0, 0.35f, 0);
                    }
                    // Texture and sign per invert value: "fwd" and "left" give back_ind with -1,
                    // "back" and "right" give forward_ind with -1, "up" gives forward_ind with 1,
                    // and "down" gives back_ind with 1. Any other value leaves directs at 0.
                    // Example: axis up with "down" gives an indicator along the part's up, raised
                    // 0.35, showing back_ind, with direction 1.
                    if (invert == "fwd")
                    {
                        indic.transform.Find("ind").GetComponent<Renderer>().material.mainTexture = back_ind;
                        directs[objs.IndexOf(add_obj)] = -1;
                    }
                    if (invert == "back")
                    {
                        indic.transform.Find("ind").GetComponent<Renderer>().material.mainTexture = forward_ind;
                        directs[objs.IndexOf(add_obj)] = -1;
                    }
                    if (invert == "left")
                    {
                        indic.transform.Find("ind").GetComponent<Renderer>().material.mainTexture = back_ind;
                        directs[objs.IndexOf(add_obj)] = -1;
                    }
                    if (invert == "right")
                    {
                        indic.transform.Find("ind").GetComponent<Renderer>().material.mainTexture = forward_ind;
                        directs[objs.IndexOf(add_obj)] = -1;
                    }
                    if (invert == "up")
                    {
                        indic.transform.Find("ind").GetComponent<Renderer>().material.mainTexture = forward_ind;
                        directs[objs.IndexOf(add_obj)] = 1;
                    }
                    if (invert == "down")
                    {
                        indic.transform.Find("ind").GetComponent<Renderer>().material.mainTexture = back_ind;
                        directs[objs.IndexOf(add_obj)] = 1;
                    }
                }
                else
                {
                    indic = Instantiate(force_indic, add_obj.transform.position, add_obj.transform.rotation) as GameObject;
                    indicators.Add(indic);
                    indic.transform.Find("ind").GetComponent<Renderer>().material.mainTexture = force_ind_right;
                    indic.transform.Find("ind").localPosition += new Vector3(0, 0.3f, 0.12f);
                    directs[objs.IndexOf(add_obj)] = 1;
                }
            }
            else if (add_obj.name == "turbina")
            {
                // Turbines always get the left-hand force arrow and direction 1. An
                // "underwater_motor" parent shifts the arrow to (1.78, 0, 1) and turns it 90
                // degrees about y.
                indic = Instantiate(force_indic, add_obj.transform.position, add_obj.transform.rotation) as GameObject;
                indicators.Add(indic);
                indic.transform.Find("ind").GetComponent<Renderer>().material.mainTexture = force_ind_left;
                if (add_obj.transform.parent.name != "underwater_motor")
                    indic.transform.Find("ind").localPosition += new Vector3(0, 0, 1);
                else
                {
                    indic.transform.Find("ind").localPosition += new Vector3(1.78f, 0, 1);
                    indic.transform.Find("ind").localEulerAngles = new Vector3(0, 90, 0);
                }
                directs[objs.IndexOf(add_obj)] = 1;
            }
            else
                indicators.Add(null);

            if (add_obj.tag == "fire_weapon")
            {
                // Fire weapons always get 1; electro.custom_go fires only when it receives 1.
                directs[objs.IndexOf(add_obj)] = 1;
            }
        }
        cam.SendMessage("DisableGameGui", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Inverse of the index recording. Each child transform of Player is matched against every
    /// stored index. Example: objs_indexis {4, 9} puts trans[4] into objs[0] and trans[9] into
    /// objs[1]. An index past the end of trans leaves that slot null.
    /// </summary>
    void LoadObjects()
    {
        Transform[] trans = GameObject.FindGameObjectWithTag("Player").GetComponentsInChildren<Transform>();
        // Pre-filled with nulls so slots can be assigned by index. Parts that are neither wheel
        // nor fire weapon keep a null receiver.
        objs = new List<GameObject>(new GameObject[objs_indexis.Length]);
        root_objs = new List<GameObject>(new GameObject[objs_indexis.Length]);

        for (int a = 0; a < trans.Length; a++)
        {
            for (int b = 0; b < objs_indexis.Length; b++)
            {
                if (objs_indexis[b] == a)
                {
                    objs[b] = trans[a].gameObject;
                    if (trans[a].tag == "wheel")
                    {
                        root_objs[b] = trans[a].parent.gameObject;
                    }

                    if (trans[a].tag == "fire_weapon")
                    {
                        root_objs[b] = trans[a].gameObject;
                    }

                    if (trans[a].transform.tag == "wheel")
                    {
                        trans[a].parent.SendMessage("custom", true, SendMessageOptions.DontRequireReceiver);
                    }

                    if (trans[a].tag == "fire_weapon")
                    {
                        trans[a].SendMessage("custom", true, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }

        // ico_index must already hold the saved icon before this call.
        SetIco(ico_index);
        cam.SendMessage("DisableGameGui", SendMessageOptions.DontRequireReceiver);

    }
    /// <summary>
    /// Clicking a conf_joint_rull object is mapped to its "owheel" child, because AddObj stored the
    /// child in objs. Every toggle flips directs between 1 and -1, and a 0 becomes 1. Example:
    /// back_ind with -1 becomes forward_ind with 1.
    /// </summary>
    void ChangeRot(GameObject obj)
    {
        if (obj.GetComponent<conf_joint_rull>())
            obj = obj.transform.Find("owheel").gameObject;
        for (int a = 0; a <objs.Count; a ++)
        {
            if (objs[a] == obj)
            {
                conf_joint_rull con = objs[a].transform.parent.GetComponent<conf_joint_rull>();
                // With a joint, rotating means not linear. Without one, only a part named "owheel"
                // counts as rotating, so turbines take the force-arrow branch.
                if (con != null ? con.is_linear == false : objs[a].name == "owheel")
                {
                    if (indicators[a].transform.Find("ind").GetComponent<Renderer>().material.mainTexture == back_ind)
                    {
                        indicators[a].transform.Find("ind").GetComponent<Renderer>().material.mainTexture = forward_ind;
                        if(directs[a] == 1)
                            directs[a] = -1;
                        else
                            directs[a] = 1;
                    }
                    else
                    {
                        indicators[a].transform.Find("ind").GetComponent<Renderer>().material.mainTexture = back_ind;
                        if (directs[a] == 1)
                            directs[a] = -1;
                        else
                            directs[a] = 1;
                    }
                }
                else
                {
                    if(indicators[a].transform.Find("ind").GetComponent<Renderer>().material.mainTexture == force_ind_right)
                    {
                        indicators[a].transform.Find("ind").GetComponent<Renderer>().material.mainTexture = force_ind_left;
                        if (directs[a] == 1)
                            directs[a] = -1;
                        else
                            directs[a] = 1;
                    }
                    else
                    {
                        indicators[a].transform.Find("ind").GetComponent<Renderer>().material.mainTexture = force_ind_right;
                        if (directs[a] == 1)
                            directs[a] = -1;
                        else
                            directs[a] = 1;       
                    }
                }
                print("Direct changet to " + directs[a]);
            }
        }
        cam.SendMessage("DisableGameGui", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Ends editing but keeps the selection, directions and custom control, so the button stays
    /// usable; only the indicators and the highlight go.
    /// </summary>
    void CreateEnd()
    {
        foreach (GameObject indi in indicators)
        {
            Destroy(indi);
        }
        indicators.Clear();
        foreach (GameObject obj in objs)
        {
            obj.GetComponent<Renderer>().material.color = start_color;
            if (obj.transform.parent.Find("Cube") != null)
                obj.transform.parent.Find("Cube").GetComponent<Renderer>().material.color = start_color;
        }
        
        cam.SendMessage("DisableGameGui", SendMessageOptions.DontRequireReceiver);
    }
    /// <summary>
    /// Toggles one part in or out of the selection, then repaints every selected part green.
    /// </summary>
    void AddObj(GameObject obj)
    {
        print(obj.name);
        // A joint whose "owheel" is already selected is mapped to that child so the click
        // deselects it.
        if (obj.GetComponent<conf_joint_rull>() && objs.Contains(obj.transform.Find("owheel").gameObject))
            obj = obj.transform.Find("owheel").gameObject;
        if (objs.Contains(obj))
        {
            objs_count--;
            obj.GetComponent<Renderer>().material.color = start_color;

            if (obj.transform.parent.Find("Cube") != null)
                obj.transform.parent.Find("Cube").GetComponent<Renderer>().material.color = start_color;
            // Done before objs.Remove because IndexOf needs obj still in the list to find the
            // matching receiver.
            root_objs.RemoveAt(objs.IndexOf(obj));
            objs.Remove(obj);
        }
        else
        {
            // A Unity object compares to false when missing, so this branch handles parts without
            // conf_joint_rull.
            if (obj.GetComponent<conf_joint_rull>() == false)
            {
                start_color = obj.GetComponent<Renderer>().material.color;
                objs.Add(obj);
                objs_count++;
                if (obj.tag == "wheel")
                {
                    root_objs.Add(obj.transform.parent.gameObject);
                }
                else
                    root_objs.Add(obj.tag == "fire_weapon" ? obj : null);
            }
            else
            {
                // Joints store their "owheel" child as the part and the joint itself as the
                // receiver.
                start_color = obj.transform.Find("owheel").GetComponent<Renderer>().material.color;
                objs.Add(obj.transform.Find("owheel").gameObject);
                objs_count++;
                root_objs.Add(obj);
            }
        }
        foreach (GameObject obj2 in objs)
        {
            obj2.GetComponent<Renderer>().material.color = Color.green;

            if (obj2.transform.parent.Find("Cube") != null)
                obj2.transform.parent.Find("Cube").GetComponent<Renderer>().material.color = Color.green;
        }
        cam.SendMessage("DisableGameGui", SendMessageOptions.DontRequireReceiver);
    }
    void ShowObjs()
    {
        foreach (GameObject obj in objs)
        {
            obj.GetComponent<Renderer>().material.color = Color.green;

            if (obj.transform.parent.Find("Cube") != null)
                obj.transform.parent.Find("Cube").GetComponent<Renderer>().material.color = Color.green;
        }
        cam.SendMessage("DisableGameGui", SendMessageOptions.DontRequireReceiver);
    }
    void RemoveObj(GameObject obj)
    {
        objs.Remove(obj);
    }
}

[System.Serializable]
public class CustomButton
{
    public float pos_x;
    public float pos_y;
    public int[] objs_indexies;
    public int[] directs;
    public int ico;
}
