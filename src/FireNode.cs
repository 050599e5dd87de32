/*
 * The flood node that fire places under the player: it spreads the ground's colour.
 */
public class FireNode : FloodFillNode {
}
