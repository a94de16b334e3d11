/// <summary>
/// Logs the object's name and destroys its GameObject whenever OnHealthDead is invoked on it.
/// </summary>
[System.Serializable()]
public class DestructableScript : UnityEngine.MonoBehaviour {
	public DestructableScript() {
	}
	public virtual void OnHealthDead() {
		print("DestructableScript/OnHealthDead " + gameObject.name);
		Destroy(gameObject);
	}
	public virtual void Main() {
	}
}
