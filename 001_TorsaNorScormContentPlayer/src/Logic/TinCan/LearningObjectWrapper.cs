
/*
 * Presents one ActivityMetaData as a LearningObject, taking its id from the activity and its title
 * from the metadata, and storing the metadata as the only metadata instance.
 */
namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    public class LearningObjectWrapper : LearningObject
    {
        public LearningObjectWrapper(ActivityMetaData md)
        {
            ItemIdentifier = md.Activity.Id;
            Title = md.Title.ToString();
            MetaData = new MetaData();
            MetaData.AddMetadataInstance(md);
        }

        public LearningObjectWrapper() { }
        
        public ActivityMetaData ActivityMD {
            get { 
                // Casts entry 0, which the metadata constructor fills; any other first entry makes
                // the cast throw.
                return (ActivityMetaData) MetaData.AllMetaData[0]; 
            }
        }
    }
}
