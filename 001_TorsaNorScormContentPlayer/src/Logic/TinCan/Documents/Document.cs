/*
 * Holds one Tin Can document as raw bytes plus metadata, with every property a plain field
 * accessor that does no checking. SetJSONContent is the path that keeps the fields consistent: it
 * serializes an object to JSON, stores the bytes, sets the JSON content type and stores a SHA-1
 * hex hash of those same bytes. ToString and GetJSONContent read the bytes back as UTF-8 text and,
 * for the latter, deserialize that text into a requested type. ContentLength is not touched by
 * SetJSONContent, so callers set it themselves.
 */
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Documents;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using System;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Documents
{
  /// <summary>
  /// Represents a document for use with the TinCanAPI (an/or related resources).  Tin Can's data interfaces for documents
  /// contain a different number of fields, and this object is populated with its subset of fields, 
  /// having initialized nullable fields to null.
  /// </summary>
  public class Document
  {
    private DocumentContext context; 
    private String id; 
    private DateTime updated;
    private String contentType; 
    private byte[] contents;
    private Int64 contentLength; 
    private String contentHash;
    private Actor authority;
    private Object __previousVersionObject;

    public DocumentContext Context
    {
      get { return context; }
      set { context = value; }
    }

    public String Id
    {
      get { return id; }
      set { id = value; }
    }

    public DateTime Updated
    {
      get { return updated; }
      set { updated = value; }
    }

    public String ContentType
    {
      get { return contentType; }
      set { contentType = value; }
    }

    public Byte[] Contents
    {
      get { return contents; }
      set { contents = value; }
    }

    public Int64 ContentLength
    {
      get { return contentLength; }
      set { contentLength = value; }
    }

    public String ContentHash
    {
      get { return contentHash; }
      set { contentHash = value; }
    }

    public Actor Authority
    {
      get { return authority; }
      set { authority = value; }
    }

    public Object __PreviousVersionObject
    {
      get { return __previousVersionObject; }
      set { __previousVersionObject = value; }
    }

    public override String ToString()
    {
      // Decodes the bytes as UTF-8 whatever ContentType says; with Contents null,
      // Encoding.GetString throws ArgumentNullException.
      return System.Text.Encoding.UTF8.GetString(Contents);
    }

    public void SetJSONContent(Object value)
    {
      contents = HttpUtil.StringToBytes(TinCanJsonConverter.Instance.SerializeToJSON(value));
      contentType = "application/json; charset=UTF-8";
      // The hash is taken over the exact bytes just stored, so ContentHash matches Contents until
      // Contents is replaced directly through its property.
      contentHash = EncryptUtils.ConvertDataToHexString(EncryptUtils.GetSha1Hash(contents));
    }

    public Object GetJSONContent(Type objectType)
    {
      // Goes through ToString, so the content is always read as UTF-8 text before deserializing.
      return TinCanJsonConverter.Instance.DeserializeJSON(ToString(), objectType);
    }
  }
}
