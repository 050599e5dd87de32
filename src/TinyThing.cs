/*
 * A small creature that the player may walk onto; the TinyThingManager updates it.
 */
public class TinyThing : PathingEntity {
}
