/*
 * Turns each particle collision with the map object into a tile coordinate and paints the particle
 * material's color onto that tile through the map singleton.
 */
using UnityEngine;

public class ProjectileResponse : MonoBehaviour {
	//When a particle collides with the hex map, it should leave a trail of color
	private ParticleSystem.CollisionEvent[] collisionEvents;
	void OnParticleCollision(GameObject other){
		int safeLength = particleSystem.safeCollisionEventSize;
		collisionEvents= new ParticleSystem.CollisionEvent[safeLength];
		
		int numCollisionEvents = particleSystem.GetCollisionEvents(other,collisionEvents);
		
		for(int i =0;i<numCollisionEvents;i++){
			//Set the colors in the map
			
			Vector2 coords = TileCoordsFromWorldCoords(other.transform.InverseTransformPoint(collisionEvents[i].intersection));
			GameMap.GetInstance().SetColorAt(GetColor(),(int)coords.x,(int)coords.y,0,true,false,false,true);
		}
		return;
	}
	private Color GetColor()
	{
		return particleSystem.renderer.sharedMaterial.color;
	}
	private Vector2 TileCoordsFromWorldCoords(Vector3 localCoords)
	{
		GameMap map = GameMap.GetInstance();

        // Local coordinates are centred on the map, so half its size is added to make them start
        // at zero before dividing by tile size; e.g. width 10, tile size 2 and local x -3 give (-3
        // + 10) / 2 = 3.
        localCoords.x += map.mapWidth*0.5f*map.tileSize;
		localCoords.z += map.mapHeight*0.5f*map.tileSize;
		int x = (int)(localCoords.x / map.tileSize);
		int y = (int)(localCoords.z / map.tileSize); 

		return new Vector2(Mathf.Abs(x),Mathf.Abs(y));

	}
}
