/// <summary>
/// Holds an animationDone flag that gates RunAnimation, whose step only passes 100 through
/// testfunc, which returns it unchanged.
/// </summary>
[System.Serializable()]
public class TiedObject : UnityEngine.MonoBehaviour {
	public bool animationDone = false;
	public TiedObject() {
	}
	
	public virtual bool animationCheck() {
		return false;
	}
	public virtual float testfunc(float a) {
		return a;
	}
	public virtual void RunAnimation() {
		if (animationDone == false) {
			float x = 100f;
			x = testfunc(x);
		}
	}
	public virtual void Main() {
	}
}
