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
		return (float)audioRef.light.range;
	}
	public virtual void Update() {
		UnityEngine.MonoBehaviour.print((object)(((object)this.GetVolume())));
		if (this.GetVolume() > volumeMin && this.GetVolume() < volumeCap) {
			UnityEngine.Vector3 t = ((UnityEngine.Component)this).gameObject.transform.position;
			t.x = (t.x - (0.1F * (float)direction));
			((UnityEngine.Component)this).gameObject.transform.position = t;
		}
	}
	public virtual void Main() {
	}
}
