/*
 * Builds a read-only tree view of the SCORM tracking state for one registration, for display in an
 * ASP.NET page. The registration and configuration are read from view state or from the request's
 * "registration" and "configuration" values. They are then used to load the registration and walk
 * its package's learning objects depth first. Each learning object is matched to its activity and
 * becomes a node. Under that node go status values, activity objectives, runtime CMI data and the
 * learner's static data. OnInit hooks Page_Load to the page's Load event. After the tree is built,
 * the path from the root to the suspended activity's node is expanded and marked.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.ScormContentPlayer.WebControls
{
    public class ActivityTreeControl : WebControl, INamingContainer
    {
        #region Properties, Members, Constructors
        /// <summary>
        /// Cache for the ExternalRegistration property; null until the getter or setter fills it.
        /// </summary>
        ExternalRegistrationId _externalRegistration;
        /// <summary>
        /// Cache for the ExternalConfiguration property, filled lazily the same way as the
        /// registration.
        /// </summary>
        ExternalConfiguration _externalConfiguration;

        /// <summary>
        /// Resolved lazily. A value kept in view state from an earlier assignment comes first;
        /// otherwise the "registration" value of the current request is used. If neither exists,
        /// the getter returns null and Page_Load renders nothing.
        /// </summary>
        public ExternalRegistrationId ExternalRegistration
        {
            get
            {
                if (_externalRegistration == null)
                {
                    // View state wins over the request, so a value assigned in code survives
                    // postbacks even when the request carries another id.
                    if (ViewState["ExternalRegistration"] != null)
                    {
                        _externalRegistration = Integration.Implementation.GetExternalRegistrationIdObject();
                        _externalRegistration.ParseFromString((string)ViewState["ExternalRegistration"]);
                    }
                    else if (System.Web.HttpContext.Current != null)
                    {
                        // HttpRequest's indexer searches the query string, form, cookies and
                        // server variables, so the id may come from any of them.
                        var r = System.Web.HttpContext.Current.Request;
                        if (!String.IsNullOrEmpty(r["registration"]))
                        {
                            _externalRegistration = Integration.Implementation.GetExternalRegistrationIdObject();
                            _externalRegistration.ParseFromString(r["registration"]);
                        }
                    }
                }
                return _externalRegistration;
            }
            set
            {
                // Stored as a string so it can round-trip through view state and be parsed back by
                // the getter on the next postback.
                ViewState["ExternalRegistration"] = value.PersistToString();
                _externalRegistration = value;
            }
        }

        /// <summary>
        /// Resolved like ExternalRegistration, from view state first and then from the request's
        /// "configuration" value; null if neither is present.
        /// </summary>
        public ExternalConfiguration ExternalConfiguration
        {
            get
            {
                if (_externalConfiguration == null)
                {
                    if (ViewState["ExternalConfiguration"] != null)
                    {
                        _externalConfiguration = Integration.Implementation.GetExternalConfigurationObject();
                        _externalConfiguration.ParseFromString((string)ViewState["ExternalConfiguration"]);
                    }
                    else if (System.Web.HttpContext.Current != null)
                    {
                        var r = System.Web.HttpContext.Current.Request;
                        if (!String.IsNullOrEmpty(r["configuration"]))
                        {
                            _externalConfiguration = Integration.Implementation.GetExternalConfigurationObject();
                            _externalConfiguration.ParseFromString(r["configuration"]);
                        }
                    }
                }
                return _externalConfiguration;
            }
            set
            {
                ViewState["ExternalConfiguration"] = value.PersistToString();
                _externalConfiguration = value;
            }
        }

        /// <summary>
        /// Falls back to a newly constructed Learner when either external value is missing, so the
        /// static-data rendering always has an object to read.
        /// </summary>
        protected Learner SelectedLearner
        {
            get
            {
                if (ExternalRegistration != null && ExternalConfiguration != null)
                {
                    return ExternalRegistration.GetLearnerInformation(ExternalConfiguration);
                }
                return new Learner();
            }
        }

        /// <summary>
        /// Loaded in Page_Load and required by RenderActivityFromLearningObject, which searches its
        /// activities; rendering before Page_Load sets it would fail.
        /// </summary>
        Registration reg;
        /// <summary>
        /// Database id of the suspended activity; starts empty and is set from the registration
        /// before the tree is rendered.
        /// </summary>
        string currentActivityId = "";
        /// <summary>
        /// Set during rendering to the node whose activity matches currentActivityId; stays null
        /// when no activity matches.
        /// </summary>
        TreeNode currentActivityNode;
        readonly TreeView activityTreeView = new TreeView();
        #endregion

        #region Rendering
        /// <summary>
        /// Only the empty TreeView is added here; its nodes are filled later in Page_Load.
        /// </summary>
        protected override void CreateChildControls()
        {
            Controls.Add(activityTreeView);
        }

        /// <summary>
        /// Order matters here. The instance id is assigned first, then the registration is loaded,
        /// and currentActivityId is set before rendering so the suspended node can be recognised
        /// while the tree is built. The path is expanded only once the whole tree exists.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (ExternalRegistration != null)
            {
                // Fills in an instance id from the engine's maximum when the external registration
                // does not yet carry one, before the registration id is derived from it.
                if (!ExternalRegistration.IsInstanceInitialized)
                    ExternalRegistration.InstanceId = TorsaNor.ScormContentPlayer.Logic.ScormEngineManager.Implementation.GetMaxInstanceId(ExternalRegistration, ExternalConfiguration);
                
                string registrationId = Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(ExternalRegistration, ExternalConfiguration);
                reg = Registration.FindById(registrationId, ExternalConfiguration);
                currentActivityId = reg.SuspendedActivity;

                // Rendering starts at the package's first learning object, which is taken as the
                // root; its descendants are added recursively under it.
                TreeNode root = RenderActivityFromLearningObject(null, reg.Package.LearningObjects[0]);
                root.Expand();
                activityTreeView.Nodes.Add(root);
                if (currentActivityNode != null)
                {
                    // Runs after the full tree is built, because the expansion walks up through
                    // Parent links.
                    ExpandRootToNode(currentActivityNode);
                }
            }
        }

        /// <summary>
        /// Finds the activity whose ScormObject item identifier equals the learning object's item
        /// identifier, with a linear scan where the first match wins. It builds a node for that
        /// activity, attaches it to the parent when one is given, and recurses into lo.Children.
        /// The returned node is only needed by the caller for the root.
        /// </summary>
        protected TreeNode RenderActivityFromLearningObject(TreeNode parentActivityNode, LearningObject lo)
        {
            Activity matchedActivity = null;
            foreach (Activity a in this.reg.Activities)
            {
                if (a.ScormObject.ItemIdentifier == lo.ItemIdentifier)
                {
                    matchedActivity = a;
                    break;
                }
            }
            // Every learning object in the package must have a matching activity; one missing
            // match aborts the whole tree with an exception.
            if (matchedActivity == null)
            {
                throw new Exception("Unable to find an activity in this registration for learning object id: " +
                                            lo.ItemIdentifier);
            }
            TreeNode newActivityNode = new TreeNode();
            // Nodes start collapsed so only the root and the forced path to the suspended activity
            // open by default.
            newActivityNode.Collapse();
            // SelectAction None makes the node plain text, so clicking the tree causes no
            // postback.
            newActivityNode.SelectAction = TreeNodeSelectAction.None;
            if (parentActivityNode != null)
            {
                parentActivityNode.ChildNodes.Add(newActivityNode);
            }

            if (matchedActivity.DatabaseIdentifier == currentActivityId)
            {
                // The title is HTML-encoded because node text is rendered as markup. The bracket
                // opened here is closed at the end. For example, a title "Intro" of type T with
                // href "a.html" ends as "<span …>Intro</span> [T a.html]".
                newActivityNode.Text = "<span class=\"suspendedActivityTitle\" >" + System.Web.HttpUtility.HtmlEncode(matchedActivity.ScormObject.Title) + "</span> [Suspended Activity] [" +
                                       matchedActivity.ScormObject.Type.Value;
                // Remembered so Page_Load can expand the ancestors of this node after rendering.
                this.currentActivityNode = newActivityNode;

            }
            else
            {
                newActivityNode.Text = "<span class=\"activityTitle\">" + System.Web.HttpUtility.HtmlEncode(matchedActivity.ScormObject.Title) + "</span> [" +
                                    matchedActivity.ScormObject.Type.Value;
            }
            // The href is appended only when it is non-empty, so activities without content show
            // just their type inside the brackets.
            if (lo.Href != null && lo.Href.Length > 0)
            {
                newActivityNode.Text += " " + System.Web.HttpUtility.HtmlEncode(lo.Href);
            }
            newActivityNode.Text += "]";

            // Satisfaction is shown only when the primary objective's progress status is known;
            // otherwise the text "unknown" is displayed instead of the value.
            if (matchedActivity.GetPrimaryObjective().ProgressStatus)
            {
                AddNameValueNode(newActivityNode, "Satisfied", matchedActivity.IsSatisfied());
            }
            else
            {
                AddNameValueNode(newActivityNode, "Satisfied", "unknown");
            }
            // Completion is shown only when attempt progress is known, matching the satisfied
            // handling above.
            if (matchedActivity.AttemptProgressStatus)
            {
                AddNameValueNode(newActivityNode, "Completed", matchedActivity.IsCompleted());
            }
            else
            {
                AddNameValueNode(newActivityNode, "Completed", "unknown");
            }

            AddNameValueNode(newActivityNode, "Progress Status", matchedActivity.ActivityProgressStatus);
            AddNameValueNode(newActivityNode, "Attempts", matchedActivity.ActivityAttemptCount);
            AddNameValueNode(newActivityNode, "Suspended", matchedActivity.Suspended);

            // Zero-based counter passed to RenderActivityObjective, which shows it one-based in
            // the label.
            var aoi = 0;
            foreach (ActivityObjective ao in matchedActivity.ActivityObjectives)
            {
                RenderActivityObjective(newActivityNode, ao, aoi++);
            }

            // Activities without runtime data get no "Runtime Data" branch at all.
            if (matchedActivity.RunTime != null)
            {
                RenderRunTime(newActivityNode, matchedActivity.RunTime, lo);
            }

            // Depth-first recursion: children are added after this node's own detail nodes, so
            // they appear below them in the same child list.
            foreach (LearningObject childLo in lo.Children)
            {
                RenderActivityFromLearningObject(newActivityNode, childLo);
            }
            return newActivityNode;
        }

        /// <summary>
        /// Adds a "Runtime Data" node with one name/value child per CMI element, plus nested nodes
        /// for learner preferences and both comment lists. It also adds one node per interaction
        /// and objective, and a "Static Data" node drawn from the learning object and the selected
        /// learner.
        /// </summary>
        protected void RenderRunTime(TreeNode activityNode, ActivityRunTime rt, LearningObject lo)
        {
            TreeNode rtNode = new TreeNode();
            rtNode.Collapse();
            rtNode.SelectAction = TreeNodeSelectAction.None;
            rtNode.Text = "Runtime Data";
            activityNode.ChildNodes.Add(rtNode);

            AddNameValueNode(rtNode, "cmi.completion_status", rt.CompletionStatus.Value);
            AddNameValueNode(rtNode, "cmi.credit", rt.Credit.Value);
            AddNameValueNode(rtNode, "cmi.entry", rt.Entry.Value);
            AddNameValueNode(rtNode, "cmi.exit", rt.Exit.Value);

            TreeNode preferenceNode = new TreeNode();
            preferenceNode.Collapse();
            preferenceNode.SelectAction = TreeNodeSelectAction.None;
            preferenceNode.Text = "cmi.learner_preference";
            rtNode.ChildNodes.Add(preferenceNode);

            AddNameValueNode(preferenceNode, "cmi.learner_preference.audio_level", rt.AudioLevel);
            AddNameValueNode(preferenceNode, "cmi.learner_preference.language", rt.LanguagePreference);
            AddNameValueNode(preferenceNode, "cmi.learner_preference.delivery_speed", rt.DeliverySpeed);
            AddNameValueNode(preferenceNode, "cmi.learner_preference.audio_captioning", rt.AudioCaptioning);
            AddNameValueNode(rtNode, "cmi.location", rt.Location);
            AddNameValueNode(rtNode, "cmi.mode", rt.Mode.Value);
            AddNameValueNode(rtNode, "cmi.progress_measure", rt.ProgressMeasure);
            AddNameValueNode(rtNode, "cmi.score_scaled", rt.ScoreScaled);
            AddNameValueNode(rtNode, "cmi.score_raw", rt.ScoreRaw);
            AddNameValueNode(rtNode, "cmi.score_min", rt.ScoreMin);
            AddNameValueNode(rtNode, "cmi.score_max", rt.ScoreMax);
            AddNameValueNode(rtNode, "cmi.total_time", rt.TotalTime.ToCmiString());
            AddNameValueNode(rtNode, "Total Time Tracked by Engine", rt.TotalTimeTracked.ToCmiString());
            AddNameValueNode(rtNode, "cmi.success_status", rt.SuccessStatus.Value);
            AddNameValueNode(rtNode, "cmi.suspend_data", rt.SuspendData);

            // The comment branch is created only when there is at least one comment, so empty
            // arrays leave no empty heading.
            if (rt.Comments.Length > 0)
            {
                TreeNode commentsNode = new TreeNode();
                commentsNode.Collapse();
                commentsNode.SelectAction = TreeNodeSelectAction.None;
                commentsNode.Text = "cmi.comments_from_learner";
                rtNode.ChildNodes.Add(commentsNode);
                var ci = 0;
                foreach (ActivityRunTimeComment rtc in rt.Comments)
                {
                    // The counter is incremented only on the third line, so all three entries of
                    // one comment share an index. For example, the second comment yields
                    // .1.comment, .1.location and .1.date_time.
                    AddNameValueNode(commentsNode, "cmi.comments_from_learner." + ci + ".comment", rtc.Comment);
                    AddNameValueNode(commentsNode, "cmi.comments_from_learner." + ci + ".location", rtc.Location);
                    AddNameValueNode(commentsNode, "cmi.comments_from_learner." + ci++ + ".date_time", rtc.Timestamp);
                }
            }
            if (rt.CommentsFromLMS.Length > 0)
            {
                TreeNode commentsNode = new TreeNode();
                commentsNode.Collapse();
                commentsNode.SelectAction = TreeNodeSelectAction.None;
                commentsNode.Text = "cmi.comments_from_lms";
                rtNode.ChildNodes.Add(commentsNode);
                // Same indexing scheme as the learner comments, restarted at zero for this list.
                var ci = 0;
                foreach (ActivityRunTimeComment rtc in rt.CommentsFromLMS)
                {
                    AddNameValueNode(commentsNode, "cmi.comments_from_lms." + ci + ".comment", rtc.Comment);
                    AddNameValueNode(commentsNode, "cmi.comments_from_lms." + ci + ".location", rtc.Location);
                    AddNameValueNode(commentsNode, "cmi.comments_from_lms." + ci++ + ".date_time", rtc.Timestamp);
                }
            }

            // Zero-based indexes mirror the CMI array positions; an empty list adds no nodes.
            var i = 0;
            foreach (ActivityRunTimeInteraction rti in rt.Interactions)
            {
                RenderRunTimeInteraction(rtNode, rti, i++);
            }
            var o = 0;
            foreach (var rto in rt.Objectives)
            {
                RenderRunTimeObjective(rtNode, rto, o++);
            }

            TreeNode staticDataNode = new TreeNode();
            staticDataNode.Collapse();
            staticDataNode.SelectAction = TreeNodeSelectAction.None;
            staticDataNode.Text = "Static Data";
            rtNode.ChildNodes.Add(staticDataNode);
            AddNameValueNode(staticDataNode, "cmi.completion_threshold", lo.CompletionThreshold);
            AddNameValueNode(staticDataNode, "cmi.launch_data", lo.DataFromLms);
            // Read through SelectedLearner, so missing external values give the default Learner
            // instead of a null reference.
            Learner l = this.SelectedLearner;
            AddNameValueNode(staticDataNode, "cmi.learner_id", l.Id);
            AddNameValueNode(staticDataNode, "cmi.learner_name", l.FirstName + " " + l.LastName);
            AddNameValueNode(staticDataNode, "cmi.max_time_allowed", lo.MaxTimeAllowed.ToCmiString());
            AddNameValueNode(staticDataNode, "cmi.scaled_passing_score", lo.MasteryScore);
            AddNameValueNode(staticDataNode, "cmi.time_limit_action", lo.TimeLimitAction.Value);
        }

        /// <summary>
        /// Renders one interaction as "cmi.interactions.N" with its fields. Objectives and correct
        /// responses each get a nested node only when their arrays are non-empty.
        /// </summary>
        protected static void RenderRunTimeInteraction(TreeNode rtNode, ActivityRunTimeInteraction i, int index)
        {
            TreeNode intNode = new TreeNode();
            intNode.Collapse();
            intNode.SelectAction = TreeNodeSelectAction.None;
            intNode.Text = "cmi.interactions." + index;
            rtNode.ChildNodes.Add(intNode);

            AddNameValueNode(intNode, "cmi.interactions." + index + ".id", i.Id);
            AddNameValueNode(intNode, "cmi.interactions." + index + ".type", i.Type.Value);
            // Objective ids are numbered from zero in array order, e.g. the first becomes
            // cmi.interactions.N.objectives.0.id.
            if (i.Objectives.Length > 0)
            {
                TreeNode objNode = new TreeNode();
                objNode.Collapse();
                objNode.SelectAction = TreeNodeSelectAction.None;
                objNode.Text = "cmi.interactions." + index + ".objectives";
                intNode.ChildNodes.Add(objNode);
                var oi = 0;
                foreach (String s in i.Objectives)
                {
                    AddNameValueNode(objNode, "cmi.interactions." + index + ".objectives." + oi++ + ".id", s);
                }
            }
            AddNameValueNode(intNode, "cmi.interactions." + index + ".timestamp", i.Timestamp);
            AddNameValueNode(intNode, "cmi.interactions." + index + ".correct_responses", i.CorrectResponses);
            if (i.CorrectResponses.Length > 0)
            {
                TreeNode respNode = new TreeNode();
                respNode.Collapse();
                respNode.SelectAction = TreeNodeSelectAction.None;
                respNode.Text = "cmi.interactions." + index + ".correct_responses";
                intNode.ChildNodes.Add(respNode);
                var ri = 0;
                foreach (String s in i.CorrectResponses)
                {
                    AddNameValueNode(respNode,
                                      "cmi.interactions." + index + ".correct_responses." + ri++ + ".pattern", s);
                }
            }

            AddNameValueNode(intNode, "cmi.interactions." + index + ".weighting", i.Weighting);
            AddNameValueNode(intNode, "cmi.interactions." + index + ".learner_response", i.LearnerResponse);
            AddNameValueNode(intNode, "cmi.interactions." + index + ".result", i.Result.Value);
            AddNameValueNode(intNode, "cmi.interactions." + index + ".latency", i.Latency.ToCmiString());
            AddNameValueNode(intNode, "cmi.interactions." + index + ".description", i.Description);
        }

        /// <summary>
        /// Renders one runtime objective under "cmi.objectives.N", where N is the zero-based
        /// position passed by the caller.
        /// </summary>
        protected static void RenderRunTimeObjective(TreeNode rtIntNode, ActivityRunTimeObjective o, int index)
        {
            TreeNode intNode = new TreeNode();
            intNode.Collapse();
            intNode.SelectAction = TreeNodeSelectAction.None;
            intNode.Text = "cmi.objectives." + index;
            rtIntNode.ChildNodes.Add(intNode);

            AddNameValueNode(intNode, "cmi.objectives." + index + ".id", o.Identifier);
            AddNameValueNode(intNode, "cmi.objectives." + index + ".score.scaled", o.ScoreScaled);
            AddNameValueNode(intNode, "cmi.objectives." + index + ".score.min", o.ScoreMin);
            AddNameValueNode(intNode, "cmi.objectives." + index + ".score.raw", o.ScoreRaw);
            AddNameValueNode(intNode, "cmi.objectives." + index + ".score.max", o.ScoreMax);
            AddNameValueNode(intNode, "cmi.objectives." + index + ".success_status", o.SuccessStatus);
            AddNameValueNode(intNode, "cmi.objectives." + index + ".completion_status", o.CompletionStatus);
            AddNameValueNode(intNode, "cmi.objectives." + index + ".progress_measure", o.ProgressMeasure);
            AddNameValueNode(intNode, "cmi.objectives." + index + ".description", o.Description);
        }

        /// <summary>
        /// Labels are one-based ("Activity Objective #1" for index 0), unlike the zero-based CMI
        /// paths elsewhere in this control.
        /// </summary>
        protected static void RenderActivityObjective(TreeNode activityNode, ActivityObjective o, int index)
        {
            TreeNode anNode = new TreeNode();
            anNode.Collapse();
            anNode.SelectAction = TreeNodeSelectAction.None;
            anNode.Text = "Activity Objective #" + (index + 1);

            activityNode.ChildNodes.Add(anNode);
            AddNameValueNode(anNode, "Id", o.Identifier);
            AddNameValueNode(anNode, "Measure Status", o.MeasureStatus);
            // The normalized measure is shown only when MeasureStatus is true; otherwise "unknown"
            // is displayed.
            if (o.MeasureStatus)
            {
                AddNameValueNode(anNode, "Normalized Measure", o.NormalizedMeasure);
            }
            else
            {
                AddNameValueNode(anNode, "Normalized Measure", "unknown");
            }
            AddNameValueNode(anNode, "Progress Measure", o.ProgressStatus);
            AddNameValueNode(anNode, "Satisfied Status", o.SatisfiedStatus);
        }

        /// <summary>
        /// Turns any value into display text and adds it as a non-selectable child. Null shows as
        /// "null", doubles and ints equal to their MinValue show as empty, and arrays are joined
        /// with ", ". Only the value part is HTML-encoded.
        /// </summary>
        private static void AddNameValueNode(TreeNode parent, string name, object valueObject)
        {
            String valueStr = "";
            if (valueObject == null)
            {
                valueStr = "null";
            }
            else if (valueObject is double)
            {
                var d = (double) valueObject;
                if (d == Double.MinValue)
                    valueStr = "";
                else
                    valueStr = d.ToString();
            }
            else if (valueObject is int)
            {
                var ii = (int) valueObject;
                if (ii == Int32.MinValue)
                    valueStr = "";
                else
                    valueStr = ii.ToString();
            }
            else if (valueObject is Array)
            {
                // Each element is prefixed with ", " and the leading comma and spaces are trimmed
                // afterwards. For example, {"a","b"} builds ", a, b", which becomes "a, b".
                object[] oa = (object[]) valueObject;
                foreach (object a in oa)
                    valueStr = valueStr = valueStr + ", " + a.ToString();
                valueStr = valueStr.TrimStart(",".ToCharArray()).Trim();
            }
            else
            {
                valueStr = valueObject.ToString();
            }

            var node = new TreeNode(name + ": <span style='color: black;'>" + System.Web.HttpUtility.HtmlEncode(valueStr) + "</span>");
            node.SelectAction = TreeNodeSelectAction.None;
            parent.ChildNodes.Add(node);
        }

        /// <summary>
        /// Expands the given node and each ancestor up to the root, and wraps each node's text in a
        /// "forcedExpand" span for styling. Recursion ends at a node without a parent.
        /// </summary>
        private void ExpandRootToNode(TreeNode node)
        {
            node.Expand();
            node.Text = "<span class='forcedExpand'>" + node.Text + "</span>";
            if (node.Parent != null && node.Parent != node)
            {
                ExpandRootToNode(node.Parent);
            }
        }

        #endregion

        #region Initialization
        /// <summary>
        /// The Load handler is subscribed before base.OnInit runs, so Page_Load fires during the
        /// page's Load phase; Page must already be set at this point.
        /// </summary>
        protected override void OnInit(System.EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }
        protected void InitializeComponent()
        {
            Page.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
