/*
 * Drives one enemy through patrol, sight, chase, attack and death. Start sets up a patrol that
 * moves back and forth between x=0 and x=-5 through iTween completion callbacks, and a value sweep
 * that keeps swinging a 5-unit sight ray. Update casts that ray each frame: seeing the Player
 * starts a chase, and losing sight for longer than chaseTime resumes the patrol. Touching the
 * player triggers an attack, which the Animator's Idle state re-arms. Damage or DamageHit lowers
 * health, and at zero the enemy dies, explodes after 2 seconds and sends End to Tower.
 */
using UnityEngine;
using System.Collections;

public class Enemy : MonoBehaviour {

	Ray ray;
	
	Vector3 direction = Vector3.zero;
	Vector3[] path;
	Vector3 from;
	Vector3 to;
	float value = 1;
	Vector3 prevDirection = Vector3.zero;
	
	GameObject player;	
	Animator animator;
	
	public GameObject weapon;
	public GameObject textEffect;
	public GameObject dieEffect;
	
	Vector3 currentDirection;
	
	public float chaseCount; 
	public float chaseTime = 2;
	float Angle;
	
	bool isCanMove = true;
	bool isDie;
	
	public float atk = 40;
	
	public int health = 200;
	int maxHealth;
	
	public bool isReadyHit = true;
	
	bool reverseMove;
	bool chase;
	bool reverse;
	
	public AudioClip die;
	public AudioClip bomb;
	public AudioClip hit;
	
	// Use this for initialization
	void Start () {
		player = GameObject.Find("Player");		
		animator = GetComponent<Animator>();
		
		ray = new Ray(transform.position + new Vector3(0, 1, 0), direction);
		
		// The patrol ends keep the spawn y and z and differ only in x, 0 and -5.
		from = transform.position; from.x = 0;
		to = transform.position; to.x = -5;		
		path = new Vector3[]{from, to};
		// reverseMove starts false, so the first leg goes to from, and each completion then
		// alternates.
		MovePath();
		CompleteValue();
		animator.SetBool("Walk", true);
		weapon.collider.enabled = false;
		
		maxHealth = health;
	}
	
	public float GetHp () {
		// For example, 150 of 200 health gives 0.75.
		return (float) health / maxHealth;
	}
	
	// Update is called once per frame
	void Update () {		
		if(!isDie){
			RaycastHit hitInfo;
			if(Physics.Raycast(ray, out hitInfo, 5)){
				
				if(hitInfo.transform.tag == "Player"){			
					if(!chase){
						chase = true;				
						
					}
					
					// Reissued every frame the player is seen, so the target follows the player's
					// latest position.
					iTween.MoveTo(gameObject, iTween.Hash(
						"name", "EnemyChase",
						"speed", 4f, 
						"position", hitInfo.transform.position, 
						"easetype", "linear",
						"looktarget", player.transform,
						"oncomplete", "WaitMove"
						));
					
					animator.SetBool("Run", true);	
					// Resetting on each sighting makes chaseCount measure time since the player
					// was last seen.
					chaseCount = 0;
				}
			}
			else{			
				if(chase){
					// With chaseTime 2, patrol resumes only after more than 2 seconds without a
					// hit.
					if(chaseCount > chaseTime){
						MovePath();				
						chaseCount = 0;
						chase = false;
						animator.SetBool("Run", false);
						animator.SetBool("Walk", true);						
					}
					else {
						chaseCount += Time.deltaTime;
					}
				}
			}
			
			// Reaching Idle re-arms the attack and turns the weapon collider off, so the weapon
			// only hurts during an attack.
			if(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle")){
				isReadyHit = true;
				isCanMove = true;
				weapon.collider.enabled = false;
			}
		}
	}
	
	void MovePath () {		
		isCanMove = true;
		if(!reverseMove){
			iTween.MoveTo(gameObject, iTween.Hash(
				"name", "EnemyMove",
				"speed", 2f,
				"position",from,
				"orienttopath",true,
				"easetype","linear",
				"oncomplete", "MovePath"
				)); 
		}
		else{
			iTween.MoveTo(gameObject, iTween.Hash(
				"name", "EnemyMove",
				"speed", 2f,
				"position",to,
				"orienttopath",true,
				"easetype","linear",
				"oncomplete", "MovePath"
				));	
		
		}
		
		// Flipped after the tween is issued, so the next completion heads for the opposite end.
		reverseMove = !reverseMove;
	}
	
