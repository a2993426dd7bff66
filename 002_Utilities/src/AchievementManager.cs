/*
 * Keeps one persistent AchievementManager that counts gameplay stats and logs achievement unlocks
 * for the rest of the game. Instance creates the object on first use if none exists, Awake keeps
 * the first instance across scene loads and destroys later copies, and OnDestroy clears the static
 * reference only for that registered instance. Counting depends on a validity flag: RequestStats
 * sets it, and IncrementStat drops calls until it is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementManager : MonoBehaviour  {
	protected Dictionary<string, Leaderboard> leaderboards = new Dictionary<string, Leaderboard>();

	bool m_bRequestedStats;
	bool m_bStatsValid;
	bool m_bStoreStats;
	private int totalScrewsCount;
	private int totalPartsCount;
	private int totalBombCount;
	

	private static AchievementManager s_instance;

	/// <summary>
	/// AddComponent runs Awake before s_instance is assigned, so a lazily created instance also
	/// registers itself and is marked DontDestroyOnLoad.
	/// </summary>
	public static AchievementManager Instance {
		get {
			if(s_instance == null) {
				var go = new GameObject("AchievementManager");
				s_instance = go.AddComponent<AchievementManager>();
			}
			return s_instance;
		}
	}

	void Awake() {
		// The early return stops a duplicate from replacing s_instance, so the stats stay on the
		// first instance.
		if(s_instance != null) {
			Destroy(gameObject);
			return;
		} 
			
		s_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnEnable() {
		if(s_instance == null) {
			s_instance = this;
		}
		m_bRequestedStats = false;
		m_bStatsValid = false;
   }
    void OnDestroy()
    {
        if (s_instance != this)
            return;
        s_instance = null;
    }
	public void RequestStats(){
		m_bRequestedStats = false;
		m_bStatsValid = true;
	}
	public void ResetAllStats(){
	}
	public void IncrementStat(string statName, int incValue){
		// Increments are ignored until RequestStats (run at Start) marks the stats valid; OnEnable clears that flag.
		if(!m_bStatsValid){
			return;
		}
		// The checks are exact and independent: IncrementStat("screw", 2) adds 2 to
		// totalScrewsCount, while an unknown name changes no counter but still sets m_bStoreStats.
		if(statName == "screw"){
			totalScrewsCount +=incValue;
		}
		if(statName == "part"){
			totalPartsCount +=incValue;
		}
		if(statName == "bomb"){
			totalBombCount +=incValue;
		}
		m_bStoreStats = true;
	}
	public void UnlockAchievement(string achName){
		print("Achievement unlocked: " + achName);
		m_bStoreStats = true;
	}
	public void UpdateLeaderboard(string boardName, int score){

	}

	#region monobehaviour
	void Start() {
		RequestStats();
	}

	void Update() {

	}
	#endregion

	protected class Leaderboard {
		public string name;
		public int score;
		public bool valid;

		/// <summary>
		/// valid is not set here, so it starts false.
		/// </summary>
		public Leaderboard(string name, int score) {
			this.name = name;
			this.score = score;
		}
	}
}
