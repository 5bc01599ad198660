/*
 * Decides whether a player moving along a road cell has failed any of up to four obstacle zones
 * set on this component: a jump zone, a duck zone and two lean zones. Each zone has its own enable
 * flag and is bounded by cell progress values. getCollisionResult reads the player's current cell
 * type, progress, last-frame progress, action and tilt, and tests each enabled zone in a fixed
 * order. It returns a PlayerController.playerCollisionResult, or none when nothing is hit. Two
 * stumble flags persist between calls, so an edge stumble is reported once per lean zone until the
 * flag is cleared through its property. OnDrawGizmos draws the same zones in the editor.
 */
using UnityEngine;

public class CellCollider : MonoBehaviour {

	/// <summary>
	/// Jump thresholds are cell progress values and are expected in ascending order, start ≤ splat
	/// ≤ stumble ≤ end, so that they form three consecutive failure bands.
	/// </summary>
	public bool jumpActive;
	public float jumpStart;
	public float jumpSplat;
	public float jumpStumble;
	public float jumpEnd;

	public bool duckActive;
	public float duckStart;
	public float duckEnd;

	/// <summary>
	/// Lean edges are tilt values. The zone is the tilt range from left to right, and the edge
	/// width sets a band inside each side where a touch counts as a stumble instead of a full hit.
	/// </summary>
	public bool lean1Active;
	public float lean1Start;
	public float lean1End;
	public float lean1Left;
	public float lean1Right;
	public float lean1EdgeWidth;
	
	public bool lean2Active;
	public float lean2Start;
	public float lean2End;
	public float lean2Left;
	public float lean2Right;
	public float lean2EdgeWidth;

	/// <summary>
	/// When set, jumping also clears the duck zone; otherwise only sliding does.
	/// </summary>
	public bool canJumpOverDuck;

	/// <summary>
	/// Half the player's width in tilt units. The player's span is tilt ± 0.05 in every lean test.
	/// </summary>
	static float _playerRadiusX = 0.05f;

	/// <summary>
	/// Set the first time lean zone 1 reports a stumble and never cleared inside this class, so
	/// later edge contacts in that zone return nothing until it is reset from outside.
	/// </summary>
	private bool _hasStumbled1;
	public bool hasStumbled1 { 
		get { return _hasStumbled1; } 
		set { _hasStumbled1 = value; }
	}
	
	private bool _hasStumbled2;
	public bool hasStumbled2 { 
		get { return _hasStumbled2; } 
		set { _hasStumbled2 = value; }
	}

	public string splatSound = string.Empty;