	void WaitMove () {
		animator.SetBool("Run", false);
		animator.SetBool("Walk", false);	
		
		if(isDie) GameObject.Find("Girl").SendMessage("StartPlay");
	}
	
	
	void CompleteValue () {			
		if(!reverse){
			// Each completion calls CompleteValue again, sweeping between -1 and 1 indefinitely.
			iTween.ValueTo (gameObject, iTween.Hash("speed", 5, "onupdate", "UpdateValue", "from", -1, "to", 1,"oncomplete","CompleteValue"));
		}
		else{
			iTween.ValueTo (gameObject, iTween.Hash("speed", 5, "onupdate", "UpdateValue", "from", 1, "to", -1, "oncomplete", "CompleteValue"));
		}
		
		reverse = !reverse;
	}
	
	void UpdateValue (float value) {
		// z is the sideways swing; x = cos(value) stays between about 0.54 and 1 over the -1 to 1
		// range.
		direction.z = value;		
		direction.x = Mathf.Cos(value);
		
		ray.origin = transform.position + new Vector3(0, 1, 0);
		// The sign choice makes the added x component point the same way the enemy faces along x.
		if(transform.forward.x > 0){
			ray.direction = transform.forward + direction;
		}
		else{
			ray.direction = transform.forward - direction;
		}
	}
	
	void OnDrawGizmos () {
		Gizmos.color = Color.red;
		Gizmos.DrawRay(ray.origin, ray.direction * 5);
	}
	
	void OnCollisionEnter(Collision collision){				
		// isReadyHit blocks a new attack until Idle resets it.
		if(isReadyHit){
			if(collision.transform.tag == "Player"){
				weapon.collider.enabled = true;
				animator.SetTrigger("Attack");
				// Stopping the chase tween keeps the enemy in place while the attack plays.
				iTween.StopByName("EnemyChase");
			}
		}
	}
	
	public void Hit (GameObject hit) {
		// Clearing the flag limits each attack to one hit; Update sets it again in Idle.
		if(isReadyHit){
			isReadyHit = false;
			GameObject go = (GameObject) Instantiate(textEffect);
			go.transform.position = hit.transform.position + new Vector3(0, 1, 0);
			int atk = Random.Range((int) (this.atk - 5), (int) (this.atk + 5));
			go.SendMessage("SetText", atk);
			go.SendMessage("SetTween", transform);
			go.transform.localScale = Vector3.one;	
			hit.SendMessage("Damage", atk);
		}
	}
	
	/// <summary>
	/// Unlike Damage, this shows a damage text for itself and sends no Win to the Player.
	/// </summary>
	public void DamageHit (int point) {
		
		GameObject go = (GameObject) Instantiate(textEffect);
		go.transform.position = transform.position + new Vector3(0,1,0);
		go.SendMessage("SetText", point);
		go.SendMessage("SetTween", transform);
		
		health -= point;
		if(health <= 0){
			health = 0;
			
			// Disabling the collider stops further bullets and collisions from counting after
			// death.
			collider.enabled = false;
			
			animator.Play("Die");				
			SoundControl.instance.Play(2, die);			
			isDie = true;
			// Stops every iTween on this object, including the patrol and sight sweep loops.
			iTween.Stop(gameObject);
			
			StartCoroutine(WaitDie());
		}
		else{
			SoundControl.instance.Play(2, hit);	
		}
	}
	
	void Damage (int point) {	
		health -= point;
		if(health <= 0){
			health = 0;
			collider.enabled = false;
			animator.Play("Die");
			isDie = true;
			iTween.Stop(gameObject);
			
			// Damage, the message Bullet sends, also tells the Player it won.
			GameObject.Find("Player").SendMessage("Win");			
			SoundControl.instance.Play(2, die);
			
			StartCoroutine(WaitDie());
		}
		else{
			SoundControl.instance.Play(2, hit);	
		}
	}
	
	void Win () {
		StartCoroutine(WaitWin());
	}
	
	IEnumerator WaitWin () {
		yield return new WaitForSeconds(2);
		// Setting isDie here halts Update's sensing; WaitMove then sends StartPlay to Girl once
		// the walk to Plane completes.
		isDie = true;			
		iTween.Stop(gameObject);
		animator.SetBool("Walk", true);
		
		Vector3 target = GameObject.Find("Plane").transform.position;
		
		iTween.MoveTo(gameObject, iTween.Hash( 
			"speed", 3f,
			"position", target,
			"easetype", "linear",
			"looktarget", target,
			"oncomplete","WaitMove"
		));
	}
	
	IEnumerator WaitDie () {
		yield return new WaitForSeconds(2);
		SoundControl.instance.Play(0, bomb);
		Instantiate(dieEffect, transform.position + new Vector3(0, 1, 0), Quaternion.identity);
		// Destroy takes effect at the end of the frame, so the Tower lookup below still runs.
		Destroy(gameObject);		
		
		GameObject tower = GameObject.Find("Tower");
		if(tower != null) tower.SendMessage("End");
	}
}
