/*
 * An electric weapon that, every 3 s, picks the first "enemy"-tagged object closer than
 * shoot_dist. It plays the sound and lets Update draw a random arc for 0.1 s, then sends
 * ElectroDead. custom(true) pauses that loop, and custom_go(1) then fires once with the same
 * steps. custom_can blocks further shots for 3 s. The can flag links both coroutines to Update.
 */
using UnityEngine;
using System.Collections;

public class electro : MonoBehaviour {

    GameObject[] enemys;
    public GameObject target;
    LineRenderer LR;
    public float shoot_dist = 10;
    bool can;
    AudioSource aud;
    bool custom_control = false;

    bool custom_can = true;

    public float arcLength = 2, arcVariation = 2;
    public float inaccuracy = 1;
    
    void Awake()
    {
        aud = transform.Find("gun").GetComponent<AudioSource>();
        LR = transform.Find("gun").GetComponent<LineRenderer>();
        StartCoroutine("Checked");
    }

    IEnumerator Checked()
    {
        while(true)
        {
            // The loop keeps running under custom control but skips targeting, so custom(false)
            // resumes automatic fire at the next 3 s tick.
            if(!custom_control)
            {
                enemys = GameObject.FindGameObjectsWithTag("enemy");
                target = null;
                foreach(GameObject enemy in enemys)
                {
                    if (Vector3.Distance(enemy.transform.position, transform.position) < shoot_dist)
                    {
                        target = enemy;
                        break;
                    }
                }
                if (target != null)
                {
                    can = true;
                    aud.Play();
                    yield return new WaitForSeconds(0.1f);
                    can = false;
                    // Re-checked because the target may have been destroyed during the 0.1 s wait.
                    if (target != null)
                    {
                        target.SendMessage("ElectroDead", SendMessageOptions.DontRequireReceiver);
                    }
                    // A single vertex collapses the arc to its start point, hiding it until the
                    // next shot.
                    LR.SetVertexCount(1);
                }
            }
            yield return new WaitForSeconds(3);
        }
    }

    void custom(bool b)
    {
        print("custom " + b.ToString());
        custom_control = b;
    }

    IEnumerator custom_go(int i)
    {
        // Any value other than 1, such as the 0 from a released button, does nothing.
        if(i == 1 && custom_can == true)
        {
            custom_can = false;
            enemys = GameObject.FindGameObjectsWithTag("enemy");
            target = null;
            foreach (GameObject enemy in enemys)
            {
                if (Vector3.Distance(enemy.transform.position, transform.position) < shoot_dist)
                {
                    target = enemy;
                    break;
                }
            }
            if (target != null)
            {
                can = true;
                aud.Play();
                yield return new WaitForSeconds(0.1f);
                can = false;
                if (target != null)
                {
                    target.SendMessage("ElectroDead", SendMessageOptions.DontRequireReceiver);
                }
                LR.SetVertexCount(1);
            }
            yield return new WaitForSeconds(3);
            custom_can = true;
        }
    }

    void Update()
    {
        if (can == true && target != null)
        {
            Vector3 lastPos = transform.position;
            int i = 1;
            LR.SetPosition(0, transform.position);
            // Builds the arc step by step toward a point 1.5 above the target's position. Each
            // step takes the jittered direction, scales it by a random length and appends a
            // vertex. It stops once the last point is within 0.5 of that aim point.
            while (Vector3.Distance(target.transform.position + Vector3.up * 1.5f, lastPos) > 0.5f)
            {
                LR.SetVertexCount(i + 1);
                Vector3 nextDir = target.transform.position + Vector3.up * 1.5f - lastPos;
                nextDir.Normalize();
                nextDir = Randomize(nextDir, inaccuracy);
                nextDir *= Random.Range(arcLength * arcVariation, arcLength);
                nextDir += lastPos;

                LR.SetPosition(i, nextDir);

                i++;
                lastPos = nextDir;
            }
        }
	}

    /// <summary>
    /// Adds a random offset of up to ±1 per axis, scaled by inaccuracy, then renormalizes. The
    /// result is always unit length, and a larger inaccuracy bends it further.
    /// </summary>
    Vector3 Randomize(Vector3 v3, float inaccuracy)
    {
        v3 += new Vector3(Random.Range(-1F, 1F), Random.Range(-1F, 1F), Random.Range(-1F, 1F)) * inaccuracy;
        v3.Normalize();
        return v3;
    }
}
