/*
 * Parses SCORM manifest resource and file elements into objects, and builds learning object trees
 * from organization items. The Resource constructor reads attributes and child elements from an
 * XmlElement, normalising the href, scormType and persistState and collecting files, dependency
 * ids and SSP bucket definitions; each problem is recorded as a parser warning rather than thrown.
 * Dependencies are resolved later through the parent manifest's resources table, so
 * CheckReferencedDependencies and the lazily expanded Files property need every resource to be
 * registered there first. ScormLearningObject copies data from either a submanifest's default
 * organization or a matched Resource plus the Item, then recurses into child items and rolls up
 * their warnings.
 */
using System;
using System.Collections;
using System.Xml;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Logic.Exceptions;
using static TorsaNor.ScormContentPlayer.Logic.Integration;

using System.Web;

namespace TorsaNor.ScormContentPlayer.Logic
{
  [Serializable]
  public class Resource : ScormContentPlayerObject
  {
    private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(Resource));
    private ScormManifest parentManifest;
    private XmlElement elResource;
    private bool persistState;
    /// <summary>
    /// Stays null until Files is first read, then holds the cached expansion, so later changes to
    /// files or dependencies do not show up in Files.
    /// </summary>
    private ArrayList expandedFileList;
    private string identifier = "";
    private ScormType scormType = new ScormType(ScormTypeValue.UNKNOWN);
    private string href = "";
    private ArrayList files = new ArrayList();
    private ArrayList dependencyIds = new ArrayList();
    /// <summary>
    /// Ids already visited while expanding Files, shared across the whole recursion so that each
    /// dependency is expanded only once.
    /// </summary>
    private ArrayList expandedDependencyIds = new ArrayList();
    private ScormMetaData metaData = new ScormMetaData();
    /// <summary>
    /// Starts as an empty array so readers get no null even from the parameterless constructor.
    /// </summary>
    public SSPBucketDefinition[] SSPBuckets = new SSPBucketDefinition[0];


    /// <summary>
    /// Leaves every default in place: empty identifier and href, UNKNOWN type, no files or
    /// dependencies and no parent manifest. GetResourceById returns such an instance for an unknown
    /// id.
    /// </summary>
    public Resource()
    {
    }

