[System.Serializable()]
public class DestructableScript : UnityEngine.MonoBehaviour {
	public DestructableScript() {
	}
	public virtual void OnHealthDead() {
		UnityEngine.MonoBehaviour.print((object)("DestructableScript/OnHealthDead " + ((UnityEngine.Object)((UnityEngine.Component)this).gameObject).name));
		UnityEngine.Object.Destroy((UnityEngine.Object)((UnityEngine.Component)this).gameObject);
	}
	public virtual void Main() {
	}
}
