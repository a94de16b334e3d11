/// <summary>
/// Uses audioRef's light range as a volume and moves this object along x each frame that value lies
/// strictly between volumeMin and volumeCap.
/// </summary>
[System.Serializable()]
public class SoundReaction : UnityEngine.MonoBehaviour {
	public float volumeMin = 0f;
	public float volumeCap;
	public int direction;
	public UnityEngine.GameObject audioRef;
	public SoundReaction() {
	}
	public virtual void Start() {
	}
	public virtual float GetVolume() {
		return audioRef.light.range;
	}
	public virtual void Update() {
		print(GetVolume());
		if (this.GetVolume() > volumeMin && this.GetVolume() < volumeCap) {
			UnityEngine.Vector3 t = transform.position;
			// Direction 1 lowers x by 0.1 per frame; -1 raises it.
			t.x = t.x - 0.1F * direction;
			transform.position = t;
		}
	}
	public virtual void Main() {
	}
}
