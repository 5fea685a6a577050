/// <summary>
/// Serializable pair of a text key and its content.
/// </summary>
[System.Serializable]
public class TextContent
{
    public string Key;
    public string Content;
}
