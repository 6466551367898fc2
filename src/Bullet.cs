/*
 * When a bullet's trigger touches an Enemy-tagged collider, it spawns a floating damage text above
 * the enemy, rolls damage near atk, sends that amount to the enemy's Damage, and destroys itself.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {

	public float atk = 20f;
	
	private int damage;
	
	public GameObject textEffect;
	
	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void Damage () {		
	}
	
	void OnTriggerEnter (Collider other) {		
		if(other.tag == "Enemy"){
			GameObject go = (GameObject) Instantiate(textEffect);
			go.transform.position = other.transform.position + new Vector3(0,1,0);
			// Integer Random.Range excludes its upper bound, so atk 20 gives 15 through 24.
			int atk = Random.Range((int) (this.atk - 5), (int) (this.atk + 5));
			go.SendMessage("SetText", atk);
			go.SendMessage("SetTween", transform);
			other.SendMessage("Damage", atk);
			go.transform.localScale = Vector3.one;			
			Destroy(gameObject);
		}
	}	
}
