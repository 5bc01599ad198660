using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Puts power-ups on new road cells (by the boost and magnet chances, or on request) and raises
/// PowerupEvent when the runner reaches one.
/// </summary>
public class PowerupsController : MonoBehaviour
{
	/// <summary>
	/// The first three are the ones placed on the road.
	/// </summary>
	public enum PowerupType
	{
		Boost,
		Invisible,
		Magnet,
		Stamina
	}

	public static Action<PowerupType, Vector3> PowerupEvent;

	/// <summary>
	/// Prefab powerupResPath + type name.
	/// </summary>
	public string powerupResPath = "Powerups/";
	public float height = 0.8f;

	private static PowerupsController _instance;

	private class Attached
	{
		public GameObject go;
		public PowerupType type;
		public RoadCell cell;
	}
	private List<Attached> _attached = new List<Attached>();

	public static PowerupsController GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
		RoadController.OnCellCreated += ev_cellCreated;
		RoadController.OnBeginCellRelease += ev_cellRelease;
		PlayerController.PlayerEvent += ev_playerEvent;
	}

	void OnDestroy()
	{
		RoadController.OnCellCreated -= ev_cellCreated;
		RoadController.OnBeginCellRelease -= ev_cellRelease;
		PlayerController.PlayerEvent -= ev_playerEvent;
	}

	/// <summary>
	/// Puts a power-up on the last cell the road has laid.
	/// </summary>
	public void attachPowerupToNewestCell(PowerupType type)
	{
		RoadCell cell = RoadController.GetInstance().MainQueue._lastCreatedCell;
		if (cell != null)
			attach(type, cell);
	}

	void attach(PowerupType type, RoadCell cell)
	{
		Attached a = new Attached();
		a.go = Instantiate(Resources.Load(powerupResPath + type.ToString()), cell.position + Vector3.up * height, cell.mesh.transform.rotation) as GameObject;
		a.type = type;
		a.cell = cell;
		_attached.Add(a);
	}

	void ev_cellCreated(RoadCell cell, int num, CellQueue queue, CellQueueType queueType)
	{
		if (!RoadCell.IsGameplayCell(cell.type))
			return;
		float boost = StageController.GetInstance().QueryAndUpdateStat(StageStatType.Chance_Bst);
		float magnet = StageController.GetInstance().QueryAndUpdateStat(StageStatType.Chance_Mgt);
		float r = UnityEngine.Random.value;
		if (r < boost)
			attach(PowerupType.Boost, cell);
		else if (r < boost + magnet)
			attach(PowerupType.Magnet, cell);
	}

	void ev_cellRelease(RoadCell cell)
	{
		for (int i = _attached.Count - 1; i >= 0; i--)
		{
			if (_attached[i].cell == cell)
			{
				Destroy(_attached[i].go);
				_attached.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// A power-up is picked up within the coin collect distance (squared, as coins count it).
	/// </summary>
	void ev_playerEvent(PlayerController.playerEventType type, PlayerController player)
	{
		if (type != PlayerController.playerEventType.stateChange)
			return;
		for (int i = _attached.Count - 1; i >= 0; i--)
		{
			Attached a = _attached[i];
			if ((player.transform.position - a.go.transform.position).sqrMagnitude < GlobalSettings.GetInstance().coinCollectDistance)
			{
				Vector3 pos = a.go.transform.position;
				Destroy(a.go);
				_attached.RemoveAt(i);
				if (PowerupEvent != null)
					PowerupEvent(a.type, pos);
			}
		}
	}
}
