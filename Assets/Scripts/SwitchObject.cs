/// <summary>
/// Keeps a tiedObject reference and writes a log line whenever TestPress is called.
/// </summary>
[System.Serializable()]
public class SwitchObject : UnityEngine.MonoBehaviour {
	public UnityEngine.GameObject tiedObject;
	public SwitchObject() {
	}
	public virtual void Start() {
	}
	public virtual void Update() {
	}
	public virtual void TestPress() {
		UnityEngine.Debug.Log("Switch Pressed");
	}
	public virtual void Main() {
	}
}
