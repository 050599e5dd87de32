/*
 * The player. It stays at the centre of the map and walks one tile per step, walkSpeed seconds
 * long, while the map scrolls under it; first it faces the way and meets what stands there. The
 * colours it holds are kept by the GameMap with the map's save.
 */
using UnityEngine;

public class PlayerObject : PathingEntity {
	public float walkSpeed = 0.4f;
	public bool isMoving;
	public SequentialInput lyreInput;
	
	float walkTime;
	Vector2 walkDirection;
	
	public bool IsMoving(){
		return isMoving;
	}
	
	public bool CanMove(){
		return !isMoving;
	}
	
	public float GetCurrentWalkTime(){
		return walkTime;
	}
	
	public bool HasFire(){
		return gameMap.hasFire;
	}
	
	public bool HasRed(){
		return gameMap.hasRed;
	}
	
	public bool HasYellow(){
		return gameMap.hasYellow;
	}
	
	public bool HasBlue(){
		return gameMap.hasBlue;
	}
	
	public override bool CanInteract(TileBoundObject tbo){
		return true;
	}
	
	public void BeginMove(Vector2 direction){
		if(!CanMove()){
			return;
		}
		FaceDirection(direction);
		
		int x = game_x + (int)direction.x;
		int y = game_y + (int)direction.y;
		GameTile ahead = gameMap.GetTileAt(x, y);
		if(ahead != null && ahead.HasBoundObject() && CanInteract(ahead.GetBoundObject())){
			TileBoundObject other = ahead.GetBoundObject();
			PerformInteractionWith(other, direction);
			other.ReceiveInteractWith(this, direction);
		}
		
		if(!gameMap.CanMoveTo(x, y, this)){
			return;
		}
		walkDirection = direction;
		walkTime = 0f;
		isMoving = true;
		gameMap.BeginMovement(direction, walkSpeed);
	}
	
	public void UpdateMovement(float deltaTime){
		walkTime += deltaTime;
		if(walkTime < walkSpeed){
			gameMap.UpdateMovement(walkDirection, walkTime / walkSpeed);
			return;
		}
		gameMap.UpdateMovement(walkDirection, 1f);
		isMoving = false;
		walkTime = 0f;
		gameMap.CompleteMovement(walkDirection);
	}
	
	// While it walks the player stays put and the map moves under it.
	public override void OnSetPosition(Vector3 position, Vector3 normal){
		if(!isMoving){
			base.OnSetPosition(position, normal);
		}
	}
}
