using System;
using System.Xml;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
  /// <summary>
  /// @brief Class to Hold a TCAPI Activity Provider
  /// </summary>
  public class ActivityProvider
  {
    // Members
    private LangDictionary name;
    private string id;
    private string secret;
    private string public_key;
    private Uri info;
    private bool? isEnabled;
    private ActivityProviderAuthType? authType;

    /// <summary>
    /// @brief Constructs an ActivityProvider with an empty name
    /// </summary>
    public ActivityProvider ()
    {
      // Only the name is set; id, secret, key, info, Enabled and AuthType stay null.
      name = new LangDictionary ();
    }

    /// <summary>
    /// @brief Constructs an ActivityProvider from an XML Element
    /// </summary>
    public ActivityProvider (XmlElement providerElement) {
      // An "id" child is required. The secret, public_key and info children are optional and stay
      // null when absent.
      id = XmlFunctions.GetImmediateChildByName (providerElement, "id").InnerText;
      XmlNode secretElem = XmlFunctions.GetImmediateChildByName (providerElement, "secret");
      if (secretElem != null) {
        secret = secretElem.InnerText;
      }
      XmlNode publicElem = XmlFunctions.GetImmediateChildByName (providerElement, "public_key");
      if (publicElem != null) {
        public_key = publicElem.InnerText;
      }
      XmlNode infoElem = XmlFunctions.GetImmediateChildByName (providerElement, "info");
      if (infoElem != null) {
        // The value must be an absolute URI; new Uri throws UriFormatException on a relative or
        // malformed one.
        info = new Uri (infoElem.InnerText);
      }
      name = new LangDictionary (XmlFunctions.GetImmediateChildrenByName (providerElement, "name"));
      // A provider built from XML starts enabled, with OAuth as its auth type.
      isEnabled = true;
      authType = ActivityProviderAuthType.OAUTH;
    }

    /// <summary>
    /// @brief Gets/sets the activity provider's ID
    /// </summary>
    public string Id {
      get {return id;}
      set {id = value;}
    }
        

    /// <summary>
    /// @brief Gets/sets the activity provider's secret
    /// </summary>
    public string Secret
    {
      get {return secret;}
      set {secret = value;}
    }


    /// <summary>
    /// @breif Gets/sets the activity provider's public key
    /// </summary>
    public string Public_key {
      get {return public_key;}
      set {public_key = value;}
    }

    /// <summary>
    /// @brief Gets/sets the activity provider's URL
    /// </summary>
    public Uri Info {
      get {return info;}
      set {info = value;}
    }

    /// <summary>
    /// @brief Gets/sets the activity provider's localized name
    /// </summary>
    public LangDictionary Name {
      get {return name;}
      set {
        // A name can be set only while it is null or empty. Setting the same instance again is
        // allowed, and any other value throws once the name is populated.
        if (name == null || name.Count == 0) {
          name = value;
        } else if (!ReferenceEquals (name, value)) {
          throw new InvalidOperationException ("Can't overwrite populated name.");
        }
      }
    }

    /// <summary>
    /// @brief Is Enabled
    /// </summary>
    public bool? Enabled
    {
      get {return isEnabled;}
      set {isEnabled = value;}
    }

    /// <summary>
    /// @brief Gets/sets the activity provider's authentication type
    /// </summary>
    public ActivityProviderAuthType? AuthType {
      get {return authType;}
      set {authType = value;}
    }
  }
}
