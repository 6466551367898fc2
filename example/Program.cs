/*
 * Runs one scripted session of the game from the command line. It builds a Scene, reports marker
 * statuses, and lets Scene.Play advance whole frames between steps. Between those runs it moves
 * the player, sends the enemy collision, Win and damage messages, calls Hit directly, and prints
 * the enemy's state through Show. The last loop fires one bullet per frame at the enemy until its
 * health is no longer positive. Two seconds later it looks up the Enemy object and the DieEffect
 * clone.
 */
using UnityEngine;
using static TrackableBehaviour;

// Plays the engine's part: builds the scene, then plays frames through every job.
Scene scene = new Scene();
Enemy enemy = scene.enemy;
Animator animator = enemy.GetComponent<Animator>();
void Show (string what) => System.Console.WriteLine($"-- {what}: enemy {enemy.transform.position} facing {enemy.transform.forward}, health {enemy.health} ({enemy.GetHp():P0}), Walk {animator.GetBool("Walk")}, Run {animator.GetBool("Run")}");

scene.trackable.ReportStatus(Status.TRACKED);
Scene.Play(1);
Show("patrol, Menu.tracking " + Menu.instance.tracking);
Scene.Play(2.5f);
Show("patrol");
scene.trackable.ReportStatus(Status.NOT_FOUND);
scene.trackable.ReportStatus(Status.DETECTED);
scene.player.transform.position = new Vector3(-1, 0, 0);
Scene.Play(0.5f);
Show("sight, chaseCount " + enemy.chaseCount);
enemy.SendMessage("OnCollisionEnter", new Collision { transform = scene.player.transform });
Show("contact: weapon's collider " + enemy.weapon.collider.enabled + ", Attack " + animator.GetCurrentAnimatorStateInfo(0).IsName("Attack"));
// Two Hits in one attack: the tests expect only the first to reach the player, logging one 'Damage
// has no' line.
enemy.Hit(scene.player);
enemy.Hit(scene.player);
// Forcing Idle ends the attack; afterwards the tests expect isReadyHit true and the weapon's
// collider off.
animator.Play("Idle");
Scene.Play(1);
Show("Idle: isReadyHit " + enemy.isReadyHit + ", weapon's collider " + enemy.weapon.collider.enabled);
Scene.Play(7);
Show("sight lost");
enemy.SendMessage("Win");
Scene.Play(5);
Show("5 s after Win");
enemy.DamageHit(30);
Show("DamageHit(30)");
while (enemy.health > 0) {
	// One shot per frame, so each spent bullet's Destroy takes effect before the next shot.
	scene.Shoot(enemy.collider);
	Engine.Frame(Scene.frame);
	Show("bullet");
}
Scene.Play(2);
Show("Enemy found " + (GameObject.Find("Enemy") != null) + ", DieEffect(Clone) at " + GameObject.Find("DieEffect(Clone)").transform.position);

// What the editor would hold, started with one frame.
public class Scene {
	/// <summary>
	/// 1/16 s is exact in binary, so Play(1) runs exactly 16 frames and Play(2.5f) runs 40.
	/// </summary>
	public const float frame = 1 / 16f;
	public readonly TrackableBehaviour trackable;
	public readonly GameObject player, bullet;
	public readonly Enemy enemy;

	public static void Play (float seconds) {
		// Rounds up to whole frames: 0.1 / 0.0625 = 1.6, so i takes 0 and 1 and Play(0.1f) runs
		// two frames (0.125 s).
		for (int i = 0; i < seconds / frame; i++) Engine.Frame(frame);
	}

	public Scene () {
		// Empties the object list and the coroutines, so every new Scene, one per test, starts
		// with no objects left from the last one.
		Engine.Clear();
		trackable = new GameObject("Marker").AddComponent<TrackableBehaviour>();
		trackable.TrackableName = "Marker";
		trackable.gameObject.AddComponent<DefaultTrackableEventHandler>();
		Child("Plane", new Vector3(-3, 0, 4));
		player = Child("Player", new Vector3(9, 0, 0));
		player.tag = "Player";
		player.collider.radius = 1.2f;
		GameObject body = Child("Enemy", new Vector3(-2, 0, 0));
		body.tag = "Enemy";
		// Added before Enemy, so the Animator already exists when AddComponent runs Enemy's Awake.
		body.AddComponent<Animator>();
		enemy = body.AddComponent<Enemy>();
		enemy.weapon = Child("Weapon", Vector3.zero);
		enemy.weapon.transform.parent = body.transform;
		// These fields are set after Enemy's Awake but before the first frame runs its Start.
		enemy.textEffect = new GameObject("TextEffect");
		enemy.dieEffect = new GameObject("DieEffect");
		enemy.die = new AudioClip { name = "die" };
		enemy.bomb = new AudioClip { name = "bomb" };
		enemy.hit = new AudioClip { name = "hit" };
		bullet = new GameObject("Bullet");
		bullet.AddComponent<Bullet>().textEffect = enemy.textEffect;
		// Girl has no behaviours, so any message sent to it only logs that it has no receiver.
		new GameObject("Girl");
		new GameObject("Menu").AddComponent<Menu>();
		SoundControl sound = new GameObject("SoundControl").AddComponent<SoundControl>();
		sound.channels = new AudioSource[3];
		for (int i = 0; i < 3; i++) sound.channels[i] = new GameObject("Channel " + i).AddComponent<AudioSource>();
		// This frame gives every active behaviour its Start, then one Update and one LateUpdate.
		Engine.Frame(frame);
	}

	GameObject Child (string name, Vector3 position) {
		GameObject child = new GameObject(name);
		child.transform.parent = trackable.transform;
		child.transform.position = position;
		child.AddComponent<Renderer>();
		child.AddComponent<Collider>();
		return child;
	}

	// The physics engine's trigger.
	public Bullet Shoot (Collider target) {
		Bullet shot = ((GameObject) Object.Instantiate(bullet)).GetComponent<Bullet>();
		shot.SendMessage("OnTriggerEnter", target);
		return shot;
	}
}
