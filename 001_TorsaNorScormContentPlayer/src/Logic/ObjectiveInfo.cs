/*
 * Presents an ActivityObjective read-only, turning its progress, satisfied and measure flags into
 * pass/fail answers and scores, read afresh on each call.
 */
namespace TorsaNor.ScormContentPlayer.Logic
{
   public class ObjectiveInfo
   {
      internal ActivityObjective obj;

      public ObjectiveInfo(ActivityObjective obj)
      {
          this.obj = obj;
      }

      public string Identifier
      {
          get
          {
              return obj.Identifier;
          }
      }

      public bool IsSuccessKnown
      {
          get
          {
              // IsPassed and IsFailed also require this, so when progress is unknown neither of
              // them is true.
              if (obj.ProgressStatus == true)
              {
                  return true;
              }

              return false;
          }
      }

      public bool IsPassed
      {
          get
          {
              if (obj.ProgressStatus == true && obj.SatisfiedStatus == true)
              {
                  return true;
              }

              return false;
          }
      }

      public bool IsFailed
      {
          get
          {
              // Failure needs satisfied status to be exactly false alongside known progress.
              if (obj.ProgressStatus == true && obj.SatisfiedStatus == false)
              {
                  return true;
              }

              return false;
          }
      }

      public string Score
      {
          get
          {
              if(obj.MeasureStatus == true)
              {
                  // Scales to a percentage with two decimals: 0.756 gives 75.60, with separators
                  // from the current culture.
                  return (obj.NormalizedMeasure * 100).ToString("N2");
              }
              return "--";
          }
      }

      public double ScoreUnformatted
      {
          get
          {
              if (obj.MeasureStatus == true)
              {
                  return obj.NormalizedMeasure;
              }

              // This is the raw value, not times 100; a missing measure gives 0, just like a real
              // zero, which the internal MeasureStatus tells apart.
              return 0.00;
          }
      }

      internal bool MeasureStatus
      {
          get
          {
              return obj.MeasureStatus;
          }
      }

      public bool IsPrimaryObjective
      {
          get
          {
              return obj.Primary;
          }
      }
   }
}
