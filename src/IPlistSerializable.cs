/*
 * Round-trips an object through a string-keyed dictionary: Serialize builds one, Deserialize
 * consumes one.
 */
using System.Collections.Generic;

public interface IPlistSerializable
{
    Dictionary<string, object> Serialize();
    void Deserialize(Dictionary<string, object> data);
}
