/*
 * Spawns up to count bolt prefabs at startup, each placed 2 units above whatever a downward ray
 * hits below a random point in the rectangle around this object.
 */
using UnityEngine;

public class curency_inst : MonoBehaviour {

    public GameObject bolt;
    public float x_max = 100;
    public float x_min = -100;
    public float z_max = 100;
    public float z_min = -100;
    public int count = 10;
    RaycastHit hit;

    void Awake()
    {
        for (int a = 0; a < count; a++)
        {
            Vector3 pos = new Vector3(Random.Range(x_min, x_max), 0, Random.Range(z_min, z_max));
            // The ray starts at this object's height, up to 2000 units down.
            Physics.Raycast(transform.position + pos, Vector3.down, out hit, 2000);
            if (hit.collider != null)
                Instantiate(bolt, hit.point + Vector3.up * 2, Quaternion.identity);
        }
    }

	// Update is called once per frame
	void Update () {
	
	}
}
