/*
 * Something that dialogue lines can be picked for, by its name.
 */
public interface IDialogueRecipient {
	string GetRecipientName();
}
