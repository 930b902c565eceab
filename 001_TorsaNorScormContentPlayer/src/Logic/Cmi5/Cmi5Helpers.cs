using System;
using System.Collections.Generic;
using System.Linq;

using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5 {
  /// <summary>
  /// Exposes the Id and PublisherId of the wrapped objective.
  /// </summary>
  public class Cmi5ObjectiveWrapper {
    private readonly Cmi5Objective objective;
    public Cmi5ObjectiveWrapper(Cmi5Objective obj) {objective = obj;}
    public string Id {get {return objective.Id;}}
    public string PublisherId {get{return objective.PublisherId;}}
    public Cmi5Objective __Objective {get{return objective;}}
  }

  public static class Helpers {

    private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(Helpers));


    public static void WaiveAu (string auId, string reason, ExternalRegistrationId extReg, ExternalConfiguration extCfg)
    {
        WaiverReason waiver = new WaiverReason(reason);

        // Called only so that the cmi5 registration exists before the session and context are
        // built below; its return value is ignored.
        Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(extReg, extCfg);  // this lets cmi5 reg get created before tc ctx is built below

        // Throws if auId is not a key of AllLearningObjects, because the lookup result is cast
        // straight away.
        LearningObject lo = (LearningObject)extReg.GetPackage( extCfg, false ).AllLearningObjects[auId];
        Cmi5RegistrationToAu auReg = Cmi5RegistrationToAu.Load(extReg, lo.DatabaseIdentifier, extCfg);

        if (auReg == null) {
            throw new ScormContentPlayerApplicationException
               ("Unable to load Cmi5RegistrationToAu map record for = " + extReg +
                " and scorm_object_id = " + lo.DatabaseIdentifier);
        }

        Session session = Session.CreateNonLaunchSession(auReg, Guid.NewGuid().ToString(), extCfg);
        TCAPIContext tcapiCtx = Integration.Implementation.TinCanBuildContext(extCfg, true);
        tcapiCtx.ExternalRegistrationId = extReg;
        tcapiCtx.Cmi5Session = session;

        Actor actor = Integration.Implementation.TinCanGetActor(tcapiCtx.ExternalRegistrationId,
        tcapiCtx.ExternalConfiguration);
        // The waiver reason is turned into a Waived statement for this AU and stored.
        Statement waivedStatement = StatementType.Waived.PrepareStatement( actor, session, waiver);
        
        tcapiCtx.TinCanImplementation.StoreStatements( tcapiCtx, new Statement[] { waivedStatement });
    }

    /// <summary>
    /// 
    /// In cmi5 if they want the parents of an au to show up they use the [parent] activity
    /// item and a number of [grouping] activity items. Grouping seems to be the direct parent of this activity
    /// all the way up to course while parent seems to cut out in the middle areas somewhere.
    /// 
    /// ***HTTP Parent***
    ///   item (resource id)
    ///     item / activity id
    ///     
    /// ***HTTP Grouping***
    ///   item(resource id parent of parent)
    ///     item(activity id parent of parent)
    ///       item(resource id new direct parent of the au/this one is the direct parent)
    ///         item(activity id new direct parent of the au/ this one is the diretct parent)
    ///         
    /// ***IMPORTANT GROUPING***
    /// grouping is defined as children in ascending order, so the a rule of thumb is that you
    /// cannot have more than one item counted as grouping, otherwise they cannot be in order correctly
    ///         
    /// So, HTTP parent is always the direct parent / new direct parent.
    /// HTTP grouping is more likely to be the full grouping of all the parents.
    /// 
    /// 
    /// When you find the list you want just do this
    /// [activity]
    /// array[0] - parent
    /// array[1] - grouping
    /// 
    /// </summary>
    public static void PopulateContextActivities(V10_ContextActivities contextActivities, Package pkg, string target, bool idOnly, ExternalConfiguration extCfg) {
        // routes[0] is the direct parent and later entries go up toward the root. Nothing is added
        // when the target is the root or is not found.
        List<LearningObject> routes = GetParents(pkg, target);
        if (routes.Count > 0) {
          TCAPIContext tcapiCtx = null;
          // When idOnly is set, tcapiCtx stays null and activities are built from ids alone, with
          // no lookup.
          if (!idOnly) {
            tcapiCtx = Integration.Implementation.TinCanBuildContext(extCfg, true);
          }
          TinCanActivity resourceId = GetTinCanActivity(routes[0].ResourceIdentifier, tcapiCtx);
          TinCanActivity itemId = GetTinCanActivity(routes[0].ItemIdentifier, tcapiCtx);
          // Each level adds two activities, the resource id and then the item id.
          if (contextActivities.Parent == null) {
            contextActivities.Parent = new ContextActivityGroup(resourceId);
            contextActivities.Parent.AddActivity(itemId, false);
          }
          else {
            contextActivities.Parent.AddActivity(resourceId, false);
            contextActivities.Parent.AddActivity(itemId, false);
          }

          if (routes.Count > 1) {
            // Existing grouping activities are kept, and the ancestors are appended after them.
            ContextActivityGroup list = new ContextActivityGroup(contextActivities.GetGroupingActivities()); // grab what ever is there
            for (int i = 1; i < routes.Count; i++) {
              LearningObject node = routes[i];
              list.AddActivity(GetTinCanActivity(node.ResourceIdentifier, tcapiCtx), false);
              list.AddActivity(GetTinCanActivity(node.ItemIdentifier, tcapiCtx), false);
            }
            contextActivities.Grouping = list;
          }
        }
    }

    /// <summary>
    /// Falls back to an id-only activity when there is no context or the stored activity is not
    /// found.
    /// </summary>
    public static TinCanActivity GetTinCanActivity(string id, TCAPIContext tcapiCtx) {
      if (tcapiCtx == null) {
        return new TinCanActivity(id);
      }
      try {
        return tcapiCtx.TinCanImplementation.GetActivity(id);
      }
      catch (NotFoundException) {
        Logger.WarningFormat("Failed to find TinCanActivity by id, should have been imported from cmi5 manifest: {0}", id);
        return new TinCanActivity(id);
      }
    }

    //  Cycles through the package until it has the target, appending the parents as it goes
    public static List<LearningObject> GetParents(Package package, string target) {
      List<LearningObject> parents = new List<LearningObject>();
      // An empty list comes back when the root itself is the target.
      if (package.LearningObjects[0].ItemIdentifier != target) {
        checkHasTarget(package.LearningObjects[0], target, parents);
      }
      return parents;
    }

    /// <summary>
    /// Overwrite the content of the given list with method to check if this parent has the target
    /// note: check if has target only returns true on whatever item is the target
    /// once it has reached the target the calling loop is stopped by returning true as soon
    /// as check if has target comes back true
    /// </summary>
    private static Boolean checkHasTarget(LearningObject lo, string target, List<LearningObject> stack) {
      // Depth-first search. Each ancestor is pushed at index 0 and popped again when its subtree
      // does not hold the target, so the list ends up ordered nearest ancestor first.
      if (lo.ItemIdentifier == target) { // is target
        return true;
      }
      stack.Insert(0, lo); // when not, add the parent to the stack
      Boolean hasTarget = false; // assume not
      foreach (LearningObject child in lo.Children) {
        if (checkHasTarget(child, target, stack)) { // use the child till we find the target
          hasTarget = true;
          break;
        }
      }
      if (!hasTarget) { // if we did not find it clean it up
        stack.RemoveAt(0);
      }
      return hasTarget;
    }
  }
}