    /// <summary>
    /// Expects a non-null manifest, since its BaseLocation is read at once. Malformed input adds
    /// parser warnings and parsing continues with default values.
    /// </summary>
    public Resource(XmlElement elResource, ScormManifest manifest)
    {
      this.parentManifest = manifest;
      this.elResource = elResource;

      string baseLocation = parentManifest.BaseLocation;
      // The xml:base prefix that is prepended to relative hrefs of this resource and of its file
      // elements.
      string parentXmlBase = XmlFunctions.GetXmlBase(elResource);

      if (elResource.HasAttribute("identifier"))
      {
        this.Identifier = XmlFunctions.GetIdentifierStringAttribute(elResource, "identifier");
      }
      else
      {
        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ResourceMissingIdentifierError)));
      }

      string scormTypeValue = String.Empty;

      // The prefixed names are checked first, and unprefixed ones are accepted with a warning.
      // Attribute lookup is case-sensitive, which is why both spellings are tried.
      if (elResource.HasAttribute("adlcp:scormType"))
      {
        // Namespace 2004
        scormTypeValue = elResource.GetAttribute("adlcp:scormType");
      }
      else if (elResource.HasAttribute("adlcp:scormtype"))
      {
        // Namespace 1.2
        scormTypeValue = elResource.GetAttribute("adlcp:scormtype");
      }
      else if (elResource.HasAttribute("scormType"))
      {
        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.MissingAdlcpPrefixError)));
        scormTypeValue = elResource.GetAttribute("scormType");
      }
      else if (elResource.HasAttribute("scormtype"))
      {
        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.MissingAdlcpPrefixError)));
        scormTypeValue = elResource.GetAttribute("scormtype");
      }
      else
      {
        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.MissingScormtypeIdentifierError)));
      }

      // An invalid value keeps the UNKNOWN default and turns the exception message into a warning.
      if (scormTypeValue != String.Empty)
      {
        try
        {
          this.ScormType = new ScormType(scormTypeValue);
        }
        catch (ScormContentPlayerApplicationException scormApplicationException)
        {
          AddParserWarning(scormApplicationException.Message);
        }
      }

      if (elResource.HasAttribute("href"))
      {
        String rawHref = XmlFunctions.GetStringAttribute(elResource, "href");

        // Only the part before the first '?' has '+' escaped to %2B, so UrlDecode keeps a literal
        // plus in the path while a plus in the query becomes a space. Example: "a+b.htm?x=1+2"
        // becomes "a%2Bb.htm?x=1+2", which decodes to "a+b.htm?x=1 2".
        String[] hrefParts = rawHref.Split('?');
        hrefParts[0] = hrefParts[0].Replace("+", "%2B");
        rawHref = String.Join("?", hrefParts);

        String expHref = HttpUtility.UrlDecode(CommonFunctions.CollapseWhitespace(rawHref));

        // We've found some Metadata Editing Tools will still expand an external URI in an 
        // href to its full location - we'l just continue with a warning
        if (expHref.ToLowerInvariant().StartsWith("http://" ) || expHref.ToLowerInvariant().StartsWith("https://"))
        {
          this.Href = expHref;
          if (parentXmlBase.Length > 0)
          {
            AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.XmlBaseWithAbsoluteUrlError)));
          }
        }
        else
        {
          // The prefix is joined as plain text: base "content/" and href "page.htm" give
          // "content/page.htm". The file existence check runs only for these relative hrefs.
          this.Href = parentXmlBase + expHref;

          // check for broken links
          if (Integration.Implementation.IsManifestResourceVerificationEnabled())
          {
            AddParserWarningCollection(ScormResourceVerifier.checkFileExistenceAndHrefCase(baseLocation, this.Href));
          }
        }
      }

      // This also fires when the href attribute is absent. A resource with no scormType stays
      // UNKNOWN and is not flagged.
      if (Href.Length == 0 && this.ScormType.Value == ScormTypeValue.SCO)
      {
        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ScoMissingHrefError)));
      }

      // Hrefs over 2000 characters are cut to their first 2000 characters, and a warning naming
      // the resource is added.
      if (Href.Length > 2000)
      {
        this.Href = Href.Substring(0, 2000);
        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ResourceHrefExceedsMaximumLength), this.Identifier));
      }

      // Runs after truncation. href is the backing field of Href.
      if (href.StartsWith("/"))
      {
        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ResourceHrefAbsolutePathError), this.Identifier));
      }

      string persistStateValue = "";
      if (elResource.HasAttribute("adlcp:persistState"))
      {
        persistStateValue = elResource.GetAttribute("adlcp:persistState");
      }
      else if (elResource.HasAttribute("persistState"))
      {
        persistStateValue = elResource.GetAttribute("persistState");
      }

      // Any persistState attribute raises a warning, but its value is still applied. If the value
      // is not a valid boolean, PersistState stays false.
      if (persistStateValue.Length > 0)
      {
        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.PersistStateUsedError)));
        try
        {
          this.PersistState = CommonFunctions.ConvertStringToBoolean(persistStateValue);
        }
        catch (ScormContentPlayerApplicationException scormApplicationException)
        {
          AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ResourcePersistStateInvalidBooleanError), scormApplicationException.Message));
        }
      }

      // Only the first metadata child is parsed. Rollup merges its warnings under a label naming
      // this resource.
      if (Integration.Implementation.IsManifestMetaDataParsingLevelEnabled(MetaDataLevelValue.RESOURCE))
      {
        if (XmlFunctions.GetImmediateChildrenByName(elResource, "metadata").Count > 0)
        {
          XmlElement elMetaData = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elResource, "metadata")[0];
          this.metaData = new ScormMetaData(elMetaData, baseLocation, parentManifest.ManifestUrlParameters);
          Rollup(this.metaData, "Resource '" + this.identifier + "'");
        }
      }

      // When file parsing is disabled, files and dependencyIds stay empty, so Files yields an
      // empty array and CheckReferencedDependencies does nothing.
      if (Integration.Implementation.IsManifestFileParsingEnabled())
      {
        // Generate a list of all the resource ids that this resource depends upon.
        foreach (XmlElement elIFile in XmlFunctions.GetImmediateChildrenByName(elResource, "file"))
        {
          // Each file gets the same base location and xml:base as its resource.
          files.Add(new ScormFile(elIFile, baseLocation, parentXmlBase, this.identifier, parentManifest.ManifestUrlParameters));
        }

        foreach (XmlElement elDependency in XmlFunctions.GetImmediateChildrenByName(elResource, "dependency"))
        {
          if (!elDependency.HasAttribute("identifierref"))
          {
            AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.DependencyElementMissingIdentifierRefError)));
          }
          else
          {
            string resid = XmlFunctions.GetIdentifierStringAttribute(elDependency, "identifierref");
            dependencyIds.Add(resid.ToString());
          }
        }
      }

      // Buckets are parsed whatever the file parsing setting. Invalid definitions are skipped with
      // a warning.
      ArrayList buckets = new ArrayList();
      Hashtable bucketIds = new Hashtable();

      foreach (XmlElement bucket in XmlFunctions.GetImmediateChildrenByName(elResource, "bucket"))
      {
        SSPBucketDefinition bd;
        try
        {
          bd = new SSPBucketDefinition(bucket);
        }
        catch (ManifestFormatException mfe)
        {
          AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "SSP Bucket Definition", mfe.Message));
          continue;
        }

        buckets.Add(bd);

        // The Hashtable serves as a set of ids. For two buckets with id "b1", both stay in
        // SSPBuckets and the second adds a duplicate warning.
        if (!bucketIds.ContainsKey(bd.Identifier))
        {
          bucketIds.Add(bd.Identifier, bd.Identifier);
        }
        else
        {
          AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.DuplicateSSPBucketsError), bd.Identifier, this.Identifier));
        }

        Rollup(bd);
      }

      SSPBuckets = (SSPBucketDefinition[])buckets.ToArray(typeof(SSPBucketDefinition));
    }

    /// <summary>
    /// Call this only after all resources of the parent manifest are in its resources table. It
    /// adds one warning for each listed dependency id that is not found there.
    /// </summary>
    public void CheckReferencedDependencies()
    {
      string baseLocation = parentManifest.BaseLocation;
      string parentXmlBase = XmlFunctions.GetXmlBase(elResource);

      if (Integration.Implementation.IsManifestFileParsingEnabled())
      {
        foreach (string id in this.dependencyIds)
        {
          if (!(parentManifest.resources.ContainsKey(id)))
          {
            AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.DependencyReferencesNonexistentResource), id));
          }
        }
      }
    }

    /// <summary>
    /// Depth-first collection: adds this resource's own files, then recurses into each dependency
    /// that is not yet visited. Each id is marked visited before recursing, so cycles end. If A
    /// depends on B and C and both depend on D, D's files are added once, and D is put into the
    /// manifest's CyclicResources on its second visit. A dependency back to the root identifier
    /// instead adds a circular-dependency warning.
    /// </summary>
    private void AddDependentFiles(ArrayList fileList, Resource resource)
    {
      fileList.AddRange(resource.files);
      Resource innerResource;
      foreach (string resid in resource.dependencyIds)
      {
        if (!expandedDependencyIds.Contains(resid))
        {
          expandedDependencyIds.Add(resid);
          innerResource = GetResourceById(resid);
          AddDependentFiles(fileList, innerResource);
        }
        else if (this.identifier == resid)
        {
          ParserWarnings.Add(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ResourceCircularDependencyError), this.identifier, resource.Identifier));
        }
        else
        {
          if (!parentManifest.CyclicResources.Contains(resid))
          {
            parentManifest.CyclicResources.Add(resid);
          }
        }
      }
    }

    /// <summary>
    /// An unknown id yields an empty Resource, so expansion goes on while that dependency adds no
    /// files.
    /// </summary>
    private Resource GetResourceById(string id)
    {
      if (parentManifest.resources.ContainsKey(id))
      {
        return (Resource)parentManifest.resources[id];
      }
      else
      {
        Resource resource = new Resource();
        return resource;
      }
    }

    public string Href
    {
      get
      {
        return href;
      }
      set
      {
        href = value;
      }
    }


    public string Identifier
    {
      get
      {
        return identifier;
      }
      set
      {
        identifier = value;
      }
    }

    public ScormType ScormType
    {
      get
      {
        return scormType;
      }
      set
      {
        scormType = value;
      }
    }

    public bool PersistState
    {
      get
      {
        return persistState;
      }
      set
      {
        persistState = value;
      }
    }

    /// <summary>
    /// On the first read, the resource's own identifier is marked visited so that a dependency
    /// chain leading back to it counts as circular. The result holds this resource's files plus
    /// those of all its transitive dependencies, and can hold the same file twice if different
    /// resources list it.
    /// </summary>
    public ScormFile[] Files
    {
      get
      {
        if (expandedFileList != null)
        {
          // Each read builds a new array from the cached list.
          return expandedFileList.ToArray(typeof(ScormFile)) as ScormFile[];
        }
        else
        {
          ArrayList fileList = new ArrayList();
          this.expandedDependencyIds.Add(this.identifier);
          AddDependentFiles(fileList, this);
          this.expandedFileList = fileList;
          return fileList.ToArray(typeof(ScormFile)) as ScormFile[];
        }
      }
    }

    public ScormMetaData MetaData
    {
      get
      {
        return this.metaData;
      }
    }
  }

  [Serializable]
  public class ScormFile : ScormContentPlayerObject
  {
    /// <summary>
    /// Neither constructor sets these ids; they are set only through the properties.
    /// </summary>
    private string scormPackageId;
    private string scormObjectId;
    private string href;
    private ScormMetaData metaData = new ScormMetaData();

    public ScormFile()
    {
      this.href = String.Empty;
    }

    /// <summary>
    /// If href is missing it stays null here, whereas the parameterless constructor sets it to
    /// empty. Unlike the resource href, '+' is not escaped first, so UrlDecode turns a '+' into a
    /// space.
    /// </summary>
    public ScormFile(XmlElement elFile, string manifestFilePath, string xmlBase, string resourceIdentifier, string manifestUrlParameters)
    {
      if (elFile.HasAttribute("href"))
      {
        this.href = xmlBase + HttpUtility.UrlDecode(XmlFunctions.GetCollapsableStringAttribute(elFile, "href"));
      }
      else
      {
        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.FileElementMissingHrefError)));
      }

      if (Integration.Implementation.IsManifestMetaDataParsingLevelEnabled(MetaDataLevelValue.FILE))
      {
        if (XmlFunctions.GetImmediateChildrenByName(elFile, "metadata").Count > 0)
        {
          XmlElement elMetaData = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elFile, "metadata")[0];
          this.metaData = new ScormMetaData(elMetaData, manifestFilePath, manifestUrlParameters);
          // Warnings are labelled with both the owning resource's id and this file's href.
          Rollup(this.metaData, "Resource '" + resourceIdentifier + "'File '" + this.href + "'");
        }
      }
    }

    public override string ToString()
    {
      return Href;
    }

    public string Href
    {
      get
      {
        return href;
      }
      set
      {
        href = value;
      }
    }

    public ScormMetaData MetaData
    {
      get
      {
        return this.metaData;
      }
      set
      {
        this.metaData = value;
      }
    }

    public string ScormPackageId
    {
      get
      {
        return this.scormPackageId;
      }
      set
      {
        this.scormPackageId = value;
      }
    }

    public string ScormObjectId
    {
      get
      {
        return this.scormObjectId;
      }
      set
      {
        this.scormObjectId = value;
      }
    }
  }

  [Serializable]
  public class ScormLearningObject : LearningObject
  {
    public ScormLearningObject() : base()
    {
    }

    /// <summary>
    /// If identifierref names a submanifest, nearly every field comes from that submanifest's
    /// default organization, and only Visible and Prerequisites come from the item. Otherwise the
    /// fields come from the matched resource plus the item's own values. Child items are converted
    /// recursively in both cases.
    /// </summary>
    public ScormLearningObject(Item item, SortedList availableResources, SortedList availableSequencingCollections, SortedList availableManifests)
    {
      // This checks to see if it's pointing to a submanifest with metadata or not
      if (item.Identifierref.Length > 0 && availableManifests.ContainsKey(item.Identifierref))
      {
        Manifest subManifest = (Manifest)availableManifests[item.Identifierref];

        LearningObject defaultOrgSubmanifestLO = subManifest.DefaultOrganization;
        if (defaultOrgSubmanifestLO == null)
        {
          AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SubmanifestMissingDefaultOrgError), item.Identifierref));
        }
        else
        {
          Type = defaultOrgSubmanifestLO.Type;
          Title = defaultOrgSubmanifestLO.Title;
          ItemIdentifier = defaultOrgSubmanifestLO.ItemIdentifier;
          ExternalIdentifier = defaultOrgSubmanifestLO.ExternalIdentifier;
          ResourceIdentifier = defaultOrgSubmanifestLO.ResourceIdentifier;
          MetaData = defaultOrgSubmanifestLO.MetaData;
          CompletedByMeasure = defaultOrgSubmanifestLO.CompletedByMeasure;
          CompletionThreshold = defaultOrgSubmanifestLO.CompletionThreshold;
          CompletionProgressWeight = defaultOrgSubmanifestLO.CompletionProgressWeight;
          SequencingData = defaultOrgSubmanifestLO.SequencingData;
          // The organization's children become the starting list, and this item's own children are
          // appended below.
          Children = defaultOrgSubmanifestLO.Children;
          Visible = item.Visible;
          Prerequisites = item.Prerequisites;
        }
      }
      else
      {
        if (item.Identifierref.Length > 0)
        {
          if (availableResources.ContainsKey(item.Identifierref))
          {
            Resource resource = (Resource)availableResources[item.Identifierref];
            Type = resource.ScormType;
            Href = resource.Href;
            ResourceIdentifier = resource.Identifier;
            MetaData = resource.MetaData;
            Files = resource.Files;
            PersistState = resource.PersistState;
            SSPBuckets = resource.SSPBuckets;
          }
          else
          {
            // With no matching resource, the type, href and files keep their defaults, but the
            // item's own fields are still copied.
            AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SubmanifestDoesntExistError), item.Identifierref));
          }
        }
        else
        {
          // An item without identifierref is treated as an aggregation.
          Type = new ScormType(ScormTypeValue.AGGREGATION);
        }

        Title = item.Title;
        Parameters = item.Parameters;
        DataFromLms = item.DataFromLms;
        MasteryScore = item.MasteryScore;
        MaxTimeAllowed = item.MaxTimeAllowed;
        TimeLimitAction = item.TimeLimitAction;
        Prerequisites = item.Prerequisites;
        Visible = item.Visible;
        CompletedByMeasure = item.CompletedByMeasure;
        CompletionThreshold = item.CompletionThreshold;
        CompletionProgressWeight = item.CompletionProgressWeight;
        ItemIdentifier = item.Identifier;
        ExternalIdentifier = item.Identifier;
        // Item metadata takes precedence: it becomes MetaData, and the resource's metadata
        // instances are added to that same object.
        if (item.MetaData != null && item.MetaData.HasBeenInitialized)
        {
          MetaData overridenMetaData = MetaData;
          MetaData = item.MetaData;
          foreach (MetaDataInstance metadataInstance in overridenMetaData.AllMetaData)
          {
            MetaData.AddMetadataInstance(metadataInstance);
          }
        }

        SequencingData = item.SequencingData;
        SharedDataMaps = item.SharedDataMaps;
      }

      // Rollup the tracking Children and messages before adding the child to the colleciton
      ArrayList lsLearningObjects = new ArrayList(Children);
      foreach (Item child in item.Children)
      {
        ScormLearningObject childScormLo = new ScormLearningObject(child, availableResources, availableSequencingCollections, availableManifests);
        Rollup(childScormLo);
        lsLearningObjects.Add(childScormLo);
      }
      Children = (ScormLearningObject[])lsLearningObjects.ToArray(typeof(ScormLearningObject));

    }

    /// <summary>
    /// Builds a learning object from a single resource. Reading resource.Files here triggers the
    /// dependency expansion.
    /// </summary>
    public ScormLearningObject(Resource resource)
    {
      ResourceIdentifier = resource.Identifier;
      this.Type = resource.ScormType;
      this.Href = resource.Href;
      this.MetaData = resource.MetaData;

      this.Files = resource.Files;

      // The metadata title is used only when Title is empty and the metadata title is present and
      // non-empty.
      if ((this.Title.Length == 0) && (this.MetaData != null))
      {
        LangString titleLs = this.MetaData.Title;

        if (!titleLs.IsNull)
        {
          if (titleLs.Text.Length > 0)
          {
              this.Title = this.MetaData.Title.Text;
          }
        }
      }

    }
  }
}
