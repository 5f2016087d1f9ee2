/*
 * Builds an inbox message from a parsed JSON dictionary or from direct values.
 */
using System;
using System.Collections.Generic;

public class Message
{
	public string Title;

	public string Text;

	public int Gems;

	public DateTime Timestamp;

	public Message(Dictionary<string, object> json)
	{
		string text = json["content"] as string;
		// The text is split once at the first line break of any style. For example,
		// "Hi\nBody\nMore" gives the title "Hi" and the text "Body\nMore". A single line keeps the
		// default title, and that line becomes the text.
		string[] array = text.Split(new string[3] { "\r\n", "\n", "\r" }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (array.Length <= 1)
		{
			Title = Localization.Get("Message_DefaultTitle");
			Text = (array.Length == 1) ? array[0].RTLFix() : string.Empty;
		}
		else
		{
			Title = array[0].RTLFix();
			Text = array[1].RTLFix();
		}
		// The value is unboxed as long before the int cast, because unboxing needs the exact
		// stored type.
		Gems = (int)(long)json["gems"];
		Timestamp = DateTime.Parse(json["timestamp"] as string);
	}

	public Message(string title, string content, int gems, DateTime timeStamp)
	{
		Title = title;
		Text = content;
		Gems = gems;
		Timestamp = timeStamp;
	}
}
