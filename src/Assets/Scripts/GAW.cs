/// <summary>
/// Static facade for analytics events: each NewEventArea overload appends a colon and Area to the
/// event name and passes it to the matching NewEvent overload. As shown, Area is empty and the
/// NewEvent and SetCustomArea bodies are empty, so calls record nothing.
/// </summary>
public static class GAW
{
    public  static  string U
    {
        get { return "Full:"; }
    }

	public static string Area
	{
		get { return string.Empty;}
	}

    public static void SetCustomArea(string area)
    {
    }


    
    public static void NewEvent(string name)
    {
        
    }

    public static void NewEvent(string name, float value)
    {
    
    }

    public static void NewEvent(string name, int value)
    {
        
    }

    public static void NewEventArea(string name)
    {
        name = name + ":" + Area;
        NewEvent(name);
    }

    public static void NewEventArea(string name, int value)
    {
        name = name + ":" + Area;
        NewEvent(name, value);
    }

    public static void NewEventArea(string name, float value)
    {
        name = name + ":" + Area;
        NewEvent(name, value);
    }
}
