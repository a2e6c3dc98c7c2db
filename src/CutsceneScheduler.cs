/*
 * Schedules cutscene steps as coroutines, each of which waits a delay in seconds counted from the
 * moment it is started and then acts. The delay comes from timeFromNow, a cursor. Say, Move, Cam,
 * Fade and Run read the cursor as their start and then push it forward by their duration, so calls
 * made in a row play one after another. Enable, Activate and every NoWait variant start at the
 * cursor without moving it, so they overlap whatever follows. Wait moves the cursor by itself and
 * ResetTimeFromNow rewinds it. Each delay counts from its own StartCoroutine call, so offsets
 * share an origin only for steps scheduled together, usually in one frame right after a reset.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CutsceneScheduler : MonoBehaviour
{
	public Transform[] waypoints;
	/// <summary>
	/// Seconds after scheduling at which the next step begins. Only Wait and ResetTimeFromNow
	/// change it, and StopAllCoroutines leaves it alone.
	/// </summary>
	private float timeFromNow = 0F;
	
	/// <summary>
	/// Linear scan that returns the first entry whose GameObject name matches exactly, so the
	/// earlier of two duplicates wins. It returns null when nothing matches, and the Transform and
	/// Rigidbody move coroutines then log a warning and skip the step.
	/// </summary>
	public Transform WaypointByName(string waypointName) {
		foreach (Transform waypoint in waypoints) {
			if (waypoint.name == waypointName) {
				return waypoint;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns the cursor as it was before advancing, so the caller gets its own start time.
	/// Example: with the cursor at 2, Wait(3) returns 2 and leaves 5. A negative duration moves the
	/// cursor back.
	/// </summary>
	public float Wait(float duration) {
		float oldTimeFromNow = timeFromNow;
		timeFromNow += duration;
		return oldTimeFromNow;
	}
	
	public float TimeFromNow() {
		return timeFromNow;
	}
	
	public void ResetTimeFromNow(float value = 0) {
		timeFromNow = value;
	}
	
	/// <summary>
	/// Switching a component or object is instant, so it fires at the current cursor and reserves
	/// no time.
	/// </summary>
	public Coroutine Enable(MonoBehaviour target, bool value = true) {
		return StartCoroutine(EnableCoroutine(this.timeFromNow, target, value));
	}
	
	public Coroutine Disable(MonoBehaviour target) {
		return StartCoroutine(EnableCoroutine(this.timeFromNow, target, false));
	}
	
	public Coroutine Activate(GameObject target, bool value = true) {
		return StartCoroutine(ActivateCoroutine(this.timeFromNow, target, value));
	}
	
	public Coroutine Deactivate(GameObject target) {
		return StartCoroutine(ActivateCoroutine(this.timeFromNow, target, false));
	}
	
	/// <summary>
	/// The delegate is called once, instantly, at the cursor. The duration only reserves time after
	/// it, and the default of 0 lets the next step start at the same offset.
	/// </summary>
	public Coroutine Run(SimpleMethodDelegate methodDelegate, float duration = 0F) {
		return StartCoroutine(DelayCoroutine(Wait(duration), methodDelegate));
	}
	
	/// <summary>
	/// Reserves the whole caption time, fades included, so the next step starts after the caption
	/// ends. SayNoWait shows the same caption without reserving any time.
	/// </summary>
	public Coroutine Say(GUIText text, string message, float duration = 5F, float fadeInDuration = 0.5F, float fadeOutDuration = 0.5F) {
		return StartCoroutine(SayCoroutine(Wait(duration), text, message, duration, fadeInDuration, fadeOutDuration));
	}
	
	public Coroutine SayNoWait(GUIText text, string message, float duration = 5F, float fadeInDuration = 0.5F, float fadeOutDuration = 0.5F) {
		return StartCoroutine(SayCoroutine(this.timeFromNow, text, message, duration, fadeInDuration, fadeOutDuration));
	}
	
	/// <summary>
	/// The destination Transform is read on every frame of the move, so a destination that moves is
	/// followed. A duration of 0 snaps the target to it.
	/// </summary>
	public Coroutine Move(Transform theTransform, Transform destination, float duration = 0F, TimeMethodDelegate timeMethod = null) {
		return StartCoroutine(MoveCoroutine(Wait(duration), theTransform, destination, duration, timeMethod));
	}
	
	public Coroutine Move(Transform theTransform, string destinationWaypointName, float duration = 0F, TimeMethodDelegate timeMethod = null) {
		// The name is looked up now, at scheduling. A missing name still advances the cursor
		// through Wait, so later steps keep their timing even though nothing moves.
		Transform destinationWaypoint = WaypointByName(destinationWaypointName);
		return StartCoroutine(MoveCoroutine(Wait(duration), theTransform, destinationWaypoint, duration, timeMethod));
	}
	
	public Coroutine MoveNoWait(Transform theTransform, Transform destination, float duration = 0F, TimeMethodDelegate timeMethod = null) {
		return StartCoroutine(MoveCoroutine(this.timeFromNow, theTransform, destination, duration, timeMethod));
	}
	
	public Coroutine MoveNoWait(Transform theTransform, string destinationWaypointName, float duration = 0F, TimeMethodDelegate timeMethod = null) {
		Transform destinationWaypoint = WaypointByName(destinationWaypointName);
		return StartCoroutine(MoveCoroutine(this.timeFromNow, theTransform, destinationWaypoint, duration, timeMethod));
	}
	
	public Coroutine Move(Transform theTransform, Vector3 destinationPosition, Quaternion destinationRotation, float duration = 0F, TimeMethodDelegate timeMethod = null) {
		return StartCoroutine(MoveCoroutine(Wait(duration), theTransform, destinationPosition, destinationRotation, duration, timeMethod));
	}
	
	public Coroutine MoveNoWait(Transform theTransform, Vector3 destinationPosition, Quaternion destinationRotation, float duration = 0F, TimeMethodDelegate timeMethod = null) {
		return StartCoroutine(MoveCoroutine(this.timeFromNow, theTransform, destinationPosition, destinationRotation, duration, timeMethod));
	}
	
	/// <summary>
	/// Same timing rules as the Transform overloads, but the body is driven through the Rigidbody.
	/// </summary>
	public Coroutine Move(Rigidbody theRigidbody, Transform destination, float duration = 0F, TimeMethodDelegate timeMethod = null) {
		return StartCoroutine(MoveCoroutine(Wait(duration), theRigidbody, destination, duration, timeMethod));
	}
	
	public Coroutine Move(Rigidbody theRigidbody, string destinationWaypointName, float duration = 0F, TimeMethodDelegate timeMethod = null) {
		Transform destinationWaypoint = WaypointByName(destinationWaypointName);
		return StartCoroutine(MoveCoroutine(Wait(duration), theRigidbody, destinationWaypoint, duration, timeMethod));
	}
	
	public Coroutine MoveNoWait(Rigidbody theRigidbody, Transform destination, float duration = 0F, TimeMethodDelegate timeMethod = null) {
		return StartCoroutine(MoveCoroutine(this.timeFromNow, theRigidbody, destination, duration, timeMethod));
	}
	
	public Coroutine MoveNoWait(Rigidbody theRigidbody, string destinationWaypointName, float duration = 0F, TimeMethodDelegate timeMethod = null) {
		Transform destinationWaypoint = WaypointByName(destinationWaypointName);
		return StartCoroutine(MoveCoroutine(this.timeFromNow, theRigidbody, destinationWaypoint, duration, timeMethod));
	}
	
	public Coroutine Move(Rigidbody theRigidbody, Vector3 destinationPosition, Quaternion destinationRotation, float duration = 0F, TimeMethodDelegate timeMethod = null) {
		return StartCoroutine(MoveCoroutine(Wait(duration), theRigidbody, destinationPosition, destinationRotation, duration, timeMethod));
	}
	
	public Coroutine MoveNoWait(Rigidbody theRigidbody, Vector3 destinationPosition, Quaternion destinationRotation, float duration = 0F, TimeMethodDelegate timeMethod = null) {
		return StartCoroutine(MoveCoroutine(this.timeFromNow, theRigidbody, destinationPosition, destinationRotation, duration, timeMethod));
	}
	
	/// <summary>
	/// Camera.main is read at scheduling time, so a camera tagged MainCamera must exist when this
	/// is called, not only when the step runs.
	/// </summary>
	public Coroutine Cam(Transform destination, float duration = 0F, TimeMethodDelegate timeMethod = null) {
		return StartCoroutine(MoveCoroutine(Wait(duration), Camera.main.transform, destination, duration, timeMethod));
	}
	
	public Coroutine CamNoWait(Transform destination, float duration = 0F, TimeMethodDelegate timeMethod = null) {
		return StartCoroutine(MoveCoroutine(this.timeFromNow, Camera.main.transform, destination, duration, timeMethod));
	}
	
	public Coroutine Cam(string destinationWaypointName, float duration = 0F, TimeMethodDelegate timeMethod = null) {
		Transform destinationWaypoint = WaypointByName(destinationWaypointName);
		return StartCoroutine(MoveCoroutine(Wait(duration), Camera.main.transform, destinationWaypoint, duration, timeMethod));
	}
	
	public Coroutine CamNoWait(string destinationWaypointName, float duration = 0F, TimeMethodDelegate timeMethod = null) {
		Transform destinationWaypoint = WaypointByName(destinationWaypointName);
		return StartCoroutine(MoveCoroutine(this.timeFromNow, Camera.main.transform, destinationWaypoint, duration, timeMethod));
	}
	
	/// <summary>
	/// The fade starts from whatever colour the target has when the step begins, not from its
	/// colour at scheduling.
	/// </summary>
	public Coroutine Fade(GUIText target, Color toColor, float duration = 0F) {
		return StartCoroutine(FadeCoroutine(Wait(duration), target, toColor, duration));
	}
	
	public Coroutine FadeNoWait(GUIText target, Color toColor, float duration = 0F) {
		return StartCoroutine(FadeCoroutine(this.timeFromNow, target, toColor, duration));
	}
	
	public Coroutine Fade(GUITexture target, Color toColor, float duration = 0F) {
		return StartCoroutine(FadeCoroutine(Wait(duration), target, toColor, duration));
	}
	
	public Coroutine FadeNoWait(GUITexture target, Color toColor, float duration = 0F) {
		return StartCoroutine(FadeCoroutine(this.timeFromNow, target, toColor, duration));
	}
	
	/// <summary>
	/// WaitForSeconds counts scaled time, so Time.timeScale stretches or shrinks every delay in
	/// this class.
	/// </summary>
	private IEnumerator EnableCoroutine(float initialDelay, MonoBehaviour target, bool isEnabled) {
		yield return new WaitForSeconds(initialDelay);
		
		target.enabled = isEnabled;
	}
	
	private IEnumerator ActivateCoroutine(float initialDelay, GameObject target, bool isActivated) {
		yield return new WaitForSeconds(initialDelay);
		
		target.gameObject.SetActive(isActivated);
	}
	
	/// <summary>
	/// Timing example with duration 5, fade-in 0.5 and fade-out 0.5: a 0.5 s fade-in, 4 s at full
	/// alpha, then a 0.5 s fade-out. Negative fades count as 0 in the hold calculation. If the
	/// fades add up to more than the duration, the hold is skipped and the caption lasts longer
	/// than the time Say reserved.
	/// </summary>
	private IEnumerator SayCoroutine(float initialDelay, GUIText text, string message, float duration, float fadeInDuration, float fadeOutDuration) {
		yield return new WaitForSeconds(initialDelay);
		
		text.text = message;
		text.enabled = true;
		text.gameObject.SetActive(true);
		float startTime = Time.time;
		
		float fullAlphaDuration = duration
			- Mathf.Max(0, fadeInDuration)
			- Mathf.Max(0, fadeOutDuration);
		
		// Alpha is the fraction of the fade-in elapsed. Example: 0.25 s into a 0.5 s fade gives
		// alpha 0.5.
		if (fadeInDuration > 0) {
			while (Time.time < startTime + fadeInDuration) {
				text.color = AdjustAlpha(text.color, (Time.time - startTime) / fadeInDuration);
				yield return 0;
			}
		}
		
		// The loop exits before alpha reaches exactly 1, so it is forced to 1 here. With no
		// fade-in, this line makes the caption appear at once.
		text.color = AdjustAlpha(text.color, 1);
		
		if (fullAlphaDuration > 0) {
			yield return new WaitForSeconds(fullAlphaDuration);
		}
		
		// With a fade-out of 0 the loop never runs and the caption is hidden right after the hold.
		// With a negative fade-out the whole block is skipped and the caption stays visible.
		if (fadeOutDuration >= 0) {
			startTime = Time.time;
			while (Time.time < startTime + fadeOutDuration) {
				text.color = AdjustAlpha(text.color, 1 - (Time.time- startTime) / fadeOutDuration);
				yield return 0;
			}
			
			// A caption that a later step has already replaced on this text is left to that step.
			if (text.text == message) {
				text.color = AdjustAlpha(text.color, 0);
				text.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// The iterator body runs up to its first yield inside StartCoroutine, so a missing waypoint is
	/// reported at scheduling, before any delay.
	/// </summary>
	private IEnumerator MoveCoroutine(float initialDelay, Transform theTransform, Transform destination, float duration, TimeMethodDelegate timeMethod = null) {
		if (destination == null) {
			Debug.LogWarning("Waypoint not found.");
			yield break;
		}
		
		// Mathf.Lerp(0, 1, t) gives linear progress. A custom method gets the elapsed fraction as
		// t and returns the blend factor; for example, Mathf.SmoothStep eases in and out.
		timeMethod = timeMethod == null ? Mathf.Lerp : timeMethod;
		
		yield return new WaitForSeconds(initialDelay);
		
		// Activating first lets a step move a hidden object into view.
		theTransform.gameObject.SetActive(true);
		
		// The start pose is captured after the delay, so the move begins wherever earlier steps
		// left the object.
		Vector3 startPosition = theTransform.position;
		Quaternion startRotation = theTransform.rotation;
		float startTime = Time.time;
		float endTime = startTime + duration;
		float factor = 0;
	
		// With duration 0 the loop never runs, so the division by zero is never reached. Example:
		// 0.5 s into a 2 s move gives t = 0.25.
		while (Time.time < endTime) {
			factor = timeMethod(0, 1, (Time.time - startTime) / duration);
			theTransform.position = Vector3.Lerp(startPosition, destination.position, factor);
			theTransform.rotation = Quaternion.Lerp(startRotation, destination.rotation, factor);
			yield return 0;
		}
		
		// The last frame's factor is below 1, so the pose is set exactly here.
		theTransform.position = destination.position;
		theTransform.rotation = destination.rotation;
	}
	
	/// <summary>
	/// The destination here is a plain value, so there is nothing to look up or check for null.
	/// </summary>
	private IEnumerator MoveCoroutine(float initialDelay, Transform theTransform, Vector3 destinationPosition, Quaternion destinationRotation, float duration, TimeMethodDelegate timeMethod = null) {
		timeMethod = timeMethod == null ? Mathf.Lerp : timeMethod;
		
		yield return new WaitForSeconds(initialDelay);
		
		theTransform.gameObject.SetActive(true);
		
		Vector3 startPosition = theTransform.position;
		Quaternion startRotation = theTransform.rotation;
		float startTime = Time.time;
		float endTime = startTime + duration;
		float factor = 0;

		while (Time.time < endTime) {
			factor = timeMethod(0, 1, (Time.time - startTime) / duration);
			theTransform.position = Vector3.Lerp(startPosition, destinationPosition, factor);
			theTransform.rotation = Quaternion.Lerp(startRotation, destinationRotation, factor);
			yield return 0;
		}
		theTransform.position = destinationPosition;
		theTransform.rotation = destinationRotation;
	}
	
	
	/// <summary>
	/// isKinematic and useGravity are overridden for the move and restored only after the loop. If
	/// the coroutine is stopped partway, the overridden values remain. MovePosition and
	/// MoveRotation step the body through the physics engine.
	/// </summary>
	private IEnumerator MoveCoroutine(float initialDelay, Rigidbody theRigidbody, Transform destination, float duration, TimeMethodDelegate timeMethod = null) {
		if (destination == null) {
			Debug.LogWarning("Waypoint not found.");
			yield break;
		}
		
		timeMethod = timeMethod == null ? Mathf.Lerp : timeMethod;
		
		yield return new WaitForSeconds(initialDelay);
		theRigidbody.gameObject.SetActive(true);
		
		bool oldIsKinematic = theRigidbody.isKinematic;
		bool oldUseGravity = theRigidbody.useGravity;
		
		Vector3 startPosition = theRigidbody.position;
		Quaternion startRotation = theRigidbody.rotation;
		float startTime = Time.time;
		float endTime = startTime + duration;
		float factor = 0;

		// Gravity is off so the body does not drop away from the interpolated path between frames.
		theRigidbody.isKinematic = false;
		theRigidbody.useGravity = false;
		
		while (Time.time < endTime) {
			factor = timeMethod(0, 1, (Time.time - startTime) / duration);
			theRigidbody.MovePosition(Vector3.Lerp(startPosition, destination.position, factor));
			theRigidbody.MoveRotation(Quaternion.Lerp(startRotation, destination.rotation, factor));

			yield return 0;
		}
		
		// Assigning position and rotation directly places the body exactly on the destination
		// after the last partial step.
		theRigidbody.position = destination.position;
		theRigidbody.rotation = destination.rotation;
		
		theRigidbody.isKinematic = oldIsKinematic;
		theRigidbody.useGravity = oldUseGravity;
	}
	
	private IEnumerator MoveCoroutine(float initialDelay, Rigidbody theRigidbody, Vector3 destinationPosition, Quaternion destinationRotation, float duration, TimeMethodDelegate timeMethod = null) {
		yield return new WaitForSeconds(initialDelay);

		timeMethod = timeMethod == null ? Mathf.Lerp : timeMethod;

		theRigidbody.gameObject.SetActive(true);
		
		bool oldIsKinematic = theRigidbody.isKinematic;
		bool oldUseGravity = theRigidbody.useGravity;
		
		Vector3 startPosition = theRigidbody.position;
		Quaternion startRotation = theRigidbody.rotation;
		float startTime = Time.time;
		float endTime = startTime + duration;
		float factor = 0;

		theRigidbody.isKinematic = false;
		theRigidbody.useGravity = false;
		
		while (Time.time < endTime) {
			factor = timeMethod(0, 1, (Time.time - startTime) / duration);
			theRigidbody.MovePosition(Vector3.Lerp(startPosition, destinationPosition, factor));
			theRigidbody.MoveRotation(Quaternion.Lerp(startRotation, destinationRotation, factor));
			yield return 0;
		}
		
		// Final exact placement, then the saved flags go back in reverse order of reading.
		theRigidbody.position = destinationPosition;
		theRigidbody.rotation = destinationRotation;
		
		theRigidbody.useGravity = oldUseGravity;
		theRigidbody.isKinematic = oldIsKinematic;
	}
	
	/// <summary>
	/// Enabling and activating first lets a fade bring in a hidden element. Example: 1 s into a 2 s
	/// fade the colour is halfway. A final alpha of exactly 0 disables the component, so it stops
	/// drawing.
	/// </summary>
	private IEnumerator FadeCoroutine(float initialDelay, GUIText target, Color toColor, float duration) {
		yield return new WaitForSeconds(initialDelay);
		
		target.enabled = true;
		target.gameObject.SetActive(true);
		
		Color initialColor = target.color;
		float startTime = Time.time;
		float endTime = startTime + duration;
	
		while (Time.time < endTime) {
			target.color = Color.Lerp(initialColor, toColor, (Time.time - startTime) / duration);
			yield return 0;
		}
		
		target.color = toColor;
		
		if (toColor.a == 0) {
			target.enabled = false;
		}
	}
	
	/// <summary>
	/// Keeps the current RGB and changes only alpha, through AdjustAlpha. Otherwise it behaves like
	/// the Color overload above.
	/// </summary>
	private IEnumerator FadeCoroutine(float initialDelay, GUIText target, float toAlpha, float duration) {
		yield return new WaitForSeconds(initialDelay);
		target.enabled = true;
		target.gameObject.SetActive(true);
		
		Color initialColor = target.color;
		Color toColor = AdjustAlpha(initialColor, toAlpha);
		float startTime = Time.time;
		float endTime = startTime + duration;
	
		while (Time.time < endTime) {
			target.color = Color.Lerp(initialColor, toColor, (Time.time - startTime) / duration);
			yield return 0;
		}
		
		target.color = toColor;
		
		if (toColor.a == 0) {
			target.enabled = false;
		}
	}
	
	private IEnumerator FadeCoroutine(float initialDelay, GUITexture target, Color toColor, float duration) {
		yield return new WaitForSeconds(initialDelay);
		target.enabled = true;
		target.gameObject.SetActive(true);
		
		Color initialColor = target.color;
		float startTime = Time.time;
		float endTime = startTime + duration;
	
		while (Time.time < endTime) {
			target.color = Color.Lerp(initialColor, toColor, (Time.time - startTime) / duration);
			yield return 0;
		}
		
		target.color = toColor;
		
		if (toColor.a == 0) {
			target.enabled = false;
		}
	}
	
	/// <summary>
	/// GUITexture counterpart of the alpha-only fade, with the same enable, interpolate and
	/// disable-at-zero sequence.
	/// </summary>
	private IEnumerator FadeCoroutine(float initialDelay, GUITexture target, float toAlpha, float duration) {
		yield return new WaitForSeconds(initialDelay);
		target.enabled = true;
		target.gameObject.SetActive(true);
		
		Color initialColor = target.color;
		Color toColor = AdjustAlpha(initialColor, toAlpha);
		float startTime = Time.time;
		float endTime = startTime + duration;
	
		while (Time.time < endTime) {
			target.color = Color.Lerp(initialColor, toColor, (Time.time - startTime) / duration);
			yield return 0;
		}
		
		target.color = toColor;
		
		if (toColor.a == 0) {
			target.enabled = false;
		}
	}
	
	/// <summary>
	/// The delegate runs once, after the delay, inside this coroutine's frame step.
	/// </summary>
	private IEnumerator DelayCoroutine(float initialDelay, SimpleMethodDelegate methodDelegate) {
			yield return new WaitForSeconds(initialDelay);
			methodDelegate();
	}

	/// <summary>
	/// Color is a struct, so the parameter is a copy. The caller's value is untouched and the
	/// modified copy is returned.
	/// </summary>
	public Color AdjustAlpha(Color color, float alpha) {
		color.a = alpha;
		return color;
	}

	/// <summary>
	/// The (from, to, t) shape matches Mathf.Lerp, which is what lets the move coroutines assign
	/// Mathf.Lerp as the default.
	/// </summary>
	public delegate float TimeMethodDelegate(float from, float to, float t);
	public delegate void SimpleMethodDelegate();
}
