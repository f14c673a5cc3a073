/*
 * Copies every model into one combined model, runs the finder on that single model, and keeps each
 * combined secret whose bridge starts match none of the secrets already found. The comparison is
 * by point positions, not by indices. This is because each Secret indexes the groups of its own
 * exported geometry, and the combined export numbers its groups differently from the per-model
 * exports.
 */
using System.Collections.Generic;

using TestApp.math;
using TestApp.editor.DCEL;
using TestApp.editor.ExportedData;

namespace TestApp.editor.SecretComputation
{
    /// <summary>
    /// The finder looks at one model at a time, so a bridge that lands on another model's group
    /// makes no secret there. The corrector looks at all models together and returns the secrets
    /// that only appear then.
    /// </summary>
    public class SecretCorrector
    {
        DCEL_Model[] models;
        List<Secret> foundSecrets;

        public SecretCorrector(DCEL_Model[] geomEditors, List<Secret> secrets)
        {
            models = geomEditors;
            foundSecrets = secrets;
        }

        public List<Secret> CorrectSecrets()
        {
            DCEL_Model combined = new DCEL_Model();
            for (int i = 0; i < models.Length; i++)
            {
                combined.AddModelFromRecord(models[i].RecordFullModel());
            }

            // The finder exports a sanitized copy of combined. A bridge that lands on another
            // model's group can therefore land there.
            SecretFinder finder = new SecretFinder(new DCEL_Model[] { combined });
            List<Secret> combinedSecrets = finder.GetListOfTriangles();

            List<Secret> result = new List<Secret>();
            for (int i = 0; i < combinedSecrets.Count; i++)
            {
                bool isFound = false;
                for (int j = 0; j < foundSecrets.Count; j++)
                {
                    // One matching earlier secret is enough to drop the combined one, so the
                    // search stops at the first.
                    if (HaveSameBridgeStarts(combinedSecrets[i], foundSecrets[j]))
                    {
                        isFound = true;
                        break;
                    }
                }
                if (!isFound)
                {
                    result.Add(combinedSecrets[i]);
                }
            }
            return result;
        }

        private bool HaveSameBridgeStarts(Secret a, Secret b)
        {
            // Secrets with different bridge counts never match, even if all their starts coincide.
            if (a.bridgeList.Count != b.bridgeList.Count)
            {
                return false;
            }
            for (int i = 0; i < a.bridgeList.Count; i++)
            {
                ExportedGeometrySecretBridge bridgeA = a.bridgeList[i];
                vec2 startA = a.geometry.groupList[bridgeA.groupA].pointList[bridgeA.indexA];

                bool isMatched = false;
                for (int j = 0; j < b.bridgeList.Count; j++)
                {
                    ExportedGeometrySecretBridge bridgeB = b.bridgeList[j];
                    vec2 startB = b.geometry.groupList[bridgeB.groupA].pointList[bridgeB.indexA];
                    // A squared distance below 1e-9 means the starts lie within about 3.2e-5 units
                    // of each other.
                    if (startA.To(startB).LenSq() < 1e-9)
                    {
                        isMatched = true;
                        break;
                    }
                }
                if (!isMatched)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
