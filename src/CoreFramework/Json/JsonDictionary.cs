using System.Collections.Generic;

/// <summary>
/// A JSON object: keys mapped to JSON values
/// </summary>
public class JsonDictionary : Dictionary<string, object>
{
}
