/*
 * A creature of the world, spawned on critter spots; it blocks the player's way.
 */
public class Critter : PathingEntity {
}
