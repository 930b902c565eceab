using System;
using System.Collections.Generic;
using System.IO;
using BrasaRa.DataObjects.OpenXML.SignInSheetTransforms;
using BrasaRa.DataObjects.OpenXML.Transforms;

namespace BrasaRa.DataObjects.OpenXML
{
    /// <summary>
    /// Picks the transform for a content control's tag. Every template gets the event, course and roster transforms;
    /// the CLE sign-in sheet template (its folder is named "CLE Sign-in-Sheet") also gets the CLE attendance ones.
    /// </summary>
    public class TransformInvoker
    {
        private readonly Dictionary<string, ITransform> _transforms = new Dictionary<string, ITransform>(StringComparer.OrdinalIgnoreCase);

        public TransformInvoker(string templatePath, TransformData data)
        {
            foreach (var pair in EventTransforms.All())
            {
                _transforms[pair.Key] = pair.Value;
            }
            foreach (var pair in RosterTransforms.All())
            {
                _transforms[pair.Key] = pair.Value;
            }
            string templateName = Path.GetFileName(Path.GetDirectoryName(templatePath.Replace('\\', Path.DirectorySeparatorChar)) ?? "");
            if (templateName.Equals("CLE Sign-in-Sheet", StringComparison.OrdinalIgnoreCase))
            {
                foreach (var pair in CleAttendanceSheetTransforms.All())
                {
                    _transforms[pair.Key] = pair.Value;
                }
            }
        }

        /// <summary>The transform for the tag, or null when the tag names none (the control is left as it is).</summary>
        public ITransform GetTransform(string tag)
        {
            ITransform transform;
            return tag != null && _transforms.TryGetValue(tag, out transform) ? transform : null;
        }
    }
}
