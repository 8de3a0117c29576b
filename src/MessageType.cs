/// <summary>
/// The type of a message box (BaseObject.showMessageBox): NOTICE has an OK button, WARNING asks Yes or No.
/// </summary>
public enum MessageType
{
	NOTICE = 2,
	WARNING = 3
}
