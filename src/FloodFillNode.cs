/*
 * A node of a flood fill. Started on a tile, it paints that tile with its colour and spreads over
 * the connected tiles of the map that have no flood node yet, placing a node on each, never more
 * than GameMap.MAX_FILL_RATE in one fill. Only a colour spreads, not grey.
 */
using UnityEngine;
using System.Collections.Generic;

public class FloodFillNode : SceneryObject {
	static readonly CardinalDirection[] spreadDirections = {CardinalDirection.North, CardinalDirection.East, CardinalDirection.South, CardinalDirection.West};
	
	public Color floodColor;
	
	public bool CanSpreadTo(GameTile tile, Color color){
		return tile != null && !tile.HasScenery(typeof(FloodFillNode)) && !ColorUtilities.IsGreyscale(color);
	}
	
	public void InitializeFloodFillNode(Color color){
		floodColor = color;
		GameMap map = gameMap;
		int placed = 1;
		Queue<FloodFillNode> open = new Queue<FloodFillNode>();
		open.Enqueue(this);
		while(open.Count > 0){
			FloodFillNode node = open.Dequeue();
			map.SetColorAt(color, node.game_x, node.game_y, 0, true);
			foreach(CardinalDirection direction in spreadDirections){
				Vector2 step = MapUtilities.DirectionToVector(direction);
				int x = node.game_x + (int)step.x;
				int y = node.game_y + (int)step.y;
				if(placed >= map.MAX_FILL_RATE || !CanSpreadTo(map.GetTileAt(x, y), color)){
					continue;
				}
				FloodFillNode next = map.AddSceneryAt(x, y, objectID) as FloodFillNode;
				next.floodColor = color;
				open.Enqueue(next);
				placed++;
			}
		}
	}
}
