/// <summary>
/// Kinds of node in a music tree: root, folder or music entry.
/// </summary>
public enum MusicNodeType
{
	Root,
	Folder,
	Music
}
