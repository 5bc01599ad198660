using UnityEngine;

/// <summary>
/// Tuning values of the run. Speeds are in road cells per second (a cell is roadDistancePerCell
/// long), times in seconds, distances in metres.
/// </summary>
public class GlobalSettings : MonoBehaviour
{
	private static GlobalSettings _instance;

	public static GlobalSettings GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	// road
	public float roadDistancePerCell = 10f;
	public bool d_doubleSet = false;
	public float difficultyLerp = 10f;
	public int d_turn;
	public int d_obstacles;

	// speed
	public float playerSpeedStart = 2f;
	public float playerSpeedMax = 4f;
	public float playerSpeedIncrement = 0.01f;
	public bool playerSpeedUseLerp = false;
	public float playerSpeedLerp = 1f;
	public float playerSpeedStartTemp = 1f;
	public float playerSpeedStartTempTime = 2f;
	public float playerBoostingSpeed = 4f;
	public float runSpeed = 1f;

	// resurrection
	public bool playerResUseRecoverTime = false;
	public float playerResAccelStart = 1f;
	public float playerResAccelDecrease = 0.5f;
	public float playerResSpeed = 1f;
	public float playerResSpeedReduction = 0.5f;
	public float playerResSpeedRecoverTime = 2f;
	public float resInvincibleTime = 3f;
	public float boostInvincibleTime = 1.5f;
	public float wingActiveTimeout = 0.5f;

	// moves
	public int playerStartControlCellNum = 0;
	public float playerStumbleSlowFactor = 2f;
	public float playerStumbleTime = 1f;
	public float playerJumpTime = 0.6f;
	public float playerJumpHeight = 1.2f;
	public bool hasPlayerDefaultJumpCurve = false;
	public AnimationCurve playerDefaultJumpCurve;
	public float playerDuckTime = 0.6f;
	public float playerTiltSensitivity = 5f;
	public float playerCameraWobbleFactor = 2f;

	// flight while boosting
	public bool flightMode = false;
	public float flightHeight = 3f;
	public float _playerFlightLerp = 5f;
	public float _coinFlightLerp = 5f;

	// coins (squared distances)
	public float coinCollectDistance = 1f;
	public float coinMagnetCollectDistance = 2f;
	public float coinMagnetAttractDistance = 25f;

	public bool noChaserDeaths = false;

	/// <summary>
	/// Difficulty tables: ten rows (one per random pick) of weights. Columns: 0 straight, 1 half wide
	/// left, 2 half mid (left and right), 3 half wide right, 4 turns (L and T), 5 broken, 6 duck,
	/// 7 switch, 8 side (left and right), 9 jump, 10 jump-duck, 11 jump again.
	/// </summary>
	public float[][] diff1 = rows(8f, 0.5f, 0.5f, 0.5f, 1.5f, 0.5f, 0.5f, 0.2f, 0.5f, 0.5f, 0.2f, 0f);
	public float[][] diff2 = rows(7f, 0.7f, 0.7f, 0.7f, 1.5f, 0.7f, 0.7f, 0.3f, 0.7f, 0.7f, 0.4f, 0.2f);
	public float[][] diff3 = rows(6f, 0.8f, 0.8f, 0.8f, 1.5f, 0.8f, 0.8f, 0.3f, 0.8f, 0.8f, 0.6f, 0.3f);
	public float[][] diff4 = rows(5f, 1f, 1f, 1f, 1.5f, 1f, 1f, 0.4f, 1f, 1f, 0.8f, 0.4f);
	public float[][] diff5 = rows(4f, 1f, 1f, 1f, 1.5f, 1f, 1f, 0.5f, 1f, 1f, 1f, 0.5f);

	/// <summary>
	/// Weights by RoadCell.cellType number (diff1 and diff5 spread over the types); 0 for the
	/// opening, tunnel and unpooled half tiles.
	/// </summary>
	public float[] startDifficulty = new float[] {
		8f, 0.5f, 0.2f, 0.5f, 0.75f, 0.5f, 0.75f, 0f, 0f, 0f, 0f, 0f, 0f, 0f,
		0f, 0.5f, 0.5f, 0f, 0f, 0f, 0f, 0.2f, 0.25f, 0.25f, 0.25f, 0.25f, 0f };
	public float[] endDifficulty = new float[] {
		4f, 1f, 0.5f, 1.5f, 0.75f, 1f, 0.75f, 0f, 0f, 0f, 0f, 0f, 0f, 0f,
		0f, 1f, 1f, 0f, 0f, 0f, 0f, 1f, 0.5f, 0.5f, 0.5f, 0.5f, 0f };

	static float[][] rows(params float[] row)
	{
		float[][] table = new float[10][];
		for (int i = 0; i < table.Length; i++)
			table[i] = (float[])row.Clone();
		return table;
	}
}
