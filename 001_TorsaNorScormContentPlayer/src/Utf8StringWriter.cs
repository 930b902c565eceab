using System.IO;
using System.Text;

/// <summary>
/// Small subclass of StringWriter to allow to choose Utf8 as
/// the encoding for an XmlWriter to GetFormattedXmlString
/// </summary>
public class Utf8StringWriter : StringWriter
{
    /// <summary>
    /// StringWriter normally reports UTF-16. Reporting UTF-8 makes XML writers declare
    /// encoding="utf-8".
    /// </summary>
    public override Encoding Encoding
    {
        get { return Encoding.UTF8; }
    }
}
