/*
 * Something the StorageMap can keep: its key and its state as text.
 */
public interface ISaveable {
	string GetKey();
	void FromSaveString(string saveString);
	string ToSaveString();
	bool IsSaveable();
}
