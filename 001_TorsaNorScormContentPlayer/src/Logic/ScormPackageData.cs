using System.Collections;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Holds the structural data of one course package: learning objects, sequencing data, shared
    /// data maps, bucket definitions, metadata and files.
    /// </summary>
    public class ScormPackageData
    {

	#region Properties
	private Package scormPackage;
    /// <summary>
    /// This is the instance of Package that contains all of the data in a single package.
    /// </summary>
    public Package ScormPackage
    {
        get { return scormPackage; }
        set { scormPackage = value; }
    }

	private LearningObject[] scormObject;
    /// <summary>
    /// For defining programmatically the learning objects of a package
    /// </summary>
    /// <value>The scorm object.</value>
    public LearningObject[] ScormObject
    {
        get { return scormObject; }
        // Each assignment adds to loMap and never clears it, so setting this twice with the same
        // DatabaseIdentifier makes Hashtable.Add throw a duplicate key exception. Assigning null
        // throws as well, in the foreach loop.
        set {
            scormObject = value;
            foreach(LearningObject lo_cur in value) {
                loMap.Add(lo_cur.DatabaseIdentifier, lo_cur);
            }
        }
    }

    private Hashtable loMap = new Hashtable();
    /// <summary>
    /// Returns null for an id that is not present, because the Hashtable indexer gives null and the
    /// as cast keeps it null.
    /// </summary>
    public LearningObject GetLearningObjectByScormObjectId(string id) {
        return loMap[id] as LearningObject;
    }

	private SequencingData[] scormObjectSeqData;
    /// <summary>
    /// An array of SequencingData items is used for defining schema sequencing data
    /// </summary>
    public SequencingData[] ScormObjectSeqData
    {
        get { return scormObjectSeqData; }
        set { scormObjectSeqData = value; }
    }
	private SequencingRule[] scormObjectSeqRule;
    /// <summary>
    /// An array of SequencingRule items is used for defining sequencing rules.
    /// </summary>
    public SequencingRule[] ScormObjectSeqRule
    {
        get { return scormObjectSeqRule; }
        set { scormObjectSeqRule = value; }
    }
	private SequencingRuleCondition[] scormObjectSeqRuleCond;
    /// <summary>
    /// An array of SequencingRuleCondition items is used for defining sequencing rule conditions.
    /// </summary>
    public SequencingRuleCondition[] ScormObjectSeqRuleCond
    {
        get { return scormObjectSeqRuleCond; }
        set { scormObjectSeqRuleCond = value; }
    }
	private SequencingObjective[] scormObjectSeqObjective;
    /// <summary>
    /// An array of SequencingObjective items is used for defining sequencing objectives.
    /// </summary>
    public SequencingObjective[] ScormObjectSeqObjective
    {
        get { return scormObjectSeqObjective; }
        set { scormObjectSeqObjective = value; }
    }
	private SequencingObjectiveMap[] scormObjectSeqObjectiveMap;
    /// <summary>
    /// An array of objective maps is used to define the mapping between an objective defined for a SCO and an
    /// objective defined as part of sequencing information.
    /// </summary>
    public SequencingObjectiveMap[] ScormObjectSeqObjectiveMap
    {
        get { return scormObjectSeqObjectiveMap; }
        set { scormObjectSeqObjectiveMap = value; }
    }
    private SharedDataMap[] sharedDataMap;
    /// <summary>
    /// An array of Shared Data Map items is used to define the mapping between an Activity Data Item and a Global Data Item.
    /// </summary>
    public SharedDataMap[] ScormObjectSharedDataMap
    {
        get { return sharedDataMap; }
        set { sharedDataMap = value; }
    }
    private SequencingRollupRule[] scormObjectSeqRollupRule;
    /// <summary>
    /// An array of SequencingRollupRule items is used for defining sequencing rollup rules.
    /// </summary>
    public SequencingRollupRule[] ScormObjectSeqRollupRule
    {
        get { return scormObjectSeqRollupRule; }
        set { scormObjectSeqRollupRule = value; }
    }
    private SequencingRollupRuleCondition[] scormObjectSeqRollupRuleCond;
    /// <summary>
    /// An array of SequencingRollupRuleCondition items is used for defining sequencing rollup rule conditions.
    /// </summary>
    public SequencingRollupRuleCondition[] ScormObjectSeqRollupRuleCond
    {
        get { return scormObjectSeqRollupRuleCond; }
        set { scormObjectSeqRollupRuleCond = value; }
    }
    private SSPBucketDefinition[] scormObjectSSPBucket;
    /// <summary>
    /// An array of SSPBucketDefinition items is used for defining shared state persistence buckets.
    /// </summary>
    public SSPBucketDefinition[] ScormObjectSSPBucket
    {
        get { return scormObjectSSPBucket; }
        set { scormObjectSSPBucket = value; }
    }
    
    private MetaDataInstance[] scormMetadata;
	public MetaDataInstance[] ScormMetadata
	{
		get	{ return scormMetadata; }
		set	{ scormMetadata = value; }
	}

    private ScormFile[] scormFiles;
    public ScormFile[] ScormFiles
    {
        get { return scormFiles; }
        set { scormFiles = value; }
    }
	
	#endregion

    }
}
