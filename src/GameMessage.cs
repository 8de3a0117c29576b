/// <summary>
/// Message box texts by their index in the message table (Global.MessageContent).
/// </summary>
public enum GameMessage
{
	SERVER_ERROR = 15,
	DELETE_ALL_ALARM = 216
}