	/// <summary>
	/// Each enabled zone may overwrite returnValue, so when several zones match in the same call,
	/// the last one tested (lean 2, then lean 1, then duck, then jump) decides the result.
	/// </summary>
	public PlayerController.playerCollisionResult getCollisionResult(PlayerController player) {
		
		PlayerController.playerCollisionResult returnValue = PlayerController.playerCollisionResult.none;

		//Jumps
		if(jumpActive) {

			if(player.currentCell.type == RoadCell.cellType.I_Tile_Broken || player.currentCell.type == RoadCell.cellType.I_Tile_Switch) {
				//Player should be jumping at these times
				if(player.cellProgress >= jumpStart && player.cellProgress <= jumpSplat && player.currentAction != PlayerController.playerAction.jumping) {
					returnValue = PlayerController.playerCollisionResult.noJumpGap;
				}
				// The bands share their boundaries, and the later check wins there: progress
				// exactly at jumpSplat gives noJumpGapAlmost, not noJumpGap.
				if(player.cellProgress >= jumpSplat && player.cellProgress <= jumpStumble && player.currentAction != PlayerController.playerAction.jumping) {
					returnValue = PlayerController.playerCollisionResult.noJumpGapAlmost;
				}
				if(player.cellProgress >= jumpStumble && player.cellProgress <= jumpEnd && player.currentAction != PlayerController.playerAction.jumping) {
					returnValue = PlayerController.playerCollisionResult.NoJumpGapOnlyJust;
				}
				// Catches a frame that steps past the zone without landing inside it. For example,
				// with jumpEnd 0.6, last frame 0.55 and this frame 0.65, none of the bands match
				// but this reports noJumpGap. Once last-frame progress is already past jumpEnd,
				// the hit is not repeated unless cellProgressAdvancedThisFrame is set.
				if(player.cellProgressLastFrame <= jumpEnd || player.cellProgressAdvancedThisFrame) {
					if(player.cellProgress > jumpEnd && player.currentAction != PlayerController.playerAction.jumping) {
						returnValue = PlayerController.playerCollisionResult.noJumpGap;
					}
				}
			}

			// Jump tiles use one band from start to end plus the same step-past test, and only
			// jumping avoids the hit.
			if(player.currentCell.type == RoadCell.cellType.I_Tile_Jump) {
				if (
					(player.cellProgress >= jumpStart && player.cellProgress <= jumpEnd) 
					|| 
					((player.cellProgressLastFrame <= jumpEnd || player.cellProgressAdvancedThisFrame) && player.cellProgress > jumpEnd)
				) {
					if(player.currentAction != PlayerController.playerAction.jumping) {
						returnValue = PlayerController.playerCollisionResult.noJumpObstacle;
					}
				}
			}

		}

		//Ducks
		if(duckActive) {
			//Player should be ducking at these times
			if (
				(player.cellProgress >= duckStart && player.cellProgress <= duckEnd) 
			    || 
			    ((player.cellProgressLastFrame <= duckEnd || player.cellProgressAdvancedThisFrame) && player.cellProgress > duckEnd)
			    ) {
				// The duck zone uses the same in-range or step-past test as the jump tile.
				if(canJumpOverDuck) {
					if(player.currentAction != PlayerController.playerAction.jumping && player.currentAction != PlayerController.playerAction.sliding) {
						returnValue = PlayerController.playerCollisionResult.noDuck;
					}
				} else {
					if(player.currentAction != PlayerController.playerAction.sliding) {
						returnValue = PlayerController.playerCollisionResult.noDuck;
					}
				}
			}
		}

		//Lean 1
		if(lean1Active) {

			float leftEdge = lean1Left;
			float rightEdge = lean1Right;
			float startProgress = lean1Start;
			float endProgress = lean1End;

			//Need to mirror the collider by calculating the opposite left/start and right/end points
			if(	player.currentCell.type == RoadCell.cellType.I_Tile_Half_R || 
				player.currentCell.type == RoadCell.cellType.I_Tile_Half_Front_R ||
			    player.currentCell.type == RoadCell.cellType.I_Tile_Half_Rear_R ||
				player.currentCell.type == RoadCell.cellType.I_Tile_Half_Wide_R ||
				player.currentCell.type == RoadCell.cellType.I_Tile_Half_Mid_R ||
				player.currentCell.type == RoadCell.cellType.I_Tile_Side_R)
			{
				// Right-hand tile types mirror the zone. Edges are negated and swapped, and
				// progress is flipped around 1. For example, left -0.3, right 0.1, start 0.2, end
				// 0.5 become left -0.1, right 0.3, start 0.8, end 0.5.
				leftEdge = lean1Right * -1f;
				rightEdge = lean1Left * -1f;
				startProgress = 1f - lean1Start;
				endProgress = 1f - lean1End;
				// Flipping reverses the order whenever start was below end, so the range is
				// rebuilt as 1-end to 1-start, giving 0.5 to 0.8 in the example above.
				if(startProgress > endProgress) {
					startProgress = 1f - lean1End;
					endProgress = 1f - lean1Start;
				}
			}

			// On Half_Rear tiles, jumping does not exempt the player from lean zone 1.
			if(player.currentAction != PlayerController.playerAction.jumping || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Rear_R || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Rear_L) {
				// Applies only when the player's whole span lies inside the zone. With left -0.5
				// and right 0.5, a tilt of -0.48 gives -0.53 < -0.5, so there is no hit.
				if(player.cellProgress >= startProgress && player.cellProgress <= endProgress && player.tilt-_playerRadiusX >= leftEdge && player.tilt+_playerRadiusX <= rightEdge) {
					// The player counts as touching an edge when the whole span sits within
					// edgeWidth of a side. With left -0.5 and width 0.2, a tilt of -0.4 gives
					// -0.35 ≤ -0.3, which is a stumble; a tilt of -0.2 falls in the centre.
					if(player.tilt+_playerRadiusX <= leftEdge + lean1EdgeWidth || player.tilt-_playerRadiusX >= rightEdge - lean1EdgeWidth) {
						// Edge contact on Half_Rear tiles produces no result at all.
						if(!_hasStumbled1 && player.currentCell.type != RoadCell.cellType.I_Tile_Half_Rear_R && player.currentCell.type != RoadCell.cellType.I_Tile_Half_Rear_L) {
							_hasStumbled1 = true;
							returnValue = PlayerController.playerCollisionResult.noLeanStumble;
						}
					} else {
						// A centre hit on Half_Rear tiles is reported as an obstacle; on every
						// other tile it is reported as a gap.
						if(player.currentCell.type == RoadCell.cellType.I_Tile_Half_Rear_R || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Rear_L) {
							returnValue = PlayerController.playerCollisionResult.noJumpObstacle;
						} else {
							returnValue = PlayerController.playerCollisionResult.noJumpGap;
						}
					}
				}
			}

		}
		
		//Lean 2
		if(lean2Active) {
			
			float leftEdge = lean2Left;
			float rightEdge = lean2Right;
			float startProgress = lean2Start;
			float endProgress = lean2End;
			
			//Need to mirror the collider by calculating the opposite left/start and right/end points
			if(	player.currentCell.type == RoadCell.cellType.I_Tile_Half_R || 
			    player.currentCell.type == RoadCell.cellType.I_Tile_Half_Front_R ||
			    player.currentCell.type == RoadCell.cellType.I_Tile_Half_Rear_R ||
			    player.currentCell.type == RoadCell.cellType.I_Tile_Half_Wide_R ||
			    player.currentCell.type == RoadCell.cellType.I_Tile_Half_Mid_R ||
			   	player.currentCell.type == RoadCell.cellType.I_Tile_Side_R)
			{
				leftEdge = lean2Right * -1f;
				rightEdge = lean2Left * -1f;
				startProgress = 1f - lean2Start;
				endProgress = 1f - lean2End;
				if(startProgress > endProgress) {
					startProgress = 1f - lean2End;
					endProgress = 1f - lean2Start;
				}
			}
			
			// Unlike lean 1, jumping always exempts the player here, and the zone is not
			// special-cased for Half_Rear tiles.
			if(player.currentAction != PlayerController.playerAction.jumping && player.cellProgress >= startProgress && player.cellProgress <= endProgress && player.tilt-_playerRadiusX >= leftEdge && player.tilt+_playerRadiusX <= rightEdge) {
				if(player.tilt+_playerRadiusX <= leftEdge + lean2EdgeWidth || player.tilt-_playerRadiusX >= rightEdge - lean2EdgeWidth) {
					// Lean 2 has its own stumble flag, so a stumble in one zone does not block a
					// stumble in the other.
					if(!_hasStumbled2) {
						_hasStumbled2 = true;
						returnValue = PlayerController.playerCollisionResult.noLeanStumble;
					}
				} else {//Bump
					returnValue = PlayerController.playerCollisionResult.noLean;
				}
			}
			
		}

		// Stays none when no enabled zone matched.
		return returnValue;

	}

