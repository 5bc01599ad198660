using System;
using UnityEngine;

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
/// <summary>
/// The fields are plain config values; nothing in CoinsController.cs reads them.
/// </summary>
public int attachPerMeter=100;
public int attachPerTile=4;
}//End of CoinsControllerConfig
