/*
 * Accumulates secrets in one list. CreateSecrets appends whatever SecretFinder returns, then
 * whatever SecretCorrector returns, and finally has every stored secret generate its path to
 * bridges and add mutual bridges. That last pass also covers secrets added before the call.
 */
using System.Collections.Generic;

using TestApp.math;
using TestApp.editor.DCEL;

namespace TestApp.editor.SecretComputation
{
    public class SecretBank
    {
        List<Secret> secretList;

        public SecretBank()
        {
            secretList = new List<Secret>();
        }

        public void AddSecret(Secret s)
        {
            secretList.Add(s);
        }

        public List<Secret> GetSecretList()
        {
            return secretList;
        }

        public void CreateSecrets(DCEL_Model[] geomEditors)
        {
            SecretFinder finder = new SecretFinder(geomEditors);
            List<Secret> foundSecrets = finder.GetListOfTriangles();
            for (int i = 0; i < foundSecrets.Count; ++i)
            {
                AddSecret(foundSecrets[i]);
            }

            // The corrector receives the live list, which holds the found secrets but not yet the
            // corrected ones; those are appended only after CorrectSecrets returns.
            SecretCorrector corrector = new SecretCorrector(geomEditors, GetSecretList());
            List<Secret> correctedSecrets = corrector.CorrectSecrets();
            for (int i = 0; i < correctedSecrets.Count; ++i)
            {
                AddSecret(correctedSecrets[i]);
            }

            for (int i = 0; i < secretList.Count; ++i)
            {
                secretList[i].GeneratePathToBridges();
                secretList[i].AddBridgesMutual();
            }
        }
    }
}
