// Stand-in for the iTween animation library: Hash, Stop and PunchRotation (local x rotation
// only), which is all FlowerGrow uses. A punch runs as an iTween component on the target object.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	// Oscillations over the whole punch.
	const float Cycles = 4f;

	float amount;       // degrees added to the starting x angle at the first swing
	float duration;     // seconds
	float startX;
	float elapsed;
	string onUpdate;
	GameObject onUpdateTarget;
	bool stopped;

	/// <summary>Builds a Hashtable from alternating keys and values.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	/// <summary>Ends every running tween on the object, leaving its rotation where it is.</summary>
	public static void Stop(GameObject target)
	{
		if (target == null) return;
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.stopped = true;
			Destroy(tween);
		}
	}

	/// <summary>Shakes the object's local x rotation by "x" degrees, dying out over "time"
	/// seconds and ending exactly at the starting angle; "onupdate" is sent to
	/// "onupdatetarget" (default: the object itself) every frame.</summary>
	public static void PunchRotation(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.amount = args.ContainsKey("x") ? Convert.ToSingle(args["x"]) : 0f;
		tween.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.onUpdate = args["onupdate"] as string;
		tween.onUpdateTarget = args["onupdatetarget"] as GameObject ?? target;
		tween.startX = target.transform.localEulerAngles.x;
	}

	void Update()
	{
		if (stopped) return;
		elapsed += Time.deltaTime;
		float p = duration > 0f ? Math.Min(1f, Math.Max(0f, elapsed / duration)) : 1f;
		float offset = amount * (1f - p) * (1f - p) * MathF.Sin(p * Cycles * 2f * MathF.PI);
		Vector3 angles = transform.localEulerAngles;
		transform.localEulerAngles = new Vector3(p >= 1f ? startX : startX + offset, angles.y, angles.z);
		if (!string.IsNullOrEmpty(onUpdate) && onUpdateTarget != null)
			onUpdateTarget.SendMessage(onUpdate, SendMessageOptions.DontRequireReceiver);
		if (p >= 1f)
		{
			stopped = true;
			Destroy(this);
		}
	}
}
