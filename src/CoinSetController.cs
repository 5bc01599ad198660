using System.Collections.Generic;
using UnityEngine;

public class CoinSetController : MonoBehaviour{
public CoinController[] coins;
public List<float> localZs=new List<float>();

public float jumpHeight=1; 

public void init(RoadCell cell){
// Only z is rescaled; x and y stay as authored.
float zScale=cell.zScale;//just zScale can vary, baby
// The authored z values are stored once so repeated inits do not add the shift again.
if(localZs.Count==0){
//firts call, there are not localZ values, save it, coins will ow move only on z
for(int i=0;i<coins.Length;i++){
localZs.Add(coins[i].transform.localPosition.z);
}
}
//strech it
for(int i=0;i<coins.Length;i++){
coins[i].transform.localPosition=new Vector3(
coins[i].transform.localPosition.x,
coins[i].transform.localPosition.y,
localZs[i] + 1.5f*(1-zScale)
);
coins[i].init(cell);
}
}

[ContextMenu("height")]
private void applyJumpHeight(){
foreach(CoinController coin in coins){
coin.transform.position=new Vector3(
coin.transform.position.x,
(-1+coin.transform.position.y)*jumpHeight+1,
coin.transform.position.z
);
}
}
}//End of CoinSetController
