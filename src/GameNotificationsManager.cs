/*
 * Holds an in-memory list of game notifications that callers append to, read through a read-only
 * view, and empty.
 */
using System.Collections.Generic;

public class GameNotificationsManager
{
	protected List<GameNotification> _notifications;

	public GameNotificationsManager()
	{
		_notifications = new List<GameNotification> ();
	}
	
	public void AddNotification(GameNotification notification)
	{
		_notifications.Add (notification);
	}
	
	public System.Collections.ObjectModel.ReadOnlyCollection<GameNotification> GetNotifications()
	{
		// The returned view wraps the live list rather than copying it, so later additions or
		// clears show through it.
		return _notifications.AsReadOnly ();
	}
	
	public void ClearNotifications()
	{
		_notifications.Clear ();
	}
}