	void OnDrawGizmos() {

		// A north-facing cell is used only to turn progress values into local offsets for drawing.
		// The zones are drawn with their authored values, without the right-hand mirroring.
		RoadCell pRoadCell = new RoadCell();
		pRoadCell.direction = RoadCell.cellDirection.north;

		if(jumpActive) {
			#region Jump gizmos

			//JUMP START

			Vector3 startPos = transform.position + pRoadCell.getCellProgressPosition(jumpStart,RoadCell.cellDirection.invalid,1f,true);
			// Lifts every marker 0.8 units above the object so it stays visible above the road.
			startPos.y += 0.8f;

			// Draws a 2-unit line across the cell, centred on the threshold point. Gizmos.DrawIcon
			// looks up the named image in the project's Gizmos folder.
			Gizmos.DrawRay(startPos+Vector3.left, Vector3.right*2f);

			Gizmos.DrawIcon(startPos, "ico_js.png");

			//JUMP SPLAT

			Vector3 splatPos = transform.position + pRoadCell.getCellProgressPosition(jumpSplat,RoadCell.cellDirection.invalid,1f,true);
			splatPos.y += 0.8f;

			Gizmos.DrawRay(splatPos+Vector3.left, Vector3.right*2f);

			Gizmos.DrawIcon(splatPos, "ico_jh.png");

			//JUMP STUMBLE

			Vector3 stumblePos = transform.position + pRoadCell.getCellProgressPosition(jumpStumble,RoadCell.cellDirection.invalid,1f,true);
			stumblePos.y += 0.8f;

			Gizmos.DrawRay(stumblePos+Vector3.left, Vector3.right*2f);

			Gizmos.DrawIcon(stumblePos, "ico_jt.png");

			//JUMP END

			Vector3 endPos = transform.position + pRoadCell.getCellProgressPosition(jumpEnd,RoadCell.cellDirection.invalid,1f,true);
			endPos.y += 0.8f;

			Gizmos.DrawRay(endPos+Vector3.left, Vector3.right*2f);

			Gizmos.DrawIcon(endPos, "ico_je.png");

			#endregion
		}

		if(duckActive) {
			#region Duck gizmos

			//DUCK START

			Vector3 startPos = transform.position + pRoadCell.getCellProgressPosition(duckStart,RoadCell.cellDirection.invalid,1f,true);
			startPos.y += 0.8f;
			
			Gizmos.DrawRay(startPos+Vector3.left, Vector3.right*2f);
			
			Gizmos.DrawIcon(startPos, "ico_ds.png");
			
			//DUCK END

			Vector3 endPos = transform.position + pRoadCell.getCellProgressPosition(duckEnd,RoadCell.cellDirection.invalid,1f,true);
			endPos.y += 0.8f;
			
			Gizmos.DrawRay(endPos+Vector3.left, Vector3.right*2f);
			
			Gizmos.DrawIcon(endPos, "ico_de.png");

			#endregion
		}

		if(lean1Active) {
			#region Lean 1 gizmos
			
			//LEAN 1
			
			Vector3 leanStart = transform.position + pRoadCell.getCellProgressPosition(lean1Start,RoadCell.cellDirection.invalid,1f,true);
			Vector3 leanEnd = transform.position + pRoadCell.getCellProgressPosition(lean1End,RoadCell.cellDirection.invalid,1f,true);

			leanStart.y += 0.8f;
			leanEnd.y += 0.8f;

			// The corners combine the start and end progress positions with the left and right
			// tilt offsets, applied on the x axis.
			Vector3 upleft = leanStart;
			upleft.x += lean1Left;
			Vector3 upright = leanStart;
			upright.x += lean1Right;
			Vector3 downleft = leanEnd;
			downleft.x += lean1Left;
			Vector3 downright = leanEnd;
			downright.x += lean1Right;

			Gizmos.DrawLine(upleft,upright);
			Gizmos.DrawLine(downleft,downright);
			Gizmos.DrawLine(upleft,downleft);
			Gizmos.DrawLine(upright,downright);

			//Edges
			Vector3 upleftedge = upleft;
			// The inner lines mark where the stumble bands end, edgeWidth in from each side.
			upleftedge.x += lean1EdgeWidth;
			Vector3 downleftedge = downleft;
			downleftedge.x += lean1EdgeWidth;
			Gizmos.DrawLine(upleftedge,downleftedge);
			Vector3 uprightedge = upright;
			uprightedge.x -= lean1EdgeWidth;
			Vector3 downrightedge = downright;
			downrightedge.x -= lean1EdgeWidth;
			Gizmos.DrawLine(uprightedge,downrightedge);

			#endregion
		}

		if(lean2Active) {
			#region Lean 2 gizmos
			
			//LEAN 2
			
			Vector3 leanStart = transform.position + pRoadCell.getCellProgressPosition(lean2Start,RoadCell.cellDirection.invalid,1f,true);
			Vector3 leanEnd = transform.position + pRoadCell.getCellProgressPosition(lean2End,RoadCell.cellDirection.invalid,1f,true);
			
			leanStart.y += 0.8f;
			leanEnd.y += 0.8f;
			
			Vector3 upleft = leanStart;
			upleft.x += lean2Left;
			Vector3 upright = leanStart;
			upright.x += lean2Right;
			Vector3 downleft = leanEnd;
			downleft.x += lean2Left;
			Vector3 downright = leanEnd;
			downright.x += lean2Right;
			
			Gizmos.DrawLine(upleft,upright);
			Gizmos.DrawLine(downleft,downright);
			Gizmos.DrawLine(upleft,downleft);
			Gizmos.DrawLine(upright,downright);

			//Edges
			Vector3 upleftedge = upleft;
			upleftedge.x += lean2EdgeWidth;
			Vector3 downleftedge = downleft;
			downleftedge.x += lean2EdgeWidth;
			Gizmos.DrawLine(upleftedge,downleftedge);
			Vector3 uprightedge = upright;
			uprightedge.x -= lean2EdgeWidth;
			Vector3 downrightedge = downright;
			downrightedge.x -= lean2EdgeWidth;
			Gizmos.DrawLine(uprightedge,downrightedge);

			#endregion
		}

	}

}
