/*
 * xUnit tests that each build a fresh Scene and check one enemy behaviour. Each test drives the
 * scene through marker reports, messages, direct calls and Scene.Play. They assert on positions,
 * animator state, sound channels and health. Console output goes into a StringWriter owned by each
 * test, so Logged can count lines such as SendMessage's 'has no receiver' notices.
 */
using UnityEngine;
using Xunit;
using static TrackableBehaviour;

// The engine keeps one scene, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	readonly System.IO.StringWriter log = new();
	readonly Scene scene;
	readonly Enemy enemy;
	readonly Animator animator;
	readonly Vector3 up = new Vector3(0, 1, 0);

	public GameTests () {
		// Redirected before the Scene is built, so lines logged while it is created are counted
		// too.
		System.Console.SetOut(log);
		scene = new Scene();
		enemy = scene.enemy;
		animator = enemy.GetComponent<Animator>();
	}

	/// <summary>
	/// Counts occurrences: splitting "a X b X" on "X" gives three pieces, so the count is 2.
	/// </summary>
	int Logged (string text) => log.ToString().Split(text).Length - 1;
	AudioClip Channel (int channel) => SoundControl.instance.channels[channel].clip;
	bool State (string name) => animator.GetCurrentAnimatorStateInfo(0).IsName(name);
	Vector3 Text () => GameObject.Find("TextEffect(Clone)").transform.position;
	Vector3 At => enemy.transform.position;

	[Fact]
	public void MarkerShowsAndHidesEverythingUnderIt () {
		enemy.weapon.SetActive(false);
		scene.trackable.ReportStatus(Status.TRACKED);
		Assert.True(enemy.weapon.collider.enabled && scene.trackable.GetComponent<DefaultTrackableEventHandler>().tracking && Menu.instance.tracking);
		scene.trackable.ReportStatus(Status.NOT_FOUND);
		Assert.All(scene.trackable.GetComponentsInChildren<Renderer>(true), r => Assert.False(r.enabled));
		Assert.False(enemy.weapon.collider.enabled || enemy.collider.enabled);
		// Two status reports, so two 'Trackable Marker' lines are expected.
		Assert.Equal(2, Logged("Trackable Marker "));
	}

	[Fact]
	public void BulletHurtsOnlyAnEnemyAndIsUsedUp () {
		Bullet missed = scene.Shoot(scene.player.collider), bullet = scene.Shoot(enemy.collider);
		Assert.Equal(At + up, Text());
		Assert.InRange(200 - enemy.health, 15, 24);
		Engine.Frame(Scene.frame);
		// The shot at the player survives the frame; the one that hit the enemy is destroyed.
		Assert.True(missed && !bullet);
	}

	[Fact]
	public void DamageKillsAtZeroAndTheEnemyIsGoneTwoSecondsLater () {
		new GameObject("Tower");
		enemy.SendMessage("Damage", 199);
		Assert.True(enemy.health == 1 && State("Idle") && Channel(2) == enemy.hit);
		enemy.SendMessage("Damage", 1);
		Assert.True(!enemy.collider.enabled && State("Die") && Channel(2) == enemy.die);
		Assert.Equal(1, Logged("Win has no"));
		Vector3 place = At;
		// 1.9 s rounds up to 31 frames (1.9375 s), too soon for the bomb; Play(0.1f) adds two more
		// frames, passing 2 s.
		Scene.Play(1.9f);
		Assert.True(Channel(0) == null && place.Equals(At));
		Scene.Play(0.1f);
		Assert.Equal(enemy.bomb, Channel(0));
		Assert.Equal(place + up, GameObject.Find("DieEffect(Clone)").transform.position);
		Assert.Null(GameObject.Find("Enemy"));
		Assert.Equal(1, Logged("End has no"));
	}

	[Fact]
	public void DamageHitShowsItsTextAndDiesWithoutWin () {
		enemy.DamageHit(10);
		Assert.Equal(At + up, Text());
		Assert.Equal(0.95f, enemy.GetHp());
		enemy.DamageHit(191);
		Assert.True(State("Die") && Channel(2) == enemy.die);
		Assert.Equal(0, Logged("Win"));
	}

	[Fact]
	public void EnemyPatrolsBetweenZeroAndMinusFive () {
		// 15 frames plus the constructor's one make exactly 1 s of patrol.
		Scene.Play(0.9375f);
		Assert.Equal(Vector3.zero, At);
		Assert.Equal(new Vector3(1, 0, 0), enemy.transform.forward);
		Assert.True(animator.GetBool("Walk"));
		Scene.Play(2.5f);
		Assert.Equal(new Vector3(-5, 0, 0), At);
		Assert.Equal(new Vector3(-1, 0, 0), enemy.transform.forward);
	}

	[Fact]
	public void EnemyChasesThePlayerInSightThenGoesBackToItsPatrol () {
		Vector3 player = scene.player.transform.position = new Vector3(1, 0, 1);
		Scene.Play(0.3125f);
		// Five frames in, the enemy runs toward the player and faces it to within a cosine of
		// 0.999.
		Assert.True(animator.GetBool("Run") && enemy.chaseCount == 0 && Vector3.Dot((player - At).normalized, enemy.transform.forward) > 0.999f);
		Scene.Play(1);
		Assert.Equal(player, At);
		Assert.False(animator.GetBool("Run") || animator.GetBool("Walk"));
		Scene.Play(1.5f);
		Assert.False(animator.GetBool("Walk"));
		Scene.Play(0.125f);
		Assert.True(animator.GetBool("Walk") && At.x < 1);
	}

	[Fact]
	public void ContactAttackStopsTheChaseAndHitsOncePerAttack () {
		scene.player.transform.position = new Vector3(1, 0, 0);
		Scene.Play(0.5f);
		enemy.SendMessage("OnCollisionEnter", new Collision { transform = scene.player.transform });
		Assert.True(enemy.weapon.collider.enabled && State("Attack"));
		Vector3 stopped = At;
		scene.player.transform.position = new Vector3(9, 0, 0);
		Scene.Play(0.5f);
		Assert.Equal(stopped, At);
		enemy.Hit(scene.player);
		enemy.Hit(scene.player);
		// The player has no Damage receiver, and only the first of the two Hits is expected to
		// send it.
		Assert.Equal(1, Logged("Damage has no"));
		Assert.Equal(new Vector3(9, 1, 0), Text());
		animator.Play("Idle");
		Engine.Frame(Scene.frame);
		Assert.True(enemy.isReadyHit && !enemy.weapon.collider.enabled);
	}

	[Fact]
	public void WinWalksTheEnemyToThePlaneAndStartsTheGirl () {
		enemy.SendMessage("Win");
		Scene.Play(2);
		Vector3 start = At, plane = GameObject.Find("Plane").transform.position;
		Scene.Play(1);
		// One more second, 16 frames, covers 3 units, checked to three decimal places.
		Assert.Equal(3, (At - start).magnitude, 3);
		Scene.Play(3);
		Assert.Equal(plane, At);
		// Girl has no StartPlay receiver, so exactly one such notice is expected.
		Assert.Equal(1, Logged("StartPlay has no"));
	}
}
