/*
 * Damage spawns dust on each hit, subtracts from energy and destroys the object once energy is
 * zero or less.
 */
using UnityEngine;

public class destroyer : MonoBehaviour {

    public el_tupe tupe;
    public int energy;
    public GameObject dust;

    Transform inst_pos;

    void Awake()
    {
        // Null without an inst_pos child, in which case Damage spawns dust at the object itself.
        inst_pos = transform.Find("inst_pos");
    }

    public void Damage(int d)
    {
        if (inst_pos != null)
            Instantiate(dust, inst_pos.position, Quaternion.identity);
        else
            Instantiate(dust, transform.position, Quaternion.identity);
        energy -= d;
        if (energy <= 0)
        {
            Destroy(gameObject);
        }
    }
}
