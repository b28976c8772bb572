using System;
using System.Reflection;

public class PlistSerializableAttribute : Attribute
{
    public PlistSerializableAttribute( string name = "" )
    {
        this.Name = name;
    }

    public String Name
    {
        get; private set;
    }

    public String GetSerializationKey(PropertyInfo prop)
    {
        // A null or empty Name means no custom key, so the property's name is used.
        if (String.IsNullOrEmpty (Name))
        {
            return prop.Name;
        }

        return Name;
    }
}
