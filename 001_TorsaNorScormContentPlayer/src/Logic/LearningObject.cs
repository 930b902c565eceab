/*
 * Holds one node of a course tree, reads it from an XML element and writes it back out in several
 * formats. The XML constructor reads attributes and then recurses into learningObjectChildren.
 * ToXmlElement writes the same attribute and element names back, so the two must change together.
 * Recursive methods walk the public Children array in pre-order to count units, build AICC text
 * lines, add SCORM 1.1 blocks and resources to an XmlDocument the caller passes in, build
 * organization items with SCORM 2004 sequencing, and produce a script constructor call.
 * Double.MinValue marks an unset mastery score or completion threshold.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic {
    /// <summary>
    /// Structure based upon the LearningObject table in the database, an instance
    /// of the class is stored in every entry into any of these tables for
    /// future reference.  Enough information is contained in an instance
    /// of this structure to perform all other specific queries or table mods
    /// that will be used.
    /// </summary>
    [Serializable,
    XmlInclude( typeof( ScormLearningObject ) ),
    XmlInclude( typeof( Scorm11LearningObject ) ),
    XmlInclude( typeof( AiccLearningObject ) )]
    public class LearningObject : ScormContentPlayerObject {


        // 
        // ACCESSSOR METHODS
        //
        public string Title {
            get {
                return title;
            }
            set {
                title = value;
            }
        }  // end title accessor

        public string Href {
            get {
                return ( href );
            }
            set {
                href = value;
            }
        }  // end href accessor

        public string Parameters {
            get {
                return ( parameters );
            }
            set {
                parameters = value;
            }
        }  // end parameters accessor

        public string DataFromLms {
            get {
                return ( dataFromLms );
            }
            set {
                dataFromLms = value;
            }
        }  // end dataFromLms accessor

        /// <summary>
        /// Double.MinValue means no mastery score was given. GetNormalizedScore, ToXmlElement and
        /// ToAiccAuLine each test for that value before using the score. On SCORM 1.2 and AICC the
        /// stored number is treated as a 0 to 100 score, which GetNormalizedScore divides by 100.
        /// </summary>
        public double MasteryScore {
            get {
                return ( masteryScore );
            }
            set {
                masteryScore = value;
            }
        }  // end masteryScore accessor

        /// <summary>
        /// ToXmlElement and ToJavaScriptObject write this with ToIso8601String, and the XML
        /// constructor reads it back through the ScormTimeSpan string constructor. ToAiccAuLine
        /// uses ToCmiString instead and trims it to a clock-style length.
        /// </summary>
        public ScormTimeSpan MaxTimeAllowed {
            get {
                return ( maxTimeAllowed );
            }
            set {
                maxTimeAllowed = value;
            }
        }  // end maxTimeAllowed accessor

        public TimeLimitAction TimeLimitAction {
            get {
                return ( this.timeLimitAction );
            }
            set {
                this.timeLimitAction = value;
            }
        } // end timeLimitAction accessor

        public String Prerequisites {
            get {
                return ( prerequisites );
            }
            set {
                prerequisites = value;
            }
        }  // end PreReq accessor

        /// <summary>
        /// ToOrganizationXmlElement writes an isvisible attribute only when this is false.
        /// ToXmlElement always writes it, as "1" or "0".
        /// </summary>
        public bool Visible {
            get {
                return ( visible );
            }
            set {
                visible = value;
            }
        }  // end visible accessor


        public bool CompletedByMeasure {
            get {
                return completedByMeasure;
            }
            set {
                completedByMeasure = value;
            }
        }

        /// <summary>
        /// Like MasteryScore, Double.MinValue means unset. ToXmlElement leaves the attribute out in
        /// that case. ToOrganizationXmlElement writes a completionThreshold element only for values
        /// from -10000 to 10000, which excludes the sentinel.
        /// </summary>
        public double CompletionThreshold {
            get {
                return completionThreshold;
            }
            set {
                completionThreshold = value;
            }
        }

        /// <summary>
        /// Starts at 1.0 and stays there if the XML has no completionProgressWeight attribute.
        /// ToXmlElement always writes it, with invariant formatting.
        /// </summary>
        public double CompletionProgressWeight {
            get {
                return completionProgressWeight;
            }
            set {
                completionProgressWeight = value;
            }
        }

        public bool PersistState {
            get {
                return persistState;
            }
            set {
                persistState = value;
            }
        } // end Persist State accessor

        /// <summary>
        /// Used as the block id in SCORM 1.1 output, the organization or item identifier, the first
        /// AICC field in .au, .des and .cst lines, and the suffix added to each persist failure
        /// message.
        /// </summary>
        public string ItemIdentifier {
            get {
                return ( itemIdentifier );
            }
            set {
                itemIdentifier = value;
            }
        }  // end ItemIdentifier accessor

        /// <summary>
        /// Links organization items to resources. Leaf items get it as identifierref,
        /// InjectResourceXmlElements uses it as the resource identifier, and SCORM 1.1 blocks use
        /// it as the sco id. All three places must agree for the outputs to match up.
        /// </summary>
        public string ResourceIdentifier {
            get {
                return ( resourceIdentifier );
            }
            set {
                resourceIdentifier = value;
            }
        }  // end ResourceIdentifier accessor

        public string ExternalIdentifier {
            get {
                return externalIdentifier;
            }
            set {
                externalIdentifier = value;
            }
        }  // end ExternalIdentifier accessor

        public string DatabaseIdentifier {
            get {
                return databaseIdentifier;
            }
            set {
                databaseIdentifier = value;
            }
        } //end DatabaseIdentifier

        public ScormFile[] Files {
            get {
                // While wasLoadedFromDatabase is true, every read replaces the stored array with
                // an empty one. Files assigned before or after loading are then not seen by
                // ToXmlElement or InjectResourceXmlElements. A null field is also replaced, so
                // callers can enumerate the result without a null check.
                if ( wasLoadedFromDatabase || fileList == null ) {
                    fileList = new ScormFile[0];
                }

                return ( fileList );
            }
            set {
                // Null is turned into an empty array so later foreach loops over Files do not need
                // a null check.
                if ( value == null ) {
                    fileList = new ScormFile[0];
                } else {
                    fileList = value;
                }
            }
        }  // end files accessor

        public MetaData MetaData {
            get {
                return ( metaData );
            }
            set {
                metaData = value;
            }
        } 

        /// <summary>
        /// Unlike Files, this setter stores null as given. AddSharedDataMap and ToXmlElement both
        /// enumerate the array, so a null here makes them fail.
        /// </summary>
        public SharedDataMap[] SharedDataMaps {
            get {
                return ( sharedDataMaps );
            }
            set {
                sharedDataMaps = value;
            }
        }  // end SharedDataMaps accessor

        // 
        // CLASS CONSTRUCTORS
        // 
        /// <summary>
        /// empty constructor
        /// </summary>
        public LearningObject() {
        }
        // end empty constructor

        // constructor that takes a manifest xml element
        public LearningObject( XmlElement elLearningObject, ExternalConfiguration externalConfig ) {
            // A null element leaves every field at its initializer value. The node is then
            // untitled, of UNKNOWN type, with no children and with empty sequencing data built by
            // the SequencingData default constructor.
            if ( elLearningObject != null ) {

                //
                // Get all appropriate attributes
                //
                if ( elLearningObject.HasAttribute( "title" ) )
                    Title = elLearningObject.GetAttribute( "title" );
                if ( elLearningObject.HasAttribute( "href" ) )
                    Href = elLearningObject.GetAttribute( "href" );
                if ( elLearningObject.HasAttribute( "parameters" ) )
                    Parameters = elLearningObject.GetAttribute( "parameters" );
                if ( elLearningObject.HasAttribute( "dataFromLms" ) )
                    DataFromLms = elLearningObject.GetAttribute( "dataFromLms" );
                // NumberStyles.Any with a new NumberFormatInfo uses culture-independent symbols,
                // so "85.5" parses the same on every machine. It accepts signs, thousands
                // separators, exponents and surrounding white space. Text that does not parse
                // throws FormatException out of the constructor.
                if ( elLearningObject.HasAttribute( "masteryScore" ) ) {
                    MasteryScore = Double.Parse( elLearningObject.GetAttribute( "masteryScore" ),
                                                 System.Globalization.NumberStyles.Any,
                                                 new System.Globalization.NumberFormatInfo() );
                } else {
                    // Sets the unset sentinel explicitly, matching the field initializer, so a
                    // missing attribute and a null element give the same MasteryScore.
                    MasteryScore = Double.MinValue;
                }
                // The second constructor argument is passed as true. ToXmlElement writes this
                // attribute with ToIso8601String, so both sides work with the ISO 8601 text form.
                if ( elLearningObject.HasAttribute( "maxTimeAllowed" ) )
                    MaxTimeAllowed =
                        new ScormTimeSpan( elLearningObject.GetAttribute( "maxTimeAllowed" ), true );
                // The attribute holds the numeric value of the time limit action. ToXmlElement
                // writes it with ToString("D"), so it round-trips. Non-numeric text throws
                // FormatException from Int32.Parse.
                if ( elLearningObject.HasAttribute( "timeLimitAction" ) )
                    this.TimeLimitAction =
                        new TimeLimitAction( Int32.Parse( elLearningObject.GetAttribute( "timeLimitAction" ) ) );
                if ( elLearningObject.HasAttribute( "prerequisites" ) )
                    Prerequisites = elLearningObject.GetAttribute( "prerequisites" );
                // ToXmlElement writes the three boolean attributes as "1" or "0". Whatever else
                // they hold is left to CommonFunctions.ConvertStringToBoolean.
                if ( elLearningObject.HasAttribute( "visible" ) )
                    Visible =
                        CommonFunctions.ConvertStringToBoolean( elLearningObject.GetAttribute( "visible" ) );
                if ( elLearningObject.HasAttribute( "completedByMeasure" ) )
                    CompletedByMeasure =
                        CommonFunctions.ConvertStringToBoolean( elLearningObject.GetAttribute( "completedByMeasure" ) );
                if ( elLearningObject.HasAttribute( "completionThreshold" ) ) {
                    CompletionThreshold =
                        Double.Parse( elLearningObject.GetAttribute( "completionThreshold" ),
                                      System.Globalization.NumberStyles.Any,
                                      new System.Globalization.NumberFormatInfo() );
                } else {
                    CompletionThreshold = Double.MinValue;
                }
                // Unlike mastery score and completion threshold, no sentinel is set when this
                // attribute is missing, so the weight stays at its initial 1.0.
                if ( elLearningObject.HasAttribute( "completionProgressWeight" ) ) {
                    CompletionProgressWeight =
                        Double.Parse( elLearningObject.GetAttribute( "completionProgressWeight" ),
                                      System.Globalization.NumberStyles.Any,
                                      new System.Globalization.NumberFormatInfo() );
                }
                if ( elLearningObject.HasAttribute( "persistState" ) )
                    PersistState =
                        CommonFunctions.ConvertStringToBoolean( elLearningObject.GetAttribute( "persistState" ) );
                if ( elLearningObject.HasAttribute( "itemIdentifier" ) )
                    ItemIdentifier = elLearningObject.GetAttribute( "itemIdentifier" );
                if ( elLearningObject.HasAttribute( "resourceIdentifier" ) )
                    ResourceIdentifier = elLearningObject.GetAttribute( "resourceIdentifier" );
                if ( elLearningObject.HasAttribute( "externalIdentifier" ) )
                    ExternalIdentifier = elLearningObject.GetAttribute( "externalIdentifier" );
                if ( elLearningObject.HasAttribute( "databaseIdentifier" ) )
                    DatabaseIdentifier = elLearningObject.GetAttribute( "databaseIdentifier" );

                // Type is stored numerically, and ToXmlElement writes it with ToString("D").
                // Without this attribute the node stays UNKNOWN, which excludes it from the AU and
                // block counts, the .des lines and resource injection.
                if ( elLearningObject.HasAttribute( "type" ) )
                    Type = new ScormType( Int32.Parse( elLearningObject.GetAttribute( "type" ) ) );

                //
                // now that the attributes have been extracted, it is time to begin constructing
                // all of the LearningObject array children and any other complexly-typed children
                //

                //
                // Get all LearningObject children
                //
                XmlElement elLearningObjectChildren =
                    XmlFunctions.GetImmediateChildByName( elLearningObject, "learningObjectChildren" );
                // Each nested learningObject is built by this same constructor, so a whole subtree
                // is read depth-first. The same configuration is passed down to every level. Only
                // immediate children of learningObjectChildren are taken; learningObject elements
                // deeper in the XML are reached only through their own parent.
                if ( elLearningObjectChildren != null ) {
                    ArrayList alLearningObjectChildren = new ArrayList();
                    foreach (
                        XmlElement elLearningObjectChild in
                            XmlFunctions.GetImmediateChildrenByName( elLearningObjectChildren, "learningObject" ) ) {
                        LearningObject loLearningObjectChild =
                            new LearningObject( elLearningObjectChild, externalConfig );
                        alLearningObjectChildren.Add( loLearningObjectChild );
                    }
                    Children = (LearningObject[]) alLearningObjectChildren.ToArray( typeof ( LearningObject ) );
                }


                //
                // Populate sequencing children
                //
                XmlElement elSequencing = XmlFunctions.GetImmediateChildByName( elLearningObject, "sequencing" );
                XmlElement elPresentation = XmlFunctions.GetImmediateChildByName( elLearningObject, "presentation" );
                // Called whether or not the sequencing and presentation elements exist. Either
                // argument may be null here, and SequencingData is always replaced.
                SequencingData = new SequencingData( elSequencing, elPresentation );


                //
                // Populate files
                //
                XmlElement elFileList = XmlFunctions.GetImmediateChildByName( elLearningObject, "fileList" );
                // Only the inner text of each file element is kept, as the file's Href. The array
                // then goes through the Files setter, and ToXmlElement writes these file elements
                // back in the same shape.
                if ( elFileList != null ) {
                    ArrayList alFileList = new ArrayList();
                    foreach (
                        XmlElement elFile in
                            XmlFunctions.GetImmediateChildrenByName( elFileList, "file" ) ) {
                        ScormFile sfFile = new ScormFile();
                        sfFile.Href = elFile.InnerText;
                        alFileList.Add( sfFile );
                    }
                    Files = alFileList.ToArray( typeof ( ScormFile ) ) as ScormFile[];
                }


                //
                // Do SSP Bucket Definitions
                //
                XmlElement elSspBuckets = XmlFunctions.GetImmediateChildByName( elLearningObject,
                                                                                "SSPBucketDefinitions" );
                // Each bucket element becomes one SSPBucketDefinition, in document order,
                // replacing the empty default array. ToXmlElement writes them back as bucket
                // elements under an SSPBucketDefinitions element.
                if ( elSspBuckets != null ) {
                    ArrayList alSspBuckets = new ArrayList();

                    foreach (
                        XmlElement elSspBucket in
                            XmlFunctions.GetImmediateChildrenByName( elSspBuckets, "bucket" ) ) {
                        SSPBucketDefinition sspBucket = new SSPBucketDefinition( elSspBucket );
                        alSspBuckets.Add( sspBucket );
                    }


                    SSPBuckets = (SSPBucketDefinition[]) (alSspBuckets.ToArray( typeof ( SSPBucketDefinition ) ));
                }


                //
                // Get Metadata
                //
                this.MetaData = new MetaData();

                //
                // Get all shared data maps
                //
                XmlElement elSharedData = XmlFunctions.GetImmediateChildByName(
                    elLearningObject, "data" );
				
                // Maps are added one at a time through AddSharedDataMap. That relies on
                // sharedDataMaps still holding its empty initial array at this point, because the
                // method copies it.
                if( elSharedData != null ) 
                {
                    ArrayList alSharedDataMaps =
                        XmlFunctions.GetImmediateChildrenByName( elSharedData, "map" );
                    foreach ( XmlNode elSharedDataMap in alSharedDataMaps ) {
                        // Only element nodes become SharedDataMap instances; any other node in the
                        // list is skipped.
                        if ( elSharedDataMap.NodeType == XmlNodeType.Element ) {
                            AddSharedDataMap(
                                new SharedDataMap( (XmlElement) elSharedDataMap ) );
                        }
                    }
                }
            } // end defined XMl element
        }  // end constructor for manifest xml element



        /// <summary>
        /// calculates and returns the number of LO's that are an ASSET or a SCO
        /// </summary>
        /// <returns>Count of the number of AU's that exist in this learning object branch</returns>
        public int GetScoAndAssetCount() {
            // Counts descendants only. This node's own type is not counted, which makes the result
            // differ from CalcNumAus.
            return ( GetScoAndAssetCount( this ) );
        } // end GetScoAndAssetCount



        /// <summary>
        /// A child of type SCO or ASSET adds 1, and its own children are not visited. A child of
        /// type AGGREGATION is searched recursively. Children of any other type, and their
        /// subtrees, are skipped. Example: children SCO, AGGREGATION with two ASSETs, and UNKNOWN
        /// with one SCO give 1 + 2 = 3.
        /// </summary>
        private static int GetScoAndAssetCount( LearningObject lo ) {
            int numAus = 0;

            foreach ( LearningObject childLo in lo.Children ) {
                if ( childLo.Type.Value == ScormTypeValue.ASSET ||
                    childLo.Type.Value == ScormTypeValue.SCO ) {
                    numAus += 1;
                } else if ( childLo.Type.Value == ScormTypeValue.AGGREGATION ) {
                    numAus += GetScoAndAssetCount( childLo );
                }
            }

            return ( numAus );
        } // end GetScoAndAssetCount



        /// <summary>
        /// retrieve the normalized score for this Learning Object
        /// SCORM2004: use sequencing's primary objective's min normalized measure or if not available use mastery score
        /// SCORM12 and AICC: use mastery score 
        /// </summary>
        /// <returns>Normalzed score (ie. between 1 and 0) or (if not found) MinValue</returns>
		public double GetNormalizedScore( LearningStandard learningStandard )
		{
			// SCORM 2004 takes the primary objective's minimum normalized measure only when
			// satisfiedByMeasure is set and the measure is not the sentinel. For example, 0.6 is
			// returned even if MasteryScore is 80. Otherwise the mastery score is used.
			double retval = double.MinValue;
			if( learningStandard.IsScorm2004() && SequencingData.PrimaryObjective != null &&
				SequencingData.PrimaryObjective.SatisfiedByMeasure && SequencingData.PrimaryObjective.MinNormalizedMeasure != double.MinValue )
			{
				retval = SequencingData.PrimaryObjective.MinNormalizedMeasure;
			}

			// Reached for every standard when no objective measure was taken. For SCORM 2004 the
			// mastery score is returned unchanged. For example, 0.8 stays 0.8. When neither value
			// is set, the result is Double.MinValue.
			if( retval == double.MinValue && MasteryScore != double.MinValue )
			{
				retval = MasteryScore;

				//For SCORM 1.2 and AICC, normalize the scores to the 0 to 1 range
				if( learningStandard.IsScorm12() || learningStandard.IsAICC() )
				{
					// SCORM 1.2 and AICC mastery scores are on a 0 to 100 scale. For example, 75
					// becomes 0.75 here.
					retval = retval / 100;
				}
			}
			return retval;
		}


        /// <summary>
        /// Builds a script expression that calls the LearningObject constructor with arguments in a
        /// fixed order. Adding, removing or reordering an argument changes what each later position
        /// means to the script-side constructor. Child objects are written through
        /// WriteCollectionAsArray, which recurses into this method for each child.
        /// </summary>
        override public string ToJavaScriptObject( string tabPrefix ) {
            StringBuilder loBuilder = new StringBuilder();

            loBuilder.Append( "new LearningObject (\r\n" );
            // Each nesting level adds one tab. Children, SSP buckets and shared data maps get the
            // deeper prefix, so the output indents by tree depth.
            tabPrefix = tabPrefix + "\t";

            loBuilder.Append( tabPrefix + JavaScript.Write( title ) + ", \r\n" );
            loBuilder.Append( tabPrefix + JavaScript.Write( href ) + ", \r\n" );
            loBuilder.Append( tabPrefix + JavaScript.Write( parameters ) + ", \r\n" );
            loBuilder.Append( tabPrefix + JavaScript.Write( dataFromLms ) + ", \r\n" );
            loBuilder.Append( tabPrefix + JavaScript.Write( masteryScore ) + ", \r\n" );
            // Unset values are written as they are, without translation. Double.MinValue scores
            // and thresholds reach the script unchanged. Time span and enum-like fields are passed
            // through their ToIso8601String or ToString text.
            loBuilder.Append( tabPrefix + JavaScript.Write( maxTimeAllowed.ToIso8601String() ) + ", \r\n" );
            loBuilder.Append( tabPrefix + JavaScript.Write( timeLimitAction.ToString() ) + ", \r\n" );
            loBuilder.Append( tabPrefix + JavaScript.Write( prerequisites ) + ", \r\n" );
            loBuilder.Append( tabPrefix + JavaScript.Write( visible ) + ", \r\n" );
            loBuilder.Append( tabPrefix + JavaScript.Write( completedByMeasure ) + ", \r\n" );
            loBuilder.Append( tabPrefix + JavaScript.Write( completionThreshold ) + ", \r\n" );
            loBuilder.Append( tabPrefix + JavaScript.Write( completionProgressWeight ) + ", \r\n" );
            loBuilder.Append( tabPrefix + JavaScript.Write( persistState ) + ", \r\n" );
            loBuilder.Append( tabPrefix + JavaScript.Write( itemIdentifier ) + ", \r\n" );
            loBuilder.Append( tabPrefix + JavaScript.Write( resourceIdentifier ) + ", \r\n" );
            loBuilder.Append( tabPrefix + JavaScript.Write( externalIdentifier ) + ", \r\n" );
            loBuilder.Append( tabPrefix + JavaScript.Write( databaseIdentifier ) + ", \r\n" );
            loBuilder.Append( tabPrefix + JavaScript.Write( Type.ToString() ) + ", \r\n" );
            // The collection helpers get the prefix as an argument instead of having it prepended
            // here. How those lines are indented is decided by JavaScript.WriteCollectionAsArray.
            loBuilder.Append( JavaScript.WriteCollectionAsArray( SSPBuckets , tabPrefix) + ", \r\n" );
            loBuilder.Append( tabPrefix + SequencingData.ToJavaScriptObject( tabPrefix ) + ", \r\n" );
            loBuilder.Append( JavaScript.WriteCollectionAsArray( SharedDataMaps,tabPrefix ) + ", \r\n" );
            loBuilder.Append(JavaScript.WriteCollectionAsArray(Children, tabPrefix) + "\r\n");
            loBuilder.Append( tabPrefix + ")" );

            return ( loBuilder.ToString() );
        }

        /// <summary>
        /// add a child to this object
        /// </summary>
        /// <param name="child"></param>
        public void AddChild( LearningObject child ) {
            // Builds a new array one element longer, so each add copies the whole array. The new
            // child goes last, which matters because many outputs follow Children order. The
            // ArrayList copy constructor throws ArgumentNullException if Children has been set to
            // null.
            ArrayList temp = new ArrayList( Children );
            temp.Add( child );
            Children = temp.ToArray( typeof ( LearningObject ) ) as LearningObject[];
        }  // end AddChild



        /// <summary>
        /// Writes every field that the XML constructor reads, with the same attribute and element
        /// names, so a document written here can be passed back to that constructor. The
        /// learningObjectChildren, fileList, SSPBucketDefinitions and data elements are always
        /// appended, even when empty.
        /// </summary>
        public XmlElement ToXmlElement( XmlDocument doc ) {
            XmlElement elLearningObject = doc.CreateElement( "learningObject" );

            //
            // set all attributes
            //
            elLearningObject.SetAttribute( "title", Title );
            elLearningObject.SetAttribute( "href", Href );
            elLearningObject.SetAttribute( "parameters", Parameters );
            elLearningObject.SetAttribute( "dataFromLms", DataFromLms );
            // The attribute is left out when the score is the sentinel. The constructor then sets
            // Double.MinValue again, so an unset score round-trips as unset.
            if ( MasteryScore != Double.MinValue ) {
                // Written with invariant formatting, matching how the constructor parses it.
                elLearningObject.SetAttribute( "masteryScore", MasteryScore.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
            }
            elLearningObject.SetAttribute( "maxTimeAllowed", MaxTimeAllowed.ToIso8601String() );
            // Format "D" writes the decimal value of the enum, for example 2 rather than a name,
            // which is what the constructor's Int32.Parse expects.
            elLearningObject.SetAttribute( "timeLimitAction", TimeLimitAction.Value.ToString( "D" ) );
            elLearningObject.SetAttribute( "prerequisites", Prerequisites );
            // Booleans are written as "1" or "0" for the constructor to pass back to
            // CommonFunctions.ConvertStringToBoolean.
            elLearningObject.SetAttribute( "visible", Visible ? "1" : "0" );
            elLearningObject.SetAttribute( "completedByMeasure", CompletedByMeasure ? "1" : "0" );
            if ( CompletionThreshold != Double.MinValue ) {
                elLearningObject.SetAttribute( "completionThreshold", CompletionThreshold.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
            }
            // Always written, even at the default 1.0. Invariant formatting keeps the decimal
            // point a period, which the constructor's NumberFormatInfo-based parse accepts.
            elLearningObject.SetAttribute( "completionProgressWeight", CompletionProgressWeight.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
            elLearningObject.SetAttribute( "persistState", PersistState ? "1" : "0" );
            elLearningObject.SetAttribute( "itemIdentifier", ItemIdentifier );
            elLearningObject.SetAttribute( "resourceIdentifier", ResourceIdentifier );
            elLearningObject.SetAttribute( "externalIdentifier", ExternalIdentifier );
            elLearningObject.SetAttribute( "databaseIdentifier", DatabaseIdentifier );
            elLearningObject.SetAttribute( "type", Type.Value.ToString( "D" ) );

            //
            // now append all elements
            //
            XmlElement elLearningObjectChildren = doc.CreateElement( "learningObjectChildren" );
            // Each child writes its own subtree into the same document, so the XML nesting mirrors
            // the Children tree in order.
            foreach ( LearningObject loLearningObjectChild in Children ) {
                elLearningObjectChildren.AppendChild(
                    loLearningObjectChild.ToXmlElement(
                        doc ) );
            }
            elLearningObject.AppendChild( elLearningObjectChildren );


            //
            // Sequencing attributes
            //

            elLearningObject.AppendChild( SequencingData.ToXmlElement( doc ) );
            // Sequencing and presentation go out as two separate sibling elements. The constructor
            // reads them back as the "sequencing" and "presentation" children and hands both to
            // the SequencingData constructor.
            elLearningObject.AppendChild( SequencingData.PresentationToXmlElement( doc ) );


            //
            // Files
            //
            XmlElement elFileList = doc.CreateElement( "fileList" );
            // Goes through the Files getter. While wasLoadedFromDatabase is true, that getter
            // empties the list first and no file elements are written. Files with an empty Href
            // are skipped.
            foreach ( ScormFile loFile in Files ) {
                if ( loFile.Href != "" ) {
                    XmlElement elFile = doc.CreateElement( "file" );
                    elFile.AppendChild( doc.CreateTextNode( loFile.Href ) );
                    elFileList.AppendChild( elFile );
                } // end if href is valid
            } // end foreach loFile
            elLearningObject.AppendChild( elFileList );


            //
            // SSP Buckets
            //
            XmlElement elSspBuckets = doc.CreateElement( "SSPBucketDefinitions" );
            foreach ( SSPBucketDefinition loSspBucket in SSPBuckets ) {
                elSspBuckets.AppendChild( loSspBucket.ToXmlElement( "bucket", "imssp", doc ) );
            }
            elLearningObject.AppendChild( elSspBuckets );


            //
            // Shared Data Maps
            //
            XmlElement elSharedData = doc.CreateElement( "data", "adlcp" );
            // Reads the field directly rather than the property. If it has been set to null, this
            // loop throws NullReferenceException.
            foreach ( SharedDataMap loSharedDataMap in this.sharedDataMaps ) {
                XmlElement elSharedDataMap = loSharedDataMap.ToXmlElement( doc );
                elSharedData.AppendChild( elSharedDataMap );
            }
            elLearningObject.AppendChild( elSharedData );

            return ( elLearningObject );
        }  // end as xml element



        /// <summary>
        /// return the maximum number of children, starting at the root, and ending with any leaf node
        /// </summary>
        public int CalcMaxCstChildren() {
            // Returns the largest number of direct children held by any single node in the
            // subtree, not the tree depth. Example: a root with 2 children, one of which has 5
            // children, gives 5. The result fits the width the .cst lines need, one field for the
            // parent plus one per child.
            int max = Children.Length;

            foreach ( LearningObject childLo in Children ) {
                int childMax = childLo.CalcMaxCstChildren();
                if ( childMax > max ) {
                    max = childMax;
                }
            }

            return ( max );
        }//end CalcMaxCstChildren



        /// <summary>
        /// count the total number of ASSET or SCO and return the value
        /// </summary>
        public int CalcNumAus() {
            // Counts this node as well as all descendants of any type. An SCO under an UNKNOWN or
            // SCO node is still counted here, although GetScoAndAssetCount would skip it.
            int numAus = Type.Value == ScormTypeValue.ASSET || Type.Value == ScormTypeValue.SCO ? 1 : 0;

            foreach ( LearningObject childLo in Children ) {
                numAus += childLo.CalcNumAus();
            }

            return ( numAus );
        }//end CalcNumAus



        /// <summary>
        /// count the number of AGGREGATIONs and return the value
        /// </summary>
        public int CalcNumBlocks() {
            // Counts this node and every AGGREGATION below it, visiting all children whatever
            // their type.
            int numBlocks = Type.Value == ScormTypeValue.AGGREGATION ? 1 : 0;

            foreach ( LearningObject childLo in Children ) {
                numBlocks += childLo.CalcNumBlocks();
            }

            return ( numBlocks );
        }//end CalcNumBlocks



        /// <summary>
        /// create the relevant information in an au row, and return as a single line of text
        /// </summary>
        public string ToAiccAuLine() {
            // Produces one quoted, comma-separated AU record for an ASSET or SCO node, preceded by
            // a line break so records can be joined together. Other types return an empty string.
            // Children are not visited here.
            string auLine = "";

            if ( Type.Value == ScormTypeValue.ASSET || Type.Value == ScormTypeValue.SCO ) {
                auLine = "\r\n";

                //My item ID
                auLine = auLine + "\"" + ItemIdentifier + "\",";

                //Does not apply
                auLine = auLine + "\"" + string.Empty + "\",";

                //Does not apply
                auLine = auLine + "\"" + string.Empty + "\",";

                //Length
                string strMaxTimeAllowed = MaxTimeAllowed.ToCmiString();
                try {
                    // Keeps the text from two characters before the first colon up to, but not
                    // including, the first period. A value shaped like "0001:30:00.00" becomes
                    // "01:30:00": the colon is at index 4, so the start is 2, and the length is 10
                    // - 2 = 8.
                    if ( strMaxTimeAllowed.IndexOf( '.' ) > 0 ) {
                        strMaxTimeAllowed =
                            strMaxTimeAllowed.Substring( strMaxTimeAllowed.IndexOf( ':' ) - 2,
                                                         strMaxTimeAllowed.IndexOf( '.' ) -
                                                         (
                                                             strMaxTimeAllowed.IndexOf( ':' ) - 2
                                                             ) );
                    } else {
                        // With no period, everything from two characters before the first colon is
                        // kept. If there is no colon, or it sits at index 0 or 1, the start index
                        // is negative. Substring then throws, and the catch restores the full CMI
                        // string.
                        strMaxTimeAllowed = strMaxTimeAllowed.Substring( strMaxTimeAllowed.IndexOf( ':' ) - 2 );
                    }
                } catch {
                    //Do nothing, just use strMaxTimeAllowed as is.
                    strMaxTimeAllowed = MaxTimeAllowed.ToCmiString();
                }
                auLine = auLine + "\"" + strMaxTimeAllowed + "\",";

                // Each time limit action becomes a pair of letters, exit or continue and message
                // or no message. Undefined and any other value fall to the default "C,N".
                switch ( TimeLimitAction.Value ) {
                    case ( TimeLimitActionValue.ExitMessage ):
                        auLine = auLine + "\"E,M\",";
                        break;
                    case ( TimeLimitActionValue.ContinueMessage ):
                        auLine = auLine + "\"C,M\",";
                        break;
                    case ( TimeLimitActionValue.ExitNoMessage ):
                        auLine = auLine + "\"E,N\",";
                        break;
                    default:
                        auLine = auLine + "\"C,N\",";
                        break;
                }

                //FileName
                auLine = auLine + "\"" + Href + "\",";

                //Max Score: the larger of the mastery score and 100
                auLine = auLine + Math.Max( MasteryScore, 100 ) + ",";

                //Mastery Score when it is non-zero and between -10000 and 10000, otherwise empty
                if ( ( MasteryScore != 0 ) && ( MasteryScore >= -10000 ) && ( MasteryScore <= 10000 ) ) {
                    // The sentinel Double.MinValue fails the range test, as does 0, so those leave
                    // an empty mastery field. Example: a score of 80 gives max score 100 and
                    // mastery 80. An unset score gives max score 100 and an empty mastery field.
                    auLine = auLine + MasteryScore + ",";
                } else {
                    auLine = auLine + string.Empty + ",";
                }

                //Does not apply
                auLine = auLine + "\"" + string.Empty + "\",";

                //Data from LMS to the AU
                auLine = auLine + "\"" + DataFromLms + "\",";

                //Web Parameters
                auLine = auLine + "\"" + Parameters + "\",";

                //Does not apply
                auLine = auLine + "\"" + string.Empty + "\"";
            }

            return ( auLine );
        }



        /// <summary>
        /// for each child of this learning object, create the relevant line for it and its children nodes
        /// </summary>
        public string ToAiccCstLines( int maxCstFields ) {
            //In AICC, the number of fields in the cst file must be a consistent width.
            int numFieldsToShow = maxCstFields - 1;

            // Only nodes with children produce a line: the parent id followed by each child id.
            // Leaves return an empty string, and the parent loop below skips empty results, so no
            // blank lines appear between records.
            string cstLines = "";

            int numEnteredFields = 0;

            if ( Children.Length > 0 ) {
                cstLines = cstLines + "\"" + ItemIdentifier + "\"";
                numEnteredFields = 0;

                foreach ( LearningObject childLo in Children ) {
                    cstLines = cstLines + ",\"" + childLo.ItemIdentifier + "\"";
                    numEnteredFields++;
                }
                // Pads with empty fields until the line reaches maxCstFields fields. Example:
                // maxCstFields 4 and a node A with children B and C give 2 entered fields against
                // 3 to show, so one comma is added, which yields four fields. A node with more
                // children gets no padding and a wider line.
                for ( ; numEnteredFields < numFieldsToShow; numEnteredFields++ ) {
                    cstLines += ",";
                }
            }

            // Child lines follow the parent's line in pre-order, each after a line break. The
            // first line of the whole result has no leading break.
            foreach ( LearningObject childLo in Children ) {
                string childCstLines = childLo.ToAiccCstLines( maxCstFields );
                if ( childCstLines.Length > 0 ) {
                    cstLines += "\r\n";
                    cstLines += childCstLines;
                }
            }
            return ( cstLines );
        } //end ToAiccCstLines



        /// <summary>
        /// create the relevant information in an des row, and return as a single line of text
        /// </summary>
        public string ToAiccDesLines() {
            // Every node with a known type gets a line break and a four-field record: identifier,
            // external identifier, title and metadata description. The output therefore starts
            // with a line break whenever this node is typed.
            string desLines = "";

            // UNKNOWN nodes produce no record of their own, but their children are still visited
            // below.
            if ( Type.Value != ScormTypeValue.UNKNOWN ) {
                desLines += "\r\n";

                desLines = desLines + "\"" + ItemIdentifier + "\",";
                desLines = desLines + "\"" + ExternalIdentifier + "\",";
                desLines = desLines + "\"" + Title + "\",";
                desLines = desLines + "\"" + MetaData.Description.ToString() + "\"";
            }

            // Child records are concatenated directly. Each one carries its own leading line
            // break, so no separator is added here.
            foreach ( LearningObject childLo in Children ) {
                desLines += childLo.ToAiccDesLines();
            }

            return ( desLines );
        }//end ToAiccDesLines


        /// <summary>
        /// Adds one block element per node under the document's first content element. Blocks are
        /// added flat in pre-order rather than nested by the tree shape. Other versions return at
        /// once, so their descendants are not visited either.
        /// </summary>
        public void InjectBlockXmlElements( XmlDocument doc, LearningStandardValue version ) {
            //
            //"InjectBlockXmlElements" are not necessary if not 1.1, so exit method in that case ...
            //
            if ( version != LearningStandardValue.SCORM_11 ) {
                return;
            }

            // The XmlNodeList indexer returns null when no content element exists, which the next
            // check handles. In that case no block is added for this node, but the recursion below
            // still runs for the children.
            XmlElement elContent = (XmlElement) doc.GetElementsByTagName( "content" )[0];
            if ( elContent != null ) {
                XmlElement elBlock = doc.CreateElement( "block" );
                elBlock.SetAttribute( "id", ItemIdentifier );

                XmlElement elMetadata = doc.CreateElement( "identification" );

                //Title
                XmlElement elTitle = doc.CreateElement( "title" );
                elTitle.AppendChild( doc.CreateTextNode( Title ) );
                elMetadata.AppendChild( elTitle );

                //Description
                XmlElement elDescription = doc.CreateElement( "description" );
                elDescription.AppendChild( doc.CreateTextNode( MetaData.Description.ToString() ) );
                elMetadata.AppendChild( elDescription );

                //Labels.Labels
                XmlElement elLabels = doc.CreateElement( "labels" );
                XmlElement elLabel = doc.CreateElement( "curricular" );
                // The curricular label is "COURSE" only for AGGREGATION and ASSET. For other types
                // the curricular element is still added, but left empty.
                if ( Type.Value == ScormTypeValue.AGGREGATION || Type.Value == ScormTypeValue.ASSET ) {
                    elLabel.AppendChild( doc.CreateTextNode( "COURSE" ) );
                }
                elLabels.AppendChild( elLabel );
                elMetadata.AppendChild( elLabels );

                elBlock.AppendChild( elMetadata );

                // A SCO block also gets a nested sco element, with its own identification copy,
                // the resource identifier as id, and the launch location taken from Href.
                if ( Type.Value == ScormTypeValue.SCO ) {
                    XmlElement elSco = doc.CreateElement( "sco" );
                    elSco.SetAttribute( "id", ResourceIdentifier );

                    elMetadata = doc.CreateElement( "identification" );

                    //Title
                    elTitle = doc.CreateElement( "title" );
                    elTitle.AppendChild( doc.CreateTextNode( Title ) );
                    elMetadata.AppendChild( elTitle );

                    //Description
                    elDescription = doc.CreateElement( "description" );
                    elDescription.AppendChild( doc.CreateTextNode( MetaData.Description.ToString() ) );
                    elMetadata.AppendChild( elDescription );

                    //Labels.Labels
                    elLabels = doc.CreateElement( "labels" );
                    elLabel = doc.CreateElement( "curricular" );
                    elLabel.AppendChild( doc.CreateTextNode( "SCO" ) );
                    elLabels.AppendChild( elLabel );
                    elMetadata.AppendChild( elLabels );

                    elSco.AppendChild( elMetadata );

                    XmlElement elLaunch = doc.CreateElement( "launch" );
                    XmlElement elLocation = doc.CreateElement( "location" );
                    elLocation.AppendChild( doc.CreateTextNode( Href ) );
                    elLaunch.AppendChild( elLocation );

                    elSco.AppendChild( elLaunch );

                    elBlock.AppendChild( elSco );
                }

                elContent.AppendChild( elBlock );
            } // end if content element exists



            // Recursion runs whether or not a content element was found, so every descendant tries
            // the same lookup.
            foreach ( LearningObject child in Children ) {
                child.InjectBlockXmlElements( doc, version );
            }
        } // end InjectBlockXmlElements
        


        /// <summary>
        /// Builds the organization element when isRoot is true, or an item element otherwise, with
        /// all children nested in Children order. Callers pass true only for the top call; the
        /// recursion always passes false. SCORM 2004 sequencing is added from the 2nd edition on.
        /// </summary>
        public XmlElement ToOrganizationXmlElement( XmlDocument doc, LearningStandardValue version, bool isRoot ) {
            XmlElement elItem;

            // The root becomes the organization and carries only its identifier and title.
            // Item-only attributes and elements are skipped for it, but its children and
            // sequencing are still written.
            if ( isRoot ) {
                elItem = doc.CreateElement( "organization" );
                elItem.SetAttribute( "identifier", ItemIdentifier );

                XmlElement elTitle = doc.CreateElement( "title" );
                elTitle.AppendChild( doc.CreateTextNode( Title ) );
                elItem.AppendChild( elTitle );
            } else {
                elItem = doc.CreateElement( "item" );
                elItem.SetAttribute( "identifier", ItemIdentifier );
                // Only leaves reference a resource. Nodes with children are pure containers, which
                // fits InjectResourceXmlElements, since that method adds resources only for ASSET
                // and SCO nodes.
                if ( Children.Length == 0 ) {
                    elItem.SetAttribute( "identifierref", ResourceIdentifier );
                }
                if ( Visible == false ) {
                    elItem.SetAttribute( "isvisible", Visible.ToString().ToLowerInvariant() );
                }
                if ( Parameters.Length > 0 ) {
                    elItem.SetAttribute( "parameters", Parameters );
                }

                XmlElement elTitle = doc.CreateElement( "title" );
                elTitle.AppendChild( doc.CreateTextNode( Title ) );
                elItem.AppendChild( elTitle );

                // Undefined writes nothing. For the other four values the text pairs exit or
                // continue with message or no message.
                if ( TimeLimitAction.Value != TimeLimitActionValue.Undefined ) {
                    XmlElement timeLimitActionElement = doc.CreateElement( "timeLimitAction" );
                    switch ( TimeLimitAction.Value ) {
                        case ( TimeLimitActionValue.ContinueMessage ):
                            timeLimitActionElement.AppendChild( doc.CreateTextNode( "continue,message" ) );
                            break;
                        case ( TimeLimitActionValue.ContinueNoMessage ):
                            timeLimitActionElement.AppendChild( doc.CreateTextNode( "continue,no message" ) );
                            break;
                        case ( TimeLimitActionValue.ExitMessage ):
                            timeLimitActionElement.AppendChild( doc.CreateTextNode( "exit,message" ) );
                            break;
                        case ( TimeLimitActionValue.ExitNoMessage ):
                            timeLimitActionElement.AppendChild( doc.CreateTextNode( "exit,no message" ) );
                            break;
                    }
                    elItem.AppendChild( timeLimitActionElement );
                    // The element is created without a prefix. The item's whole inner XML is then
                    // re-serialized with the name text-replaced by the adlcp-prefixed form and
                    // parsed back in. That reparse rebuilds the item's current child nodes, so
                    // timeLimitActionElement is no longer part of the tree afterwards. dataFromLMS
                    // and completionThreshold below use the same step.
                    timeLimitActionElement.ParentNode.InnerXml =
                        timeLimitActionElement.ParentNode.InnerXml.Replace("timeLimitAction", "adlcp:timeLimitAction");
                }

                if ( DataFromLms.Length > 0 ) {
                    XmlElement elDataFromLms = doc.CreateElement( "dataFromLMS" );
                    elDataFromLms.AppendChild( doc.CreateTextNode( DataFromLms ) );
                    elItem.AppendChild( elDataFromLms );
                    elDataFromLms.ParentNode.InnerXml =
                        elDataFromLms.ParentNode.InnerXml.Replace( "dataFromLMS", "adlcp:dataFromLMS" );
                }

                // This range excludes the Double.MinValue sentinel, so an unset threshold writes
                // no element. A threshold of 0.75 is written as "0.75" with invariant formatting.
                if (CompletionThreshold >= -10000 && CompletionThreshold <= 10000) {
                    XmlElement elCompletionThreshold = doc.CreateElement("completionThreshold");
                    elCompletionThreshold.AppendChild(doc.CreateTextNode(CompletionThreshold.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                    elItem.AppendChild(elCompletionThreshold);
                    elCompletionThreshold.ParentNode.InnerXml =
                        elCompletionThreshold.ParentNode.InnerXml.Replace(
                            "completionThreshold", "adlcp:completionThreshold");
                }
            }

            // Child items are appended after the prefix rewrites above, so their content is never
            // part of those text replacements.
            foreach ( LearningObject child in Children ) {
                elItem.AppendChild( child.ToOrganizationXmlElement( doc, version, false ) );
            }

            // Only SCORM 2004 2nd, 3rd and 4th editions get sequencing. For other standards the
            // item holds just the elements built above and its children.
            if ( version == LearningStandardValue.SCORM_2004_2ND_EDITION ||
                version == LearningStandardValue.SCORM_2004_3RD_EDITION ||
                version == LearningStandardValue.SCORM_2004_4TH_EDITION
                ) {
                // CreateElement with two arguments takes a local name and a namespace URI, so
                // these elements carry the literal namespace URIs "imsss" or "adlseq" and no
                // prefix.
                XmlElement elSequencing = doc.CreateElement( "sequencing", "imsss" );

                if ( SequencingData.Identifierref != null && SequencingData.Identifierref.Length > 0 ) {
                    elSequencing.SetAttribute( "IDRef", SequencingData.Identifierref );
                }

                XmlElement elControlMode = doc.CreateElement( "controlMode", "imsss" );
                // Each flag is written only when it differs from its default. Choice, choiceExit
                // and the two use-current-attempt flags default to true and are written only when
                // false. Flow and forwardOnly default to false and are written only when true.
                if ( SequencingData.ControlChoice != true ) {
                    elControlMode.SetAttribute( "choice", SequencingData.ControlChoice.ToString().ToLowerInvariant() );
                }
                if ( SequencingData.ControlChoiceExit != true ) {
                    elControlMode.SetAttribute( "choiceExit",
                                                SequencingData.ControlChoiceExit.ToString().ToLowerInvariant() );
                }
                if ( SequencingData.ControlFlow ) {
                    elControlMode.SetAttribute( "flow", SequencingData.ControlFlow.ToString().ToLowerInvariant() );
                }
                if ( SequencingData.ControlForwardOnly ) {
                    elControlMode.SetAttribute( "forwardOnly",
                                                SequencingData.ControlForwardOnly.ToString().ToLowerInvariant() );
                }
                if ( SequencingData.UseCurrentAttemptObjectiveInformation != true ) {
                    elControlMode.SetAttribute( "useCurrentAttemptObjectiveInfo",
                                                SequencingData.UseCurrentAttemptObjectiveInformation.ToString().
                                                    ToLowerInvariant() );
                }
                if ( SequencingData.UseCurrentAttemptProgressInformation != true ) {
                    elControlMode.SetAttribute( "useCurrentAttemptProgressInfo",
                                                SequencingData.UseCurrentAttemptProgressInformation.ToString().
                                                    ToLowerInvariant() );
                }

                // An element with no non-default attributes is dropped. The limitConditions,
                // randomizationControls, deliveryControls and both adlseq consideration elements
                // follow the same rule.
                if ( elControlMode.Attributes.Count > 0 ) {
                    elSequencing.AppendChild( elControlMode );
                }


                XmlElement elLimitConditions = doc.CreateElement( "limitConditions", "imsss" );
                // The attempt limit is written only when its control flag is set, and is cast to
                // int first. The duration limit is copied as the stored string.
                if ( SequencingData.LimitConditionAttemptControl ) {
                    elLimitConditions.SetAttribute( "attemptLimit",
                                                    ( (int) SequencingData.LimitConditionAttemptLimit ).ToString() );
                }
                if ( SequencingData.LimitConditionAttemptAbsoluteDurationControl ) {
                    elLimitConditions.SetAttribute( "attemptAbsoluteDurationLimit",
                                                    SequencingData.LimitConditionAttemptAbsoluteDurationLimit );
                }

                if ( elLimitConditions.Attributes.Count > 0 ) {
                    elSequencing.AppendChild( elLimitConditions );
                }


                XmlElement elRollupRules = doc.CreateElement( "rollupRules", "imsss" );
                if ( SequencingData.RollupObjectiveSatisfied != true ) {
                    elRollupRules.SetAttribute( "rollupObjectiveSatisfied",
                                                SequencingData.RollupObjectiveSatisfied.
                                                    ToString().ToLowerInvariant() );
                }
                if ( SequencingData.RollupProgressCompletion != true ) {
                    elRollupRules.SetAttribute( "rollupProgressCompletion",
                                                SequencingData.RollupProgressCompletion.
                                                    ToString().ToLowerInvariant() );
                }
                // An objective measure weight of exactly 1.0 is treated as the default and left
                // out. Any other value is written with invariant formatting.
                if ( 1.0 != SequencingData.RollupObjectiveMeasureWeight ) {
                    elRollupRules.SetAttribute( "objectiveMeasureWeight",
                                                SequencingData.RollupObjectiveMeasureWeight.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
                }
                // One rollupRule element per rule, in order. childActivitySet ALL, minimumCount 0
                // and minimumPercent 0 count as defaults and are left out.
                foreach ( SequencingRollupRule rollupRule in SequencingData.RollupRules ) {
                    XmlElement rollupRuleElement =
                        doc.CreateElement( "rollupRule", "imsss" );

                    if ( rollupRule.ChildActivitySet.Value != ChildActivitySetValue.ALL ) {
                        rollupRuleElement.SetAttribute( "childActivitySet",
                                                        prettyTrim( rollupRule.ChildActivitySet.ToString() ) );
                    }
                    if ( ( (int) rollupRule.MinimumCount ) != 0 ) {
                        rollupRuleElement.SetAttribute( "minimumCount",
                                                        ( (int) rollupRule.MinimumCount ).ToString() );
                    }
                    if ( ( (double) rollupRule.MinimumPercent ) != 0 ) {
                        rollupRuleElement.SetAttribute( "minimumPercent",
                                                        ( (double) rollupRule.MinimumPercent ).ToString( System.Globalization.CultureInfo.InvariantCulture ) );
                    }

                    XmlElement rollupConditionsElement = doc.CreateElement( "rollupConditions", "imsss" );

                    // For rollup conditions the default combination is ANY. Sequencing rule
                    // conditions below use ALL, so the two blocks test different values.
                    if ( rollupRule.ConditionCombination.Value != ConditionCombinationValue.ANY ) {
                        rollupConditionsElement.SetAttribute( "conditionCombination",
                                                              prettyTrim( rollupRule.ConditionCombination.ToString() ) );
                    }

                    foreach ( SequencingRollupRuleCondition rollupRuleCondition in rollupRule.Conditions ) {
                        XmlElement rollupConditionElement =
                            doc.CreateElement( "rollupCondition", "imsss" );

                        if ( rollupRuleCondition.RuleOperator.Value != RuleOperatorValue.NO_OP ) {
                            rollupConditionElement.SetAttribute( "operator",
                                                                 prettyTrim( rollupRuleCondition.RuleOperator.
                                                                                 ToString() ) );
                        }
                        rollupConditionElement.SetAttribute( "condition",
                                                             prettyTrim( rollupRuleCondition.Condition.ToString() ) );

                        rollupConditionsElement.AppendChild( rollupConditionElement );
                    }
                    rollupRuleElement.AppendChild( rollupConditionsElement );


                    XmlElement rollupActionElement =
                        doc.CreateElement( "rollupAction", "imsss" );
                    rollupActionElement.SetAttribute( "action",
                                                      prettyTrim( rollupRule.Action.ToString() ) );
                    rollupRuleElement.AppendChild( rollupActionElement );

                    elRollupRules.AppendChild( rollupRuleElement );
                }

                // Kept if it has either a non-default attribute, such as the measure weight, or at
                // least one rule.
                if ( elRollupRules.Attributes.Count > 0 || elRollupRules.ChildNodes.Count > 0 ) {
                    elSequencing.AppendChild( elRollupRules );
                }


                XmlElement elRandomizationControls = doc.CreateElement( "randomizationControls", "imsss" );
                // NEVER is the default for both randomization timing and selection timing.
                // selectCount is written only when SelectionCountStatus is set, so a count of 0
                // can still be written.
                if ( SequencingData.RandomizationTiming.Value != TimingValue.NEVER ) {
                    elRandomizationControls.SetAttribute( "randomizationTiming",
                                                          prettyTrim( SequencingData.RandomizationTiming.ToString() ) );
                }
                if ( SequencingData.SelectionCountStatus ) {
                    elRandomizationControls.SetAttribute( "selectCount", SequencingData.SelectionCount.ToString() );
                }
                if ( SequencingData.RandomizeChildren ) {
                    elRandomizationControls.SetAttribute( "reorderChildren",
                                                          SequencingData.RandomizeChildren.ToString().ToLowerInvariant
                                                              () );
                }
                if ( SequencingData.SelectionTiming.Value != TimingValue.NEVER ) {
                    elRandomizationControls.SetAttribute( "selectionTiming",
                                                          prettyTrim(
                                                              SequencingData.SelectionTiming.ToString()
                                                              )
                                                              );
                }

                if ( elRandomizationControls.Attributes.Count > 0 ) {
                    elSequencing.AppendChild( elRandomizationControls );
                }

                XmlElement elDelivery = doc.CreateElement( "deliveryControls", "imsss" );
                // tracked defaults to true and is written only when false. The two set-by-content
                // flags default to false and are written only when true.
                if ( SequencingData.Tracked != true ) {
                    elDelivery.SetAttribute( "tracked", SequencingData.Tracked.ToString().ToLowerInvariant() );
                }
                if ( SequencingData.CompletionSetByContent ) {
                    elDelivery.SetAttribute( "completionSetByContent",
                                             SequencingData.CompletionSetByContent.ToString().ToLowerInvariant() );
                }
                if ( SequencingData.ObjectiveSetByContent ) {
                    elDelivery.SetAttribute( "objectiveSetByContent",
                                             SequencingData.ObjectiveSetByContent.ToString().ToLowerInvariant() );
                }

                if ( elDelivery.Attributes.Count > 0 ) {
                    elSequencing.AppendChild( elDelivery );
                }


                XmlElement elConstrainedChoiceConsiderations =
                    doc.CreateElement( "constrainedChoiceConsiderations", "adlseq" );
                if ( SequencingData.ConstrainChoice ) {
                    elConstrainedChoiceConsiderations.SetAttribute( "constrainChoice",
                                                                    SequencingData.ConstrainChoice.ToString().
                                                                        ToLowerInvariant() );
                }
                if ( SequencingData.PreventActivation ) {
                    elConstrainedChoiceConsiderations.SetAttribute( "preventActivation",
                                                                    SequencingData.PreventActivation.ToString().
                                                                        ToLowerInvariant() );
                }

                if ( elConstrainedChoiceConsiderations.Attributes.Count > 0 ) {
                    elSequencing.AppendChild( elConstrainedChoiceConsiderations );
                }

                XmlElement elRollupConsiderations = doc.CreateElement( "rollupConsiderations", "adlseq" );
                // ALWAYS is the default for each of the four requiredFor settings.
                // measureSatisfactionIfActive defaults to true and is written only when false.
                if ( SequencingData.RequiredForSatisfied.Value != RequiredForValue.ALWAYS ) {
                    elRollupConsiderations.SetAttribute( "requiredForSatisfied",
                                                         prettyTrim(
                                                             SequencingData.RequiredForSatisfied.
                                                                 ToString()
                                                             )
                                                             );
                }
                if ( SequencingData.RequiredForNotSatisfied.Value != RequiredForValue.ALWAYS ) {
                    elRollupConsiderations.SetAttribute( "requiredForNotSatisfied",
                                                         prettyTrim(
                                                             SequencingData.RequiredForNotSatisfied.
                                                                 ToString()
                                                             )
                                                             );
                }
                if ( SequencingData.RequiredForCompleted.Value != RequiredForValue.ALWAYS ) {
                    elRollupConsiderations.SetAttribute( "requiredForCompleted",
                                                         prettyTrim(
                                                             SequencingData.RequiredForCompleted.
                                                                 ToString()
                                                             )
                                                             );
                }
                if ( SequencingData.RequiredForIncomplete.Value != RequiredForValue.ALWAYS ) {
                    elRollupConsiderations.SetAttribute( "requiredForIncomplete",
                                                         prettyTrim(
                                                             SequencingData.RequiredForIncomplete.
                                                                 ToString()
                                                             )
                                                             );
                }
                if ( false == SequencingData.MeasureSatisfactionIfActive ) {
                    elRollupConsiderations.SetAttribute( "measureSatisfactionIfActive",
                                                         SequencingData.MeasureSatisfactionIfActive.ToString().
                                                             ToLowerInvariant() );
                }

                if ( elRollupConsiderations.Attributes.Count > 0 ) {
                    elSequencing.AppendChild( elRollupConsiderations );
                }


                XmlElement elSequencingRules = doc.CreateElement( "sequencingRules", "imsss" );
                // Pre-condition, post-condition and exit rules are built by three loops of the
                // same shape. They differ only in the outer element name and in the source list.
                foreach ( SequencingRule preConditionRule in SequencingData.PreConditionSequencingRules ) {
                    XmlElement sequencingRuleElement =
                        doc.CreateElement( "preConditionRule", "imsss" );

                    XmlElement ruleConditionsElement =
                        doc.CreateElement( "ruleConditions", "imsss" );
                    // ALL is the default combination for sequencing rule conditions and is left
                    // out.
                    if ( preConditionRule.ConditionCombination.Value != ConditionCombinationValue.ALL ) {
                        ruleConditionsElement.SetAttribute( "conditionCombination",
                                                            prettyTrim( preConditionRule.ConditionCombination.ToString() ) );
                    }

                    foreach ( SequencingRuleCondition preConditionRuleCondition in
                        preConditionRule.RuleConditions ) {
                        XmlElement ruleConditionElement =
                            doc.CreateElement( "ruleCondition", "imsss" );

                        if ( preConditionRuleCondition.ReferencedObjective.Length > 0 ) {
                            ruleConditionElement.SetAttribute( "referencedObjective",
                                                               preConditionRuleCondition.ReferencedObjective );
                        }
                        // measureThreshold is written on every condition, whatever the condition
                        // type. The pre and post loops use invariant formatting.
                        ruleConditionElement.SetAttribute( "measureThreshold",
                                                           preConditionRuleCondition.MeasureThreshold.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
                        if ( preConditionRuleCondition.RuleOperator.Value != RuleOperatorValue.NO_OP ) {
                            ruleConditionElement.SetAttribute( "operator",
                                                               prettyTrim(
                                                                   preConditionRuleCondition.RuleOperator.
                                                                       ToString()
                                                                   )
                                                                   );
                        }
                        ruleConditionElement.SetAttribute( "condition",
                                                           prettyTrim( preConditionRuleCondition.Condition.ToString() ) );

                        ruleConditionsElement.AppendChild( ruleConditionElement );
                    }
                    sequencingRuleElement.AppendChild( ruleConditionsElement );


                    XmlElement ruleActionElement =
                        doc.CreateElement( "ruleAction", "imsss" );
                    ruleActionElement.SetAttribute( "action", prettyTrim( preConditionRule.Action.ToString() ) );
                    sequencingRuleElement.AppendChild( ruleActionElement );

                    elSequencingRules.AppendChild( sequencingRuleElement );
                }

                foreach ( SequencingRule postConditionRule in SequencingData.PostConditionSequencingRules ) {
                    XmlElement sequencingRuleElement =
                        doc.CreateElement( "postConditionRule", "imsss" );

                    XmlElement ruleConditionsElement =
                        doc.CreateElement( "ruleConditions", "imsss" );
                    if ( postConditionRule.ConditionCombination.Value != ConditionCombinationValue.ALL ) {
                        ruleConditionsElement.SetAttribute( "conditionCombination",
                                                            prettyTrim( postConditionRule.ConditionCombination.ToString() ) );
                    }

                    foreach ( SequencingRuleCondition postConditionRuleCondition in
                        postConditionRule.RuleConditions ) {
                        XmlElement ruleConditionElement =
                            doc.CreateElement( "ruleCondition", "imsss" );

                        if ( postConditionRuleCondition.ReferencedObjective.Length > 0 ) {
                            ruleConditionElement.SetAttribute( "referencedObjective",
                                                               postConditionRuleCondition.ReferencedObjective );
                        }
                        ruleConditionElement.SetAttribute( "measureThreshold",
                                                           postConditionRuleCondition.MeasureThreshold.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
                        if ( postConditionRuleCondition.RuleOperator.Value != RuleOperatorValue.NO_OP ) {
                            ruleConditionElement.SetAttribute( "operator",
                                                               prettyTrim(
                                                                   postConditionRuleCondition.RuleOperator.
                                                                       ToString()
                                                                   )
                                                                   );
                        }
                        ruleConditionElement.SetAttribute( "condition",
                                                           prettyTrim( postConditionRuleCondition.Condition.ToString() ) );

                        ruleConditionsElement.AppendChild( ruleConditionElement );
                    }
                    sequencingRuleElement.AppendChild( ruleConditionsElement );


                    XmlElement ruleActionElement =
                        doc.CreateElement( "ruleAction", "imsss" );
                    ruleActionElement.SetAttribute( "action", prettyTrim( postConditionRule.Action.ToString() ) );
                    sequencingRuleElement.AppendChild( ruleActionElement );

                    elSequencingRules.AppendChild( sequencingRuleElement );
                }

                foreach ( SequencingRule exitConditionRule in SequencingData.ExitSequencingRules ) {
                    XmlElement sequencingRuleElement =
                        doc.CreateElement( "exitConditionRule", "imsss" );

                    XmlElement ruleConditionsElement =
                        doc.CreateElement( "ruleConditions", "imsss" );
                    if ( exitConditionRule.ConditionCombination.Value != ConditionCombinationValue.ALL ) {
                        ruleConditionsElement.SetAttribute( "conditionCombination",
                                                            prettyTrim(
                                                                exitConditionRule.ConditionCombination.
                                                                    ToString()
                                                                )
                                                                );
                    }

                    foreach ( SequencingRuleCondition exitConditionRuleCondition in
                        exitConditionRule.RuleConditions ) {
                        XmlElement ruleConditionElement =
                            doc.CreateElement( "ruleCondition", "imsss" );

                        if ( exitConditionRuleCondition.ReferencedObjective.Length > 0 ) {
                            ruleConditionElement.SetAttribute( "referencedObjective",
                                                               exitConditionRuleCondition.ReferencedObjective );
                        }
                        ruleConditionElement.SetAttribute( "measureThreshold",
                                                           exitConditionRuleCondition.MeasureThreshold.
                                                               ToString() );
                        if ( exitConditionRuleCondition.RuleOperator.Value != RuleOperatorValue.NO_OP ) {
                            ruleConditionElement.SetAttribute( "operator",
                                                               prettyTrim(
                                                                   exitConditionRuleCondition.RuleOperator.
                                                                       ToString()
                                                                   )
                                                                   );
                        }
                        ruleConditionElement.SetAttribute( "condition",
                                                           prettyTrim(
                                                               exitConditionRuleCondition.Condition.ToString()
                                                               )
                                                               );

                        ruleConditionsElement.AppendChild( ruleConditionElement );
                    }
                    sequencingRuleElement.AppendChild( ruleConditionsElement );


                    XmlElement ruleActionElement =
                        doc.CreateElement( "ruleAction", "imsss" );
                    ruleActionElement.SetAttribute( "action", prettyTrim( exitConditionRule.Action.ToString() ) );
                    sequencingRuleElement.AppendChild( ruleActionElement );

                    elSequencingRules.AppendChild( sequencingRuleElement );
                }

                // The shared sequencingRules container is attached only when at least one of the
                // three rule lists has entries. Otherwise an empty element would be written.
                if (this.SequencingData.PreConditionSequencingRules.Length > 0 ||
                    this.SequencingData.PostConditionSequencingRules.Length > 0 ||
                    this.SequencingData.ExitSequencingRules.Length > 0)
                {
                    elSequencing.AppendChild(elSequencingRules);
                }

                XmlElement elObjectives = doc.CreateElement( "objectives", "imsss" );
                // The primary objective is written first. satisfiedByMeasure appears only when
                // true, and objectiveID only when it is non-empty.
                if ( SequencingData.PrimaryObjective != null ) {
                    XmlElement primaryElement = doc.CreateElement( "primaryObjective", "imsss" );

                    if ( SequencingData.PrimaryObjective.SatisfiedByMeasure ) {
                        primaryElement.SetAttribute( "satisfiedByMeasure",
                                                     SequencingData.PrimaryObjective.SatisfiedByMeasure.
                                                         ToString().ToLowerInvariant() );
                    }
                    if ( SequencingData.PrimaryObjective.ID.Length > 0 ) {
                        primaryElement.SetAttribute( "objectiveID", SequencingData.PrimaryObjective.ID );
                    }

                    XmlElement measureElement = doc.CreateElement( "minNormalizedMeasure", "imsss" );
                    XmlText measureValue =
                        doc.CreateTextNode( SequencingData.PrimaryObjective.MinNormalizedMeasure.ToString() );
                    measureElement.AppendChild( measureValue );
                    // A minimum normalized measure of exactly 1.0 is left out; any other value is
                    // written as text.
                    if ( SequencingData.PrimaryObjective.MinNormalizedMeasure != 1.0 ) {
                        primaryElement.AppendChild( measureElement );
                    }

                    // In mapInfo, the read flags default to true and are written only when false.
                    // The write flags default to false and are written only when true.
                    // targetObjectiveID is always written.
                    foreach ( SequencingObjectiveMap map in SequencingData.PrimaryObjective.Maps ) {
                        XmlElement mapElement = doc.CreateElement( "mapInfo", "imsss" );
                        mapElement.SetAttribute( "targetObjectiveID", map.TargetObjectiveId );
                        if ( false == map.ReadSatisfiedStatus ) {
                            mapElement.SetAttribute( "readSatisfiedStatus",
                                                     map.ReadSatisfiedStatus.ToString().ToLowerInvariant() );
                        }
                        if ( false == map.ReadNormalizedMeasure ) {
                            mapElement.SetAttribute( "readNormalizedMeasure",
                                                     map.ReadNormalizedMeasure.ToString().ToLowerInvariant() );
                        }
                        if ( map.WriteSatisfiedStatus ) {
                            mapElement.SetAttribute( "writeSatisfiedStatus",
                                                     map.WriteSatisfiedStatus.ToString().ToLowerInvariant() );
                        }
                        if ( map.WriteNormalizedMeasure ) {
                            mapElement.SetAttribute( "writeNormalizedMeasure",
                                                     map.WriteNormalizedMeasure.ToString().ToLowerInvariant() );
                        }

                        primaryElement.AppendChild( mapElement );
                    }

                    elObjectives.AppendChild( primaryElement );
                }
                // The non-primary objectives follow the same rules as the primary one for their
                // attributes, measure and maps.
                foreach ( SequencingObjective objective in SequencingData.Objectives ) {
                    XmlElement objectiveElement = doc.CreateElement( "objective", "imsss" );
                    if ( objective.SatisfiedByMeasure ) {
                        objectiveElement.SetAttribute( "satisfiedByMeasure",
                                                       objective.SatisfiedByMeasure.ToString().ToLowerInvariant() );
                    }
                    if ( objective.ID.Length > 0 ) {
                        objectiveElement.SetAttribute( "objectiveID", objective.ID );
                    }

                    XmlElement measureElement = doc.CreateElement( "minNormalizedMeasure", "imsss" );
                    XmlText measureValue = doc.CreateTextNode( objective.MinNormalizedMeasure.ToString() );
                    measureElement.AppendChild( measureValue );
                    if ( objective.MinNormalizedMeasure != 1.0 ) {
                        objectiveElement.AppendChild( measureElement );
                    }

                    foreach ( SequencingObjectiveMap map in objective.Maps ) {
                        XmlElement mapElement = doc.CreateElement( "mapInfo", "imsss" );
                        mapElement.SetAttribute( "targetObjectiveID", map.TargetObjectiveId );
                        if ( false == map.ReadSatisfiedStatus ) {
                            mapElement.SetAttribute( "readSatisfiedStatus",
                                                     map.ReadSatisfiedStatus.ToString().ToLowerInvariant() );
                        }
                        if ( false == map.ReadNormalizedMeasure ) {
                            mapElement.SetAttribute( "readNormalizedMeasure",
                                                     map.ReadNormalizedMeasure.ToString().ToLowerInvariant() );
                        }
                        if ( map.WriteSatisfiedStatus ) {
                            mapElement.SetAttribute( "writeSatisfiedStatus",
                                                     map.WriteSatisfiedStatus.ToString().ToLowerInvariant() );
                        }
                        if ( map.WriteNormalizedMeasure ) {
                            mapElement.SetAttribute( "writeNormalizedMeasure",
                                                     map.WriteNormalizedMeasure.ToString().ToLowerInvariant() );
                        }

                        objectiveElement.AppendChild( mapElement );
                    }

                    elObjectives.AppendChild( objectiveElement );
                }

                if ( SequencingData.PrimaryObjective != null || SequencingData.Objectives.Length > 0 ) {
                    elSequencing.AppendChild( elObjectives );
                }

                // The same non-primary objectives are written a second time under adlseq, carrying
                // the raw, min and max score and the completion and progress read and write flags.
                // The primary objective is not repeated here. objectiveID is written even when
                // empty.
                XmlElement elObjectives2004 = doc.CreateElement( "objectives", "adlseq" );
                foreach ( SequencingObjective objective in SequencingData.Objectives ) {
                    XmlElement objectiveElement = doc.CreateElement( "objective", "adlseq" );
                    objectiveElement.SetAttribute( "objectiveID", objective.ID );

                    foreach ( SequencingObjectiveMap map in objective.Maps ) {
                        XmlElement mapElement = doc.CreateElement( "mapInfo", "adlseq" );
                        mapElement.SetAttribute( "targetObjectiveID", map.TargetObjectiveId );
                        if ( false == map.ReadRawScore ) {
                            mapElement.SetAttribute( "readRawScore",
                                                     map.ReadRawScore.ToString().ToLowerInvariant() );
                        }
                        if ( false == map.ReadMinScore ) {
                            mapElement.SetAttribute( "readMinScore",
                                                     map.ReadMinScore.ToString().ToLowerInvariant() );
                        }
                        if ( false == map.ReadMaxScore ) {
                            mapElement.SetAttribute( "readMaxScore",
                                                     map.ReadMaxScore.ToString().ToLowerInvariant() );
                        }
                        if ( false == map.ReadCompletionStatus ) {
                            mapElement.SetAttribute( "readCompletionStatus",
                                                     map.ReadCompletionStatus.ToString().ToLowerInvariant() );
                        }
                        if ( false == map.ReadProgressMeasure ) {
                            mapElement.SetAttribute( "readProgressMeasure",
                                                     map.ReadProgressMeasure.ToString().ToLowerInvariant() );
                        }
                        if ( map.WriteRawScore ) {
                            mapElement.SetAttribute( "writeRawScore",
                                                     map.WriteRawScore.ToString().ToLowerInvariant() );
                        }
                        if ( map.WriteMinScore ) {
                            mapElement.SetAttribute( "writeMinScore",
                                                     map.WriteMinScore.ToString().ToLowerInvariant() );
                        }
                        if ( map.WriteMaxScore ) {
                            mapElement.SetAttribute( "writeMaxScore",
                                                     map.WriteMaxScore.ToString().ToLowerInvariant() );
                        }
                        if ( map.WriteCompletionStatus ) {
                            mapElement.SetAttribute( "writeCompletionStatus",
                                                     map.WriteCompletionStatus.ToString().ToLowerInvariant() );
                        }
                        if ( map.WriteProgressMeasure ) {
                            mapElement.SetAttribute( "writeProgressMeasure",
                                                     map.WriteProgressMeasure.ToString().ToLowerInvariant() );
                        }
                        objectiveElement.AppendChild( mapElement );
                    }

                    elObjectives2004.AppendChild( objectiveElement );
                }

                if ( SequencingData.Objectives.Length > 0 ) {
                    elSequencing.AppendChild( elObjectives2004 );
                }

                // Attached only when it has child elements. An IDRef attribute with no child
                // elements does not cause the sequencing element to be attached.
                if ( elSequencing.ChildNodes.Count > 0 ) {
                    elItem.AppendChild( elSequencing );
                }
            }

            return ( elItem );
        } //end ToOrganizationXmlElement



        /// <summary>
        /// make SCORM 2004 camel case, so that it matches the manifest spec
        /// </summary>
        private static string prettyTrim( string inputString ) {
            // Removes every space and lowercases only the first character. For example, "Not
            // Satisfied" becomes "notSatisfied". An empty or all-space input makes Substring throw
            // ArgumentOutOfRangeException.
            string noBlanks = inputString.Replace( " ", "" );
            return ( noBlanks.Substring( 0, 1 ).ToLowerInvariant() + noBlanks.Substring( 1 ) );
        }


        public void InjectResourceXmlElements( XmlDocument doc, LearningStandardValue version) {
            // Only ASSET and SCO nodes get a resource, identified by ResourceIdentifier, which
            // matches the identifierref on leaf items. Other types add nothing but still pass the
            // call on to their children.
            if ( Type.Value == ScormTypeValue.ASSET || Type.Value == ScormTypeValue.SCO ) {
                XmlElement elResource = doc.CreateElement( "resource" );
                elResource.SetAttribute( "identifier", ResourceIdentifier );
                elResource.SetAttribute( "type", "webcontent" );
                XmlAttribute scormType;
                // The 1.2-style schema spells the attribute "scormtype" in lowercase, and the 2004
                // schema spells it "scormType". Each is created in its own adlcp namespace URI.
                switch ( version ) {
                        //UNKNOWN, SCORM_11, SCORM_12, AICC
                    case ( LearningStandardValue.SCORM_11 ):
                    case ( LearningStandardValue.SCORM_12 ):
                    case ( LearningStandardValue.UNKNOWN ):
                    case ( LearningStandardValue.AICC ):
                        scormType =
                            doc.CreateAttribute( "adlcp", "scormtype", "http://www.adlnet.org/xsd/adlcp_rootv1p2" );
                        break;
                        //SCORM 2004 (all editions)
                    default:
                        scormType = doc.CreateAttribute( "adlcp", "scormType", "http://www.adlnet.org/xsd/adlcp_v1p3" );
                        break;
                }
                // The type name is lowercased to fill the scorm type attribute.
                scormType.Value = Type.ToString().ToLowerInvariant();
                elResource.SetAttributeNode( scormType );
                elResource.SetAttribute( "href", Href );

                foreach ( ScormFile file in Files ) {
                    if ( file.Href != "" ) {
                        XmlElement elFile = doc.CreateElement( "file" );
                        elFile.SetAttribute( "href", file.Href );
                        elResource.AppendChild( elFile );
                    }
                }

                // The document must already contain a resources element. Without one, the indexer
                // returns null and the append throws NullReferenceException. Resources are added
                // flat in pre-order.
                XmlElement elResources = (XmlElement) doc.GetElementsByTagName( "resources" )[0];
                elResources.AppendChild( elResource );
            }

            // Recursion continues below every node, so resources inside aggregations are still
            // emitted.
            foreach ( LearningObject child in Children ) {
                child.InjectResourceXmlElements(doc, version);
            }
        } //end InjectResourceXmlElements



        /// <summary>
        /// Copies and extends the array the same way AddChild does. A null SSPBuckets field makes
        /// the ArrayList constructor throw ArgumentNullException.
        /// </summary>
        public void AddSSPBucket( SSPBucketDefinition bucket ) {
            ArrayList temp = new ArrayList( SSPBuckets );
            temp.Add( bucket );

            SSPBuckets = temp.ToArray( typeof ( SSPBucketDefinition ) ) as SSPBucketDefinition[];
        }  // end AddSSPBucket


        public void AddSharedDataMap( SharedDataMap map ) {
            // Goes through the SharedDataMaps property, which may hold null because its setter
            // does not replace null. The constructor relies on this method while reading data
            // maps.
            ArrayList temp = new ArrayList( SharedDataMaps );
            temp.Add( map );

            SharedDataMaps = temp.ToArray( typeof ( SharedDataMap ) ) as SharedDataMap[];
        }  // end AddSharedDataMap



        public override ArrayList GetPersistFailures() {
            // Each message from this node's metadata gets the item identifier appended, so a
            // message X from item_3 becomes "X (item_3)". Messages from descendants follow in
            // pre-order, each already tagged by its own node.
            ArrayList failures = MetaData.GetPersistFailures();
            ArrayList result = new ArrayList();

            foreach ( string item in failures ) {
                result.Add( item + " (" + ItemIdentifier + ")" );
            }

            foreach ( LearningObject lo in Children ) {
                result.AddRange( lo.GetPersistFailures() );
            }

            return ( result );
        } // end GetPersistFailures()



        // 
        // PRIVATE MEMBERS 
        // 
        public const int TitleMaxLength = 200;

        private bool completedByMeasure = false;
        private string databaseIdentifier = default( string );
        private static readonly ILogger Logger = LoggingFacade.GetLogger( typeof ( LearningObject ) );
        private string title = "";
        private string href = "";
        private string parameters = "";
        private string dataFromLms = "";
        /// <summary>
        /// Double.MinValue is the unset sentinel that the constructor, ToXmlElement,
        /// GetNormalizedScore and ToAiccAuLine all check for.
        /// </summary>
        private double masteryScore = double.MinValue;
        /// <summary>
        /// Built from Int64.MinValue. A node that never reads a maxTimeAllowed attribute keeps this
        /// value, and it is what gets serialized in that case.
        /// </summary>
        private ScormTimeSpan maxTimeAllowed = new ScormTimeSpan( Int64.MinValue );
        private TimeLimitAction timeLimitAction = new TimeLimitAction();
        private string prerequisites = "";
        private bool visible = true;
        private double completionThreshold = Double.MinValue;
        /// <summary>
        /// 1.0 is kept when the XML has no weight attribute, because the constructor sets no
        /// sentinel for it.
        /// </summary>
        private double completionProgressWeight = 1.0;
        private bool persistState = true;
        private string itemIdentifier = "";
        private string resourceIdentifier = "";
        private string externalIdentifier = "";

        /// <summary>
        /// Public and read by the Files getter. While it is true, every read of Files empties the
        /// file list.
        /// </summary>
        public bool wasLoadedFromDatabase = false;

        private MetaData metaData = new MetaData();
        public SequencingData SequencingData = new SequencingData();
        /// <summary>
        /// Public and starts empty. Every recursive method here enumerates it without a null check,
        /// so it must never be set to null.
        /// </summary>
        public LearningObject[] Children = new LearningObject[0];
        /// <summary>
        /// UNKNOWN until the constructor reads a type attribute. The type decides whether the
        /// counting, AICC, block and resource methods include this node.
        /// </summary>
        public ScormType Type = new ScormType( ScormTypeValue.UNKNOWN );
        private ScormFile[] fileList = new ScormFile[0];
        public SSPBucketDefinition[] SSPBuckets = new SSPBucketDefinition[0];
        private SharedDataMap[] sharedDataMaps = new SharedDataMap[0];
    }  // end LearningObject class
}
