using System;
using UnityEngine;

/// <summary>
/// A single coin that spins, follows flight height while boosting, can be drawn in by the magnet
/// and reports itself through CoinEvent when collected.
/// </summary>
public class CoinController : MonoBehaviour {
[System.Serializable]
public enum CoinValue {Yellow=0, Blue=1, Red=2, Normal=Yellow};
public CoinValue coinValue;

public GameObject shadow;

private RoadCell _belongedTo;
private Vector3 _originalPos;

private bool attracted = false;		// When the coin is being attracted by magnet
private float acceleration = 0.01f;	// Coin flight acceleration
private float currentVelocity = 0.0f;	// Current speed of coin magnet attraction
private bool inited = false;	// Flag to indicate whether init() has been invoked

//------------EVENTS---------------

//Event
public delegate void CoinEventHandler(CoinValue coinValue, Vector3 worldPos);

//Event handler for the Coins controller
public static CoinEventHandler CoinEvent;
//-------------------------


void Awake(){
//Subscribe the player events to update the coin collection while the player is still alive
PlayerController.PlayerEvent+=new Action<PlayerController.playerEventType,PlayerController>(playerEvent);
}//End of Awake

void Start(){
//Initialise the rotation randomly
transform.rotation=Quaternion.Euler(0,UnityEngine.Random.Range(0f,360f),0);
//Subscribe to events
CoinsController.CoinControllerEvent+=new CoinsController.CoinControllerEventHandler(CoinControllerEvent);
}//End of Start()

void OnDestroy(){
//Unsubscribe from events
PlayerController.PlayerEvent-=new Action<PlayerController.playerEventType,PlayerController>(playerEvent);
CoinsController.CoinControllerEvent-=new CoinsController.CoinControllerEventHandler(CoinControllerEvent);
}//End of OnDestroy()

void Update(){
if(renderer.isVisible){
// Spins only while visible, at 5 radians per second converted to degrees.
transform.RotateAround(transform.position,Vector3.up,Time.deltaTime*5*Mathf.Rad2Deg);
}
if(GameController.GetInstance().getCurrentPlayer() != null && !this.attracted){
if(GlobalSettings.GetInstance().flightMode && GameController.GetInstance().getCurrentPlayer().isBoosting){
// 1.13 is added to flightHeight both here and in init and CoinControllerEvent, so boosted coins
// settle at the same height.
if(transform.localPosition.y != GlobalSettings.GetInstance().flightHeight + 1.13f){
transform.localPosition = new Vector3(transform.localPosition.x, Mathf.Lerp(transform.localPosition.y, GlobalSettings.GetInstance().flightHeight + 1.13f, Time.deltaTime * GlobalSettings.GetInstance()._coinFlightLerp), transform.localPosition.z);
}
}
if(GlobalSettings.GetInstance().flightMode && !GameController.GetInstance().getCurrentPlayer().isBoosting){
// The 0.01 tolerance stops endless tiny lerps back to the original height.
if(Mathf.Abs(transform.localPosition.y - this._originalPos.y) > 0.01f){
transform.localPosition = new Vector3(transform.localPosition.x, Mathf.Lerp(transform.localPosition.y, this._originalPos.y, Time.deltaTime * GlobalSettings.GetInstance()._coinFlightLerp), transform.localPosition.z);
}
}
}
}

//Initialize CoinController with assosiated RoadCell
public void init(RoadCell cell){
// The original x and y are captured only on the first init, so a reused coin keeps its authored
// spot rather than a moved one; z is taken on each init, as the coin set stretches it to the cell.
if(!this.inited){
this._originalPos = transform.localPosition;
this.inited = true;
}
this._originalPos.z = transform.localPosition.z;
//Assign road cell
_belongedTo=cell;
//Reset the magnet attraction
this.attracted = false;
this.currentVelocity = 0.0f;
if(GameController.GetInstance().getCurrentPlayer() != null && GlobalSettings.GetInstance().flightMode && GameController.GetInstance().getCurrentPlayer().isBoosting){
transform.localPosition = new Vector3(transform.localPosition.x, GlobalSettings.GetInstance().flightHeight + 1.13f, transform.localPosition.z);
}
}

public void CoinControllerEvent(){
transform.localPosition = _originalPos;
if(GameController.GetInstance().getCurrentPlayer () != null && GlobalSettings.GetInstance().flightMode && GameController.GetInstance().getCurrentPlayer().isBoosting){
transform.localPosition = new Vector3(transform.localPosition.x, GlobalSettings.GetInstance().flightHeight + 1.13f, transform.localPosition.z);
}
}

void handlePlayerUpdate(Transform player, Transform playerRoot,
                    bool magnetActive, float orgCollectDistance,
                    float magnetCollectDistance, float magnetAttractDistance){
float dist;

//Only respond to coin proximity if it is still active
if(renderer.enabled){
if(shadow && !shadow.activeSelf){
shadow.SetActive(true);
}
float collectDist = (magnetActive ? magnetCollectDistance : orgCollectDistance);
Vector3 playerCenter;
float head = 0;
// Only offsets 1 and 2 (0 and 0.5) are tried; the branch for 0 never runs and at 3 head keeps 0.5.
for(int headid = 1; headid < 4; headid ++){
//Calculate a point to determine collection distance from

if(headid == 0){
head = -0.3f;
}else if(headid == 1){
head = 0.0f;
}else if(headid == 2){
head = 0.5f;
}

playerCenter = playerRoot.position - player.forward * head;

Vector3 sub = transform.position - playerCenter;
// Halving y makes vertical distance count for less, so coins slightly above or below are still
// collected.
Vector3 setSub = new Vector3(sub.x, sub.y / 2, sub.z);
// Squared distance; the collect and attract distances are compared against it as given, without
// squaring.
dist = Vector3.SqrMagnitude(setSub);

if(magnetActive && dist < magnetAttractDistance && !this.attracted){
this.attracted = true;
this.currentVelocity = 0.0f;
}

bool attractionFinished = false;
if(this.attracted){
// Once attracted, the coin must come closer than usual before it is collected by distance.
collectDist *= 0.75f;

// Speed rises by 0.01 each call; attraction ends when one step would cover the remaining distance
// to the player.
this.currentVelocity += this.acceleration;
Vector3 curpos = transform.position;
transform.position += Vector3.Normalize(playerRoot.position - transform.position) * currentVelocity;
if(this.currentVelocity * this.currentVelocity >= Vector3.SqrMagnitude(curpos - player.position)){
attractionFinished = true;
}
}

//if the coin reached the 'collection distance'
if(dist < collectDist || attractionFinished){
renderer.enabled=false;
if(shadow && shadow.activeSelf){
shadow.SetActive(false);
}
//Broadcast event coin value and world position
if(CoinEvent != null){
CoinEvent(coinValue,transform.position);
}
// Returns the hidden coin to its original spot so it can be reused.
transform.localPosition = this._originalPos;
break;
}
}
}
}//End of handlePlayerUpdate()

//Receive player events
public void playerEvent(PlayerController.playerEventType eventType,PlayerController player){
//skip inactive controllers due to optimization
if(!gameObject.activeInHierarchy)return;

//just skip coins, thats are not related with player
if(RoadController.GetInstance().getCurrentCell()==_belongedTo ||
(player.transform.position - transform.position).sqrMagnitude < GlobalSettings.GetInstance().coinMagnetAttractDistance * GlobalSettings.GetInstance().coinMagnetAttractDistance)
{
if(eventType==PlayerController.playerEventType.stateChange){
handlePlayerUpdate(player.transform,player.rootTransform,
player.magnetActive,GlobalSettings.GetInstance().coinCollectDistance,
GlobalSettings.GetInstance().coinMagnetCollectDistance,
GlobalSettings.GetInstance().coinMagnetAttractDistance);
}
}
}//End of playerEvent()
}//End of CoinController
