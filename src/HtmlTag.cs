/*
 * Data holder for one tag: name, attribute map, closing and trailing-slash flags, start and end
 * positions.
 */
using System.Collections.Generic;

public class HtmlTag
{
    public string Name { get; set; }
    public Dictionary<string, string> Attributes { get; set; }
    public bool TrailingSlash { get; set; }
    public bool Closing { get; set; }
    public int startPos { get; set; }
    public int endPos { get; set; }

    public HtmlTag() { }

}
