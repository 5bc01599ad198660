using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Moves the monster a set distance behind the runner; each stumble brings it a step closer, and
/// when the gap falls below half a step the runner is caught.
/// </summary>
public class ChaserController : MonoBehaviour
{ 
//The motion animations that the chaser can play
public List<AnimationClip> clipsRun;
public List<AnimationClip> clipsJump;
public List<AnimationClip> clipsDuck;
public List<AnimationClip> clipsEatPlayer;

//Local private variables
RoadCell.cellDirection _currentDirection;
RoadCell.cellDirection _pendingDirection;
chaserAction _currentAction;
float _cellProgress;
RoadCell _currentCell;
float _chaserDuck;
float _chaserVelocityY;
float _chaserJump=-1;
float _chaserStepsBehind;
float _chaserDistanceBehind;
float _approachDelay;
//Seconds per step
public float timePerStep=2f;
public float approachFactor=10f;
public float approachFactor_death=10f;
public float approachDelay=0.3f;
public float retreatFactor=5f;
public float maxDistBehind=2.2f;
public float minDistBehind=0.2f;
public float midDistBehind=0.75f;
public RoadCell.cellDirection currentDirection {get{return _currentDirection;} set{_currentDirection=value;}}
public RoadCell.cellDirection pendingDirection {get{return _pendingDirection;} set{_pendingDirection=value;}}
public chaserAction currentAction {get{return _currentAction;} set{_currentAction=value;}}
public float cellProgress {get{return _cellProgress;} set{_cellProgress=value;}}
public RoadCell currentCell {get{return _currentCell;} set{_currentCell=value;}}

void Start(){
audio.clip=AudioContainer.getAudioClip("roar");
//Configure any special parameters for the animations
configureAnimations();
PlayerController.PlayerEvent+=new Action<PlayerController.playerEventType,PlayerController>(playerEvent);
audio.volume=PlayerData.settingsSoundVolume;
}//End of Start()
void OnDestroy(){
PlayerController.PlayerEvent-=new Action<PlayerController.playerEventType,PlayerController>(playerEvent);
}//End of OnDestroy()
void Update(){
//Only update if the game is playing (saves processing cycles)
if(GameController.GetCurrentGameState()==GameController.gameState.playing)updateProgress();
}//End of Update()
void LateUpdate(){
//Update the chaser animation while the game is running, but never play it while paused
animation.enabled=GameController.GetCurrentGameState()==GameController.gameState.playing;
}//End of LateUpdate()

//Reset the chaser
public void reset(){
StartCoroutine(resetAction());
}//End of reset()

public IEnumerator resetAction(){
// Starts behind the origin by three quarters of a road cell, at the same 0.8 hover height used in
// updateProgress.
transform.position=new Vector3(0,0.8f,-0.75f*GlobalSettings.GetInstance().roadDistancePerCell);
//Configure any animations that are needed
configureAnimations();

//Restart the monster
_currentCell=RoadController.GetInstance().getCurrentCell();
_cellProgress=0;
// 1.75 steps behind: one stumble drops it to 0.75, which roars but does not kill; a second stumble
// soon after kills.
_chaserStepsBehind=1.75f;
_chaserDistanceBehind=midDistBehind;
currentDirection=RoadCell.cellDirection.north;
pendingDirection=RoadCell.cellDirection.north;
//Adjust the chaser transform position and orientation
transform.rotation=Quaternion.identity;
currentAction=chaserAction.running;
//Play a random run animation
yield return new WaitForSeconds(0.1f);

if(GameController.GetCurrentGameState()==GameController.gameState.playing){
animation.CrossFade(getRandomAnimation(clipsRun));
}//End if
}//End of resetAction()

//Receive event from PlayerController
public void playerEvent(PlayerController.playerEventType eventType,PlayerController player){
//Skip if no deaths; the running animation below is still refreshed
if(GlobalSettings.GetInstance().noChaserDeaths && eventType!=PlayerController.playerEventType.stateChange)return;

//...............................
if(eventType==PlayerController.playerEventType.playerStumbled){
_chaserStepsBehind--;
// Roars whenever a stumble leaves it less than 1.5 steps behind.
if(_chaserStepsBehind<1.5f){
audio.Play();
}//End if
if(_chaserStepsBehind<0.5f){
//Kill the player
if(animation[clipsEatPlayer[0].name].weight<1){
animation.CrossFade(getRandomAnimation(clipsEatPlayer),0);
}//End if
GameController.GetInstance().getCurrentPlayer().killPlayer(PlayerController.playerCollisionResult.caughtByMonster);
}//End if
}//End if
//...............................
//Play a new running animation with fade=0 to blend with old animation
if(eventType==PlayerController.playerEventType.stateChange && animation[clipsRun[0].name].weight<1){
animation.CrossFade(getRandomAnimation(clipsRun),0);
}//End if
}//End of playerEvent()

//Update the chaser physical progress along the road
void updateProgress(){
if(_currentCell==null)return;
//Control the distance between the chaser and the player
if(GameController.GetInstance().getCurrentPlayer()!=null){
if(GameController.GetInstance().getCurrentPlayer().currentAction!=PlayerController.playerAction.dying && GameController.GetInstance().getCurrentPlayer().currentAction!=PlayerController.playerAction.dead){
// Recovers one step every timePerStep seconds (2 by default), capped at maxDistBehind.
_chaserStepsBehind+=Time.deltaTime/timePerStep;
_chaserStepsBehind=Mathf.Clamp(_chaserStepsBehind,0,maxDistBehind);
if(GameController.GetInstance().getCurrentPlayer().isBoosting){
					// Boosting pushes the monster straight to the maximum gap of 2.2 steps.
					_chaserStepsBehind=2.2f;
}//End if
//Lerp the distance behind
if(_chaserStepsBehind>2f){
_chaserDistanceBehind=Mathf.Lerp(_chaserDistanceBehind,midDistBehind,Time.deltaTime*retreatFactor);
_approachDelay=0;
}else if(_chaserStepsBehind<2f){
_approachDelay+=Time.deltaTime;
if(_approachDelay>=approachDelay){
_chaserDistanceBehind=Mathf.Lerp(_chaserDistanceBehind,minDistBehind,Time.deltaTime*approachFactor);
}//End if
}//End if
//Move the monster along the path considering that only the chaser knows of this distance behind
_currentCell=RoadController.GetInstance().getCurrentCell();
// The gap is in world units, so dividing by zScale turns it into cell progress; this can go
// negative near the start of a cell.
_cellProgress=GameController.GetInstance().getCurrentPlayer().cellProgress-(_chaserDistanceBehind/_currentCell.zScale);
}else if(GameController.GetInstance().getCurrentPlayer().deathReason==PlayerController.playerCollisionResult.caughtByMonster){
//Pull the monster in while the player dies
_chaserDistanceBehind=Mathf.Lerp(_chaserDistanceBehind,0,Time.deltaTime*approachFactor_death);
_currentCell=RoadController.GetInstance().getCurrentCell();
_cellProgress=GameController.GetInstance().getCurrentPlayer().cellProgress-(_chaserDistanceBehind/_currentCell.zScale);
}//End if
}//End if

//Move the chaser along the road
transform.position=_currentCell._getCellProgressPosition(_cellProgress,GameController.GetInstance().getCurrentPlayer().pendingDirection,_currentCell.zScale);
//Shift the chaser with the player's tilt offset
transform.Translate(Vector3.right*GameController.GetInstance().getCurrentPlayer().tilt);
//Rotate the chaser along the road
transform.rotation=_currentCell._getCellProgressRotation(_cellProgress,GameController.GetInstance().getCurrentPlayer().pendingDirection);
//Let the chaser model hover over the road
transform.Translate(Vector3.up*0.8f);
}//End of updateProgress()

//Start a jump action
void jump(){
if(_chaserJump<=-1){
_chaserJump=1;
_chaserVelocityY=0;
_chaserDuck=0;
currentAction=chaserAction.jumping;
animation.CrossFade(getRandomAnimation(clipsJump));
}//End if
}//End of jump()

//Start a duck action
void duck(){
if(_chaserJump<=-1 && _chaserDuck<=0){
_chaserDuck=1;
currentAction=chaserAction.sliding;
animation.CrossFade(getRandomAnimation(clipsDuck));
}//End if
}//End of duck()

//Returns a random animation name from a list of AnimationClips
string getRandomAnimation(List<AnimationClip> anims){
// Throws if the list is empty; every clip list needs at least one entry.
return anims[UnityEngine.Random.Range(0,anims.Count)].name;
}//End of getRandomAnimation()

//Configure special animations parameters
void configureAnimations(){
foreach(AnimationClip clip in clipsJump){
// Jump and duck clips play once so they finish; run clips loop.
animation[clip.name].wrapMode=WrapMode.Once;
animation[clip.name].speed=1.25f;
}//End of foreach
foreach(AnimationClip clip in clipsDuck){
animation[clip.name].wrapMode=WrapMode.Once;
animation[clip.name].speed=0.75f;
}//End of foreach
foreach(AnimationClip clip in clipsRun){
animation[clip.name].wrapMode=WrapMode.Loop;
}//End of foreach
}//End of configureAnimations()

//Enum for chaser actions
public enum chaserAction{running,jumping,sliding,caughtPlayer}
}//End of ChaserController
