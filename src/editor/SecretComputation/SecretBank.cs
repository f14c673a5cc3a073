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

        /// <summary>
        /// The corrector is given the finder's results, and its output is appended. Bridges are
        /// built only after both passes so that every secret exists first.
        /// </summary>
        public void CreateSecrets(DCEL_Model[] geomEditors)
        {
            SecretFinder alpha = new SecretFinder(geomEditors);
            List<Secret> alphaResult = alpha.GetListOfTriangles();
            for (int i = 0; i < alphaResult.Count; ++i)
            {
                AddSecret(alphaResult[i]);
            }

            SecretCorrector beta = new SecretCorrector(geomEditors, GetSecretList());
            List<Secret> betaResult = beta.CorrectSecrets();
            for (int i = 0; i < betaResult.Count; ++i)
            {
                AddSecret(betaResult[i]);
            }

            for (int i = 0; i < secretList.Count; ++i)
            {
                secretList[i].GeneratePathToBridges();
                secretList[i].AddBridgesMutual();
            }
        }
    }
}
