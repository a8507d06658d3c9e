/*
 * A house that burns or breaks apart. Fire or enough damage sends money to the main camera and
 * swaps the house for its fractured child, which is activated and detached. Flame starts the fire
 * only once, and the house collapses seven seconds later. The explosion path also pushes every
 * fractured piece outward.
 */
using UnityEngine;
using System.Collections;

public class wood_house : MonoBehaviour {
	
	
	private ParticleEmitter 	emitter;
	
	private GameObject 			home_fractured;
	private Rigidbody[] 		bodies;
	private AudioSource 		aud;
	
	public int 					energy = 2;
	public int 					money = 10;
	void Awake(){
		aud = GetComponent<AudioSource>();
		emitter = transform.Find("fire").GetComponent<ParticleEmitter>();
		home_fractured = transform.Find("des").gameObject;
		bodies = home_fractured.GetComponentsInChildren<Rigidbody>();
		
	}
	
	void Flame(){
		if(!emitter.emit){
			aud.Play();
			emitter.emit = true;
			StartCoroutine("FlameDead");
		}
	}
	
	void AddDamage(int d){
		energy -= d;
		// The second test passes only on the hit that takes energy from above zero to zero or
		// below: energy 2 hit for 3 drops to -1 and explodes, and later hits from -1 are ignored.
		if (energy<=0 && energy+d>0){DeadExp();}
		}
	
	void DeadLite(){
		DeadSimple();
		}
	
	void DeadOnHalfs(){
		
		DeadSimple();
		}
	
	void DeadOnParts(){
		DeadSimple();
		}
	
	IEnumerator FlameDead(){
		yield return new WaitForSeconds(7f);
		DeadSimple();
	}
	
	void DeadSimple(){
		GameObject.FindGameObjectWithTag("MainCamera").SendMessage("AddMoney",money,SendMessageOptions.DontRequireReceiver);
		Destroy(GetComponent<Collider>());
		home_fractured.SetActive(true);
		home_fractured.transform.SetParent(null);
		Destroy(gameObject);
	}
	
	void DeadExp(){
		print("exp");
		GameObject.FindGameObjectWithTag("MainCamera").SendMessage("AddMoney",money,SendMessageOptions.DontRequireReceiver);
		Destroy(GetComponent<Collider>());
		home_fractured.SetActive(true);
		home_fractured.transform.SetParent(null);
		
		foreach(Rigidbody body in bodies){
			print(body.name);
			body.AddExplosionForce(500, transform.position,500);
		}
		
		Destroy(gameObject);
	}
	
	
}
