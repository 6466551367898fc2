// A small working replacement for the iTween tweening code, written from the calls in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Each running tween is a component of its object and advances in LateUpdate.
public class iTween : MonoBehaviour {

	static readonly List<iTween> running = new();

	Hashtable args;
	float value;

	public static Hashtable Hash (params object[] args) {
		Hashtable hash = new Hashtable();
		for (int i = 0; i < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo (GameObject target, Hashtable args) {
		End(tween => tween.gameObject == target && tween.args.ContainsKey("position"));
		Launch(target, args);
	}

	public static void ValueTo (GameObject target, Hashtable args) => Launch(target, args).value = Convert.ToSingle(args["from"]);

	public static void Stop (GameObject target) => End(tween => tween.gameObject == target);

	public static void StopByName (string name) => End(tween => name.Equals(tween.args["name"]));

	static iTween Launch (GameObject target, Hashtable args) {
		iTween tween = target.AddComponent<iTween>();
		tween.args = args;
		running.Add(tween);
		return tween;
	}

	static void End (Predicate<iTween> which) {
		foreach (iTween tween in running.FindAll(which)) {
			running.Remove(tween);
			Destroy(tween);
		}
	}

	void LateUpdate () {
		if (!running.Contains(this)) return;
		// Moves at constant speed in a straight line and ignores any easetype, whereas iTween
		// defaults to an eased curve.
		float step = Convert.ToSingle(args["speed"]) * Time.deltaTime;
		bool done;
		if (args["position"] is Vector3 position) {
			Vector3 way = position - transform.position;
			object look = args["looktarget"];
			Vector3 facing = look == null ? way : ((look as Transform)?.position ?? (Vector3) look) - transform.position;
			if (look != null || Equals(args["orienttopath"], true)) transform.forward = facing.normalized;
			done = way.magnitude <= step;
			transform.position = done ? position : transform.position + way.normalized * step;
		}
		else {
			float to = Convert.ToSingle(args["to"]);
			value = Math.Clamp(to, value - step, value + step);
			done = value == to;
			SendMessage((string) args["onupdate"], value);
		}
		if (done) {
			End(tween => tween == this);
			if (args["oncomplete"] is string oncomplete) SendMessage(oncomplete);
		}
	}
}
