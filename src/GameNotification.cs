/*
 * Holds a notification's type, time, viewed flag, linked package and next screen; new instances
 * start unviewed. GetMessage returns a fixed text and GetImage a nameless resource image,
 * regardless of these fields.
 */
using System;
using LitJson;
using UnityEngine;
using Fashion;

public class GameNotification
{
    public GameNotification()
    {
        this.Viewed = false;
    }

    public GameNotificationType Type { get; set; }
    public DateTime Timestamp { get; set; }
    public bool Viewed { get; set; }
	public Package Package { get; set; }
    public string NextScreen { get; set; }

    public string GetMessage()
    {
        string message = "Hello World!";

        return message;
    }

    public GenericImage GetImage()
    {
        return new GenericImage(null, GenericImage.ImageSource.Resource);
    }
}
