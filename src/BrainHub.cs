/*
 * A hub that shows the name of the object it is bound to.
 */
public class BrainHub : UIElement {
	public void InitializeHubToObject(string objectName){
		text = objectName;
		Show(false);
	}
}
