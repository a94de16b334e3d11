using UnityEngine;

//Plain class, not a component: its one instance outlives level loads.
public class PlayerLogicMgr
{
	private static PlayerLogicMgr mInstance;

	/// <summary>
	/// DeathCount resets on a win; GameSessionDeathCount resets only in ResetGameToBeginning.
	/// </summary>
	public int DeathCount = 0;
	public int GameSessionDeathCount = 0;

	public static PlayerLogicMgr Instance()
	{
		if(mInstance == null)
		{
			mInstance = new PlayerLogicMgr();
		}
		return mInstance;
	}
}
