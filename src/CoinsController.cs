using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class CoinTileEntry{
public CoinTileType prefabType;
public TileRow row;
}//End of CoinTileEntry

[Serializable]
public class CoinsControllerConfig{
public string cointileResPath="CoinTiles/";
public int poolInstanceCountI=10;
public int poolInstanceCount=2;
public int attachPerMeter=100;
public int attachPerTile=4;
}//End of CoinsControllerConfig

/// <summary>
/// Lays coin sets on the road. The first attachPerTile cells of every attachPerMeter metres of a
/// queue are coin tiles; each gets a pooled coin set of a random entry, coloured by the red and blue
/// coin chances.
/// </summary>
public class CoinsController : MonoBehaviour{
public delegate void CoinControllerEventHandler();
/// <summary>
/// Sends the coins back to their height; raised when a boost starts.
/// </summary>
public static event CoinControllerEventHandler CoinControllerEvent;

private static CoinsController _instance;
public CoinsControllerConfig _config;
/// <summary>
/// The coin sets, prefab cointileResPath + prefabType + "_" + row each.
/// </summary>
public List<CoinTileEntry> coinTiles=new List<CoinTileEntry>{new CoinTileEntry()};

// per entry: copies for straights (poolInstanceCountI) and for the other tiles (poolInstanceCount)
private List<StaticModel_Pool> _poolsI=new List<StaticModel_Pool>();
private List<StaticModel_Pool> _pools=new List<StaticModel_Pool>();
private Dictionary<RoadCell,KeyValuePair<StaticModel_Pool,IPoolItem>> _attached=new Dictionary<RoadCell,KeyValuePair<StaticModel_Pool,IPoolItem>>();

public static CoinsController GetInstance(){
return _instance;
}//End of GetInstance()

void Awake(){
_instance=this;
foreach(CoinTileEntry entry in coinTiles){
GameObject prefab=Resources.Load(_config.cointileResPath+entry.prefabType+"_"+entry.row) as GameObject;
StaticModel_Pool pool=new StaticModel_Pool();
pool.initialise(_config.poolInstanceCountI,prefab);
_poolsI.Add(pool);
pool=new StaticModel_Pool();
pool.initialise(_config.poolInstanceCount,prefab);
_pools.Add(pool);
}//End of foreach
RoadController.OnCellCreated+=ev_cellCreated;
RoadController.OnBeginCellRelease+=ev_cellRelease;
PlayerController.OnBoostStarted+=ev_boostStarted;
}//End of Awake()

void OnDestroy(){
RoadController.OnCellCreated-=ev_cellCreated;
RoadController.OnBeginCellRelease-=ev_cellRelease;
PlayerController.OnBoostStarted-=ev_boostStarted;
}//End of OnDestroy()

/// <summary>
/// Whether the next cell of the queue (length metres long) carries coins.
/// </summary>
public bool isCoinTile(CellQueue queue,CellQueueType type,int length){
return queue.currentMeter%_config.attachPerMeter<_config.attachPerTile*length;
}//End of isCoinTile()

void ev_cellCreated(RoadCell cell,int num,CellQueue queue,CellQueueType type){
if(!RoadCell.IsGameplayCell(cell.type))return;
if(!isCoinTile(queue,type,(int)(cell.zScale*GlobalSettings.GetInstance().roadDistancePerCell)))return;
List<StaticModel_Pool> pools=cell.type==RoadCell.cellType.I_Tile?_poolsI:_pools;
List<StaticModel_Pool> free=pools.FindAll(p=>p.itemsFree>0);
if(free.Count==0)return;
StaticModel_Pool pool=free[UnityEngine.Random.Range(0,free.Count)];
IPoolItem item=pool.fetch();
GameObject go=item.prefabInstance;
go.transform.position=cell.position;
go.transform.rotation=cell.mesh.transform.rotation;
CoinSetController coinSet=go.GetComponent<CoinSetController>();
float red=StageController.GetInstance().QueryAndUpdateStat(StageStatType.Chance_C_R);
float blue=StageController.GetInstance().QueryAndUpdateStat(StageStatType.Chance_C_B);
foreach(CoinController coin in coinSet.coins){
// A coin picked up on an earlier cell was hidden; it shows again.
coin.renderer.enabled=true;
float r=UnityEngine.Random.value;
coin.coinValue=r<red?CoinController.CoinValue.Red:(r<red+blue?CoinController.CoinValue.Blue:CoinController.CoinValue.Yellow);
}//End of foreach
coinSet.init(cell);
_attached[cell]=new KeyValuePair<StaticModel_Pool,IPoolItem>(pool,item);
}//End of ev_cellCreated()

void ev_cellRelease(RoadCell cell){
if(!_attached.ContainsKey(cell))return;
_attached[cell].Key.release(_attached[cell].Value);
_attached.Remove(cell);
}//End of ev_cellRelease()

void ev_boostStarted(){
if(CoinControllerEvent!=null)CoinControllerEvent();
}//End of ev_boostStarted()
}//End of CoinsController
